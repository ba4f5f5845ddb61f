/*
 * Arranges MdiChild controls on a Canvas as tiles of a fixed grid chosen by LayoutType. It also
 * supports paging, drag-to-swap, a double-click toggle to a single enlarged child, and tracking of
 * highlighted children. Adding to or removing from the public Children collection is mirrored onto
 * the canvas by Children_CollectionChanged, which then recomputes pages, tile positions and title
 * numbers. UpdateChildLayout builds a table from page slot to grid cell for the current layout,
 * and UpdateChildNewLayout uses it to place the children of the current page and collapse all
 * others. The mouse handlers find the child under the pointer and start a drag that PreviewDrop
 * turns into a swap, while _HighlightedChildren keeps the highlighted children in order and
 * ResetChildrenHighlighted copies that list onto each child's Highlighted flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Ui.Controls;

namespace Ui.Systems
{
    /// <summary>
    /// Child elements written as XAML content go into Children, so they pass through
    /// Children_CollectionChanged exactly like children added from code.
    /// </summary>
    [ContentProperty("Children")]
    public class MdiContainer:UserControl // System.Windows.UserControl
    {
        /// <summary>
        /// Placement of one tile in a layout grid: RowIndex and ColumnIndex are the top-left cell,
        /// and the two PlaceHolder numbers are how many rows and columns the tile spans. The
        /// constructor takes row, column, row span, column span in that order, so Newlayout(0, 0,
        /// 2, 2) covers the top-left 2-by-2 block of cells.
        /// </summary>
        internal struct Newlayout
        {
            internal int RowIndex;
            internal int ColumnIndex;
            internal int PlaceHolderRowNumber;
            internal int PlaceHolderColumnNumber;
            public Newlayout(int rowIndex, int columnIndex, int pRowNumber, int pColumnNumber)
            {
                this.RowIndex = rowIndex;
                this.ColumnIndex = columnIndex;
                this.PlaceHolderRowNumber = pRowNumber;
                this.PlaceHolderColumnNumber = pColumnNumber;
            }
        }
        /// <summary>
        /// Raised at the end of every UpdateChildLayout call that gets past its early returns,
        /// after tile positions and sizes are set and a layout pass has been forced.
        /// </summary>
        public event EventHandler ChildrenUpdated;
        /// <summary>
        /// LayoutType defaults to None. WPF calls LayoutTypeChanged only when the stored value
        /// actually changes, and that callback recomputes the page count and the tiles, so
        /// assigning a new LayoutType is enough to re-lay out the container.
        /// </summary>
        public static readonly DependencyProperty LayoutTypeProperty = DependencyProperty.Register("LayoutType", typeof(MultiGridType), typeof(MdiContainer), new PropertyMetadata(MultiGridType.None, new PropertyChangedCallback(MdiContainer.LayoutTypeChanged)));
        /// <summary>
        /// Zero-based page index. It has no change callback, so setting it alone moves no tile; the
        /// code follows it with UpdateChildLayout or with a LayoutType change.
        /// </summary>
        public static readonly DependencyProperty CurrentPageProperty = DependencyProperty.Register("CurrentPage", typeof(int), typeof(MdiContainer), new PropertyMetadata(0));
        /// <summary>
        /// Number of pages, written only by UpdatePageSetting; it is 0 when there are no tiles or
        /// the layout is None.
        /// </summary>
        public static readonly DependencyProperty TotalPageProperty = DependencyProperty.Register("TotalPage", typeof(int), typeof(MdiContainer), new PropertyMetadata(0));
        /// <summary>
        /// Public list whose Add and Remove notifications drive the canvas; PreviewDrop edits it
        /// together with windowCanvas.Children so both keep the same order.
        /// </summary>
        private ObservableCollection<MdiChild> _Children;
        /// <summary>
        /// Content of the control; a tile's page slot, drag index and title number all come from
        /// its position in this canvas's Children.
        /// </summary>
        private Canvas windowCanvas;
        /// <summary>
        /// Upper bound on the highlighted list when HighlightedChild keeps others highlighted; the
        /// oldest entries are dropped past it, and a value of 0 or less disables the trimming.
        /// </summary>
        private int _MaxHighlighted = 2;
        /// <summary>
        /// One-pixel inset on each side, subtracted from the canvas size and from the space divided
        /// among grid cells.
        /// </summary>
        private readonly Thickness _CanvasMargin = new Thickness(1);
        /// <summary>
        /// Canvas index of the child under the last press or double-click, used by PreviewDrop as
        /// the drag source; -1 means no child.
        /// </summary>
        private int _PreviousIndex = -1;
        /// <summary>
        /// Layout that the double-click handler saves before switching to Narrow_1 and restores on
        /// the next double-click; it starts as Narrow_1.
        /// </summary>
        private MultiGridType _PreMultiGridType = MultiGridType.Narrow_1;

        /// <summary>
        /// Page saved together with _PreMultiGridType and restored with it.
        /// </summary>
        int _PrePage;
        /// <summary>
        /// Highlighted children in the order they were highlighted, oldest first, so trimming
        /// removes from index 0.
        /// </summary>
        ObservableCollection<MdiChild> _HighlightedChildren;
        /// <summary>
        /// MouseButtonEventArgs.GetPosition and DragEventArgs.GetPosition have the same signature
        /// but belong to different types; this delegate lets GetCurrentIndex take either one.
        /// </summary>
        private delegate Point DelegateGetPosition(IInputElement element);

        /// <summary>
        /// Adding to or removing from this collection is how tiles are added or removed; the canvas
        /// follows through Children_CollectionChanged.
        /// </summary>
        public ObservableCollection<MdiChild> Children
        {
            get { return _Children; }
            set { _Children = value; }
        }
        /// <summary>
        /// Read by HighlightedChild when it trims or resets the highlighted list.
        /// </summary>
        public int MaxHighlighted
        {
            get { return _MaxHighlighted; }
            set { _MaxHighlighted = value; }
        }
        public MdiContainer()
        {
            // A transparent brush, unlike a null background, makes the empty areas between tiles
            // hit-testable, so presses, double-clicks and drops there still reach this control's
            // handlers.
            this.Background = System.Windows.Media.Brushes.Transparent;
            _Children = new ObservableCollection<MdiChild>();
            _HighlightedChildren = new ObservableCollection<MdiChild>();
            // Subscribed before any child can be added, so each addition reaches the canvas.
            _Children.CollectionChanged += Children_CollectionChanged;
            // The tunneling Preview event lets the container see the press before the child under
            // the pointer handles it.
            this.PreviewMouseLeftButtonDown += MdiContainer_PreviewMouseLeftButtonDown;
            this.MouseDoubleClick += MdiContainer_MouseDoubleClickEvent;
            this.PreviewDrop += MdiContainer_PreviewDrop;
            // The canvas is the only content; tiles are positioned on it with Canvas.SetLeft and
            // Canvas.SetTop.
            windowCanvas = new Canvas();
            windowCanvas.Margin = _CanvasMargin;
            this.Content = windowCanvas;
            this.Loaded += new RoutedEventHandler(this.MdiContainer_Loaded);
            this.SizeChanged += new SizeChangedEventHandler(this.MdiContainer_SizeChanged);
        }
        public MultiGridType LayoutType
        {
            get { return (MultiGridType)GetValue(LayoutTypeProperty); }
            set { SetValue(LayoutTypeProperty, value); }
        }
        public int CurrentPage
        {
            get { return (int)GetValue(CurrentPageProperty); }
            set { SetValue(CurrentPageProperty, value); }
        }
        public int TotalPage
        {
            get { return (int)GetValue(TotalPageProperty); }
            set { SetValue(TotalPageProperty, value); }
        }
        #region Event Callbacks
        /// <summary>
        /// Recomputes pages before tiles because UpdateChildNewLayout uses CurrentPage to choose
        /// the visible children. Passing false keeps the current page if it still exists: with 10
        /// children on Narrow_4 page 2, switching to Narrow_9 gives 2 pages, so CurrentPage is
        /// clamped from 2 to 1.
        /// </summary>
        private static void LayoutTypeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MdiContainer mdiContainer = sender as MdiContainer;
            MultiGridType newType = (MultiGridType)e.NewValue;
            MultiGridType oldType = (MultiGridType)e.OldValue;
            // Guard in case the callback is reached with an unchanged value; no relayout is needed
            // then.
            if (newType == oldType)
                return;

            mdiContainer.UpdatePageSetting(false);
            mdiContainer.UpdateChildLayout();
        }
        /// <summary>
        /// Hooks the host window's activation and sizes the canvas to the control minus the margin,
        /// for example ActualWidth 800 gives a canvas width of 798.
        /// </summary>
        private void MdiContainer_Loaded(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Activated += new EventHandler(this.MdiContainer_Activated);
            Window.GetWindow(this).Deactivated += new EventHandler(this.MdiContainer_Deactivated);
            windowCanvas.Width = this.ActualWidth - _CanvasMargin.Left - _CanvasMargin.Right ;
            windowCanvas.Height = this.ActualHeight - _CanvasMargin.Top - _CanvasMargin.Bottom ;
            windowCanvas.VerticalAlignment = VerticalAlignment.Top;
            windowCanvas.HorizontalAlignment = HorizontalAlignment.Left;
        }
        /// <summary>
        /// Reapplies the highlight flags from _HighlightedChildren each time the window becomes
        /// active; nothing is done when there are no tiles.
        /// </summary>
        void MdiContainer_Activated(object sender, EventArgs e)
        {
            if (this.windowCanvas.Children.Count == 0)
                return;
            ResetChildrenHighlighted();
        }
        void MdiContainer_Deactivated(object sender, EventArgs e)
        {
            if (this.windowCanvas.Children.Count == 0)
                return;
        }
        /// <summary>
        /// Resizes the canvas and recomputes every tile from the new ActualWidth and ActualHeight.
        /// This also produces the first real layout, because UpdateChildLayout returns early while
        /// the control still has zero size.
        /// </summary>
        private void MdiContainer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            windowCanvas.Width = this.ActualWidth - _CanvasMargin.Left - _CanvasMargin.Right;
            windowCanvas.Height = this.ActualHeight - _CanvasMargin.Top - _CanvasMargin.Bottom;
            UpdateChildLayout();
        }
        /// <summary>
        /// Finds the child under the pointer, remembers its index as the drag source, and starts a
        /// move drag of that child when there are at least two tiles and the press is not on the
        /// child's system button.
        /// </summary>
        void MdiContainer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Drops stay disabled unless this press actually starts a drag, so a drop never
            // arrives without a valid source index.
            this.AllowDrop = false;
            DelegateGetPosition del = e.GetPosition;
            _PreviousIndex = GetCurrentIndex(del);

            int count = windowCanvas.Children.Count;
            // When the hit test settles on index 0, the first visible child reporting
            // IsMouseOverOcx takes its place. For example, if tile 0 is hit but tile 3 reports
            // IsMouseOverOcx, tile 3 becomes the drag source.
            if (_PreviousIndex == 0)
            {
                for (int i = 0; i < count; i++)
                {
                    MdiChild mdiChild = windowCanvas.Children[i] as MdiChild;
                    if (mdiChild != null && mdiChild.Visibility == Visibility.Visible)
                    {
                        if (mdiChild.IsMouseOverOcx)
                        {
                            _PreviousIndex = i;
                            break;
                        }
                    }
                }
            }
            // -1 means no visible child is under the pointer, so there is nothing to drag.
            if (_PreviousIndex < 0)
                return;

            // A press on the system button is left to the child and starts no drag.
            MdiChild childPrevious = windowCanvas.Children[_PreviousIndex] as MdiChild;
            if (childPrevious == null || childPrevious.IsMouseOverSystemButton)
                return;
            // With a single tile there is nothing to swap with.
            if (windowCanvas.Children.Count <= 1)
                return;

            this.AllowDrop = true;
            // DoDragDrop runs a modal drag loop and returns only after the drop or cancel, so
            // PreviewDrop has already swapped the tiles when the next line runs. The child itself
            // is the drag data.
            DragDropEffects effect = DragDrop.DoDragDrop(this, childPrevious, DragDropEffects.Move);

            // After a drag that ended with an effect other than None, an unhighlighted source
            // child gets a synthetic left MouseDown. IsKeyboardShiftCtrl is true while Ctrl or
            // Shift is held during RaiseEvent, which runs its handlers synchronously, and is
            // cleared right after.
            if (effect != DragDropEffects.None && childPrevious.Highlighted == false)
            {
                childPrevious.IsKeyboardShiftCtrl = (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != ModifierKeys.None;
                MouseButtonEventArgs mouseEvent = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left);
                mouseEvent.RoutedEvent = MouseDownEvent;
                childPrevious.RaiseEvent(mouseEvent);
                childPrevious.IsKeyboardShiftCtrl = false;
            }
        }
        /// <summary>
        /// Toggles between the current layout and Narrow_1 showing only the double-clicked child. A
        /// second double-click restores the saved layout and page.
        /// </summary>
        void MdiContainer_MouseDoubleClickEvent(object sender, MouseButtonEventArgs e)
        {
            this.AllowDrop = false;
            int count = windowCanvas.Children.Count;
            // Only IsMouseOverOcx is checked here; when no child reports it, _PreviousIndex keeps
            // the value set by the press handler.
            for (int i = 0; i < count; i++)
            {
                MdiChild mdiChild = windowCanvas.Children[i] as MdiChild;
                if (mdiChild != null && mdiChild.Visibility == Visibility.Visible)
                {
                    if (mdiChild.IsMouseOverOcx)
                    {
                        _PreviousIndex = i;
                        break;
                    }
                }
            }
            // A double-click inside a GpsControl whose IsMouseUsing is set is left to that control
            // and does not switch the layout.
            if (_PreviousIndex >= 0)
            {
                MdiChild mdiChild = windowCanvas.Children[_PreviousIndex] as MdiChild;
                if (mdiChild != null && mdiChild.Content is GpsControl && 
                    (mdiChild.Content as GpsControl).IsMouseUsing)
                {
                    return;
                }
            }

            // Player hosts are collapsed while the layout switches and shown again afterwards.
            // SetHostVisible also runs on the early returns after this point, because each of
            // those returns calls it first.
            SetHostCollapsed(_PreviousIndex);

            
            // From here on, every path calls SetHostVisible before leaving, so the collapse above
            // is always undone.
            if (_PreviousIndex >= 0)
            {
                // A remembered index can exceed the current tile count, for example after tiles
                // were removed, so it is checked before indexing the canvas.
                if (_PreviousIndex >= windowCanvas.Children.Count)
                {
                    SetHostVisible(_PreviousIndex);
                    return;
                }

                MdiChild mdiChild = windowCanvas.Children[_PreviousIndex] as MdiChild;
                // Double-clicks on a system button do not switch the layout.
                if (mdiChild == null || mdiChild.IsMouseOverSystemButton)
                {
                    SetHostVisible(_PreviousIndex);
                    return;
                }

                // switch layout
                if (this.LayoutType == MultiGridType.Narrow_1) // do recover
                {
                    // The page is restored before the layout so that LayoutTypeChanged lays out
                    // with the restored page, after clamping it through UpdatePageSetting(false).
                    // Setting the page afterwards would leave the tiles where they are, because
                    // CurrentPage has no callback. If the layout was Narrow_1 before any switch,
                    // _PreMultiGridType still holds Narrow_1, so this assignment changes nothing
                    // and no relayout runs.
                    this.CurrentPage = _PrePage;
                    this.LayoutType = _PreMultiGridType;
                }
                else
                {
                    // The current layout and page are saved, and then CurrentPage is set to the
                    // clicked index. In Narrow_1 each page holds one child, so page n shows canvas
                    // child n. For example, a double-click on child 5 of 9 in Narrow_9 saves
                    // Narrow_9 and page 0, and then Narrow_1 has 9 pages with page 5 showing child
                    // 5.
                    _PreMultiGridType = this.LayoutType;
                    _PrePage = this.CurrentPage;
                    this.CurrentPage = _PreviousIndex;
                    this.LayoutType = MultiGridType.Narrow_1;
                }
                
                
                // Drops are accepted again once the layout has switched.
                this.AllowDrop = true;
            }

            SetHostVisible(_PreviousIndex);
        }

        /// <summary>
        /// Collapses the host of every tile whose Content is a PlayerLayout while the layout
        /// changes.
        /// </summary>
        private void SetHostCollapsed(int index)
        {
            for (int i = 0; i < this.windowCanvas.Children.Count; i++)
            {
                MdiChild mdiChild = windowCanvas.Children[i] as MdiChild;
                if (mdiChild.Content is PlayerLayout)
                {
                    PlayerLayout pcl = mdiChild.Content as PlayerLayout;
                    pcl.host.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Makes the host of every PlayerLayout tile visible again, without regard to which tile
        /// was double-clicked.
        /// </summary>
        private void SetHostVisible(int index)
        {
            for (int i = 0; i < this.windowCanvas.Children.Count; i++)
            {
                MdiChild mdiChild = windowCanvas.Children[i] as MdiChild;
                if (mdiChild.Content is PlayerLayout)
                {
                    PlayerLayout pcl = mdiChild.Content as PlayerLayout;
                    pcl.host.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// find which visible child is under the mouse
        /// </summary>
        private int GetCurrentIndex(DelegateGetPosition delGetPosition)
        {
            // The first pass returns the first visible child, in canvas order, whose visual hit
            // test succeeds at the pointer. If none succeeds, the second pass takes the first
            // visible child reporting IsMouseOverOcx. Collapsed tiles from other pages are skipped
            // in both passes, and -1 is returned when neither pass finds a child or the canvas is
            // empty.
            int currentIndex = -1;
            int count = windowCanvas.Children.Count;
            if (count == 0)
            {
                return currentIndex;
            }
            for (int i = 0; i < count; i++)
            {
                MdiChild mdiChild = windowCanvas.Children[i] as MdiChild;
                if (mdiChild != null && mdiChild.Visibility == Visibility.Visible)
                {
                    if (IsMouseOverTarget(mdiChild, delGetPosition))
                    {
                        currentIndex = i;
                        break;
                    }
                }
            }
            // Children that the visual hit test misses can still be found through their own
            // IsMouseOverOcx flag.
            if (currentIndex == -1)
            {
                for (int i = 0; i < count; i++)
                {
                    MdiChild mdiChild = windowCanvas.Children[i] as MdiChild;
                    if (mdiChild != null && mdiChild.Visibility == Visibility.Visible)
                    {
                        if (mdiChild.IsMouseOverOcx)
                        {
                            currentIndex = i;
                            break;
                        }
                    }
                }
            }
            return currentIndex;
        }

        private bool IsMouseOverTarget(MdiChild mdiChild, DelegateGetPosition delGetPosition)
        {
            // The position is taken relative to the child, and VisualTreeHelper.HitTest searches
            // only the child's visual subtree at that point. A non-null result means some
            // hit-testable visual of the child lies under the pointer.
            Point point = delGetPosition((IInputElement)mdiChild);
            HitTestResult result = VisualTreeHelper.HitTest(mdiChild, point);
            return result != null;
        }

        /// <summary>
        /// Swaps the drag source at _PreviousIndex with the tile under the drop point, both in
        /// Children and on the canvas, and then re-lays out so each child takes the other's cell.
        /// </summary>
        void MdiContainer_PreviewDrop(object sender, DragEventArgs e)
        {
            if (_PreviousIndex < 0)
                return;

            int currentIndex = GetCurrentIndex((DelegateGetPosition)e.GetPosition);
            if (currentIndex < 0)
                return;
            // Dropping a tile onto itself changes nothing.
            if (currentIndex == _PreviousIndex)
            {
                return;
            }
            // RemoveAt and Insert on _Children raise Remove and Add notifications, and their
            // handler would remove the child from the canvas, rewrite indexes, change highlights
            // and append to the canvas. The handler is detached so only the explicit canvas edits
            // below take effect, and it is reattached at the end.
            _Children.CollectionChanged -= Children_CollectionChanged;

            MdiChild childPrevious = windowCanvas.Children[_PreviousIndex] as MdiChild;
            MdiChild childCurrent = windowCanvas.Children[currentIndex] as MdiChild;
            // The Index values are swapped first because the moves below do not set them.
            childPrevious.Index = currentIndex;
            childCurrent.Index = _PreviousIndex;

            // The higher index is removed first so the lower one still points at the right item,
            // and the lower slot is filled first so the higher insert lands in place. For example,
            // with source 3 and target 1: remove 3, remove 1, insert the source at 1, then insert
            // the target at 3.
            if (currentIndex < _PreviousIndex)
            {
                _Children.RemoveAt(_PreviousIndex);
                _Children.RemoveAt(currentIndex);
                _Children.Insert(currentIndex, childPrevious);
                _Children.Insert(_PreviousIndex, childCurrent);

                windowCanvas.Children.RemoveAt(_PreviousIndex);
                windowCanvas.Children.RemoveAt(currentIndex);
                windowCanvas.Children.Insert(currentIndex, childPrevious);
                windowCanvas.Children.Insert(_PreviousIndex, childCurrent);
            }
            else
            {
                // Mirror case with the target above the source, for example source 1 and target 3:
                // remove 3, remove 1, put the target child at 1, then the source child at 3.
                _Children.RemoveAt(currentIndex);
                _Children.RemoveAt(_PreviousIndex);
                _Children.Insert(_PreviousIndex, childCurrent);
                _Children.Insert(currentIndex, childPrevious);

                windowCanvas.Children.RemoveAt(currentIndex);
                windowCanvas.Children.RemoveAt(_PreviousIndex);
                windowCanvas.Children.Insert(_PreviousIndex, childCurrent);
                windowCanvas.Children.Insert(currentIndex, childPrevious);
            }

            UpdateChildLayout();
            // Titles are renumbered because ShowNumberTitle numbering follows canvas order.
            UpdateChildNumber();
            _Children.CollectionChanged += Children_CollectionChanged;
        }
        #endregion
        #region updateChildsView
        /// <summary>
        /// Number of tiles one page of the layout holds. None maps to 0, which makes
        /// UpdatePageSetting report no pages and UpdateChildNewLayout use no page offset.
        /// </summary>
        internal int GetAccommodateMaxCount()
        {
            switch (this.LayoutType)
            {
                case MultiGridType.Narrow_1: return 1;
                case MultiGridType.Narrow_4: return 4;
                case MultiGridType.Narrow_6: return 6;
                case MultiGridType.Narrow_7: return 7;
                case MultiGridType.Narrow_8: return 8;
                case MultiGridType.Narrow_9: return 9;
                case MultiGridType.Narrow_10: return 10;
                case MultiGridType.Narrow_11: return 11;
                case MultiGridType.Narrow_13: return 13;
                case MultiGridType.Narrow_16: return 16;
                case MultiGridType.Narrow_18: return 18;         
                case MultiGridType.Wide_3: return 3;
                case MultiGridType.Wide_4: return 4;
                case MultiGridType.Wide_6: return 6;
                case MultiGridType.Wide_7: return 7;
                case MultiGridType.Wide_8: return 8;
                case MultiGridType.Wide_9A:    return 9;
                case MultiGridType.Wide_9B:    return 9;
                case MultiGridType.Wide_10: return 10;
                case MultiGridType.Wide_11: return 11;
                case MultiGridType.Wide_12A: return 12;
                case MultiGridType.Wide_12B: return 12;
                case MultiGridType.Wide_15A: return 15;
                case MultiGridType.Wide_15B: return 15;
                default: return 0;
            }
        }
        
        /// <summary>
        /// Tells which family, narrow or wide, the current layout belongs to; None falls to the
        /// default and counts as narrow.
        /// </summary>
        private bool IsLayoutNarrow()
        {
            switch (this.LayoutType)
            {
                case MultiGridType.Narrow_1: return true;
                case MultiGridType.Narrow_4: return true;
                case MultiGridType.Narrow_6: return true;
                case MultiGridType.Narrow_7: return true;
                case MultiGridType.Narrow_8: return true;
                case MultiGridType.Narrow_9: return true;
                case MultiGridType.Narrow_10: return true;
                case MultiGridType.Narrow_11: return true;
                case MultiGridType.Narrow_13: return true;
                case MultiGridType.Narrow_16: return true;
                case MultiGridType.Narrow_18: return true;                  
                case MultiGridType.Wide_3: return false;
                case MultiGridType.Wide_4: return false;
                case MultiGridType.Wide_6: return false;
                case MultiGridType.Wide_7: return false;
                case MultiGridType.Wide_8: return false;
                case MultiGridType.Wide_9A:return false;
                case MultiGridType.Wide_9B: return false;
                case MultiGridType.Wide_10: return false;
                case MultiGridType.Wide_11: return false;
                case MultiGridType.Wide_12A: return false;
                case MultiGridType.Wide_12B: return false;
                case MultiGridType.Wide_15A: return false;
                case MultiGridType.Wide_15B: return false;
                default: return true;
            }
        }

        /// <summary>
        /// Switches to the smallest layout of the current family that holds number tiles, for
        /// example 5 gives Narrow_6 in the narrow family and Wide_6 in the wide one. Zero or
        /// negative numbers leave the layout unchanged.
        /// </summary>
        internal void ResetLayoutToAccommodate(int number)
        {
            if (number <= 0)
            {
                return;
            }
            // The family is read once, before any assignment, because each assignment below
            // changes LayoutType.
            bool isNarrow = IsLayoutNarrow();
            if (isNarrow)
            {
                // Above 16 the choice is Narrow_18 even for more than 18 tiles; the extra tiles go
                // to later pages.
                if(number <= 1)
                    this.LayoutType = MultiGridType.Narrow_1;
                else if(number <= 4)
                    this.LayoutType = MultiGridType.Narrow_4;
                else if(number <= 6)
                    this.LayoutType = MultiGridType.Narrow_6;
                else if(number <= 7)
                    this.LayoutType = MultiGridType.Narrow_7;
                else if(number <= 8)
                    this.LayoutType = MultiGridType.Narrow_8;
                else if(number <= 9)
                    this.LayoutType = MultiGridType.Narrow_9;
                else if(number <= 10)
                    this.LayoutType = MultiGridType.Narrow_10;
                else if(number <= 11)
                    this.LayoutType = MultiGridType.Narrow_11;
                else if(number <= 13)
                    this.LayoutType = MultiGridType.Narrow_13;
                else if(number <= 16)
                    this.LayoutType = MultiGridType.Narrow_16;
                else                   
                    this.LayoutType = MultiGridType.Narrow_18;
            }
            else
            {
                // For 9 tiles Wide_9A is chosen even when the current layout is Wide_9B.
                if(number <= 3)
                    this.LayoutType = MultiGridType.Wide_3;
                else if (number <= 4)
                    this.LayoutType = MultiGridType.Wide_4;
                else if (number <= 6)
                    this.LayoutType = MultiGridType.Wide_6;
                else if (number <= 7)
                    this.LayoutType = MultiGridType.Wide_7;
                else if(number <= 8)
                    this.LayoutType = MultiGridType.Wide_8;
                else if (number <= 9)
                    this.LayoutType = MultiGridType.Wide_9A;
                else if (number <= 10)
                    this.LayoutType = MultiGridType.Wide_10;
                else if (number <= 11)
                    this.LayoutType = MultiGridType.Wide_11;
                else if (number <= 12)
                {
                    // Keeps the B variant: Wide_9B leads to Wide_12B here, and Wide_9B or Wide_12B
                    // leads to Wide_15B below; any other wide layout gets the A variant.
                    if (this.LayoutType == MultiGridType.Wide_9B)
                        this.LayoutType = MultiGridType.Wide_12B;
                    else                    
                        this.LayoutType = MultiGridType.Wide_12A;                    
                }
                else
                {
                    if (this.LayoutType == MultiGridType.Wide_9B || this.LayoutType == MultiGridType.Wide_12B)                    
                        this.LayoutType = MultiGridType.Wide_15B;                    
                    else                    
                        this.LayoutType = MultiGridType.Wide_15A;                    
                }
            }
        }

        #region children add or delete
        private void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        // The new child is read from Children at NewStartingIndex, appended to the
                        // end of the canvas, and given the collection position as Index. Its
                        // Loaded event is hooked so it becomes the only highlighted child once it
                        // loads.
                        MdiChild child = this.Children[e.NewStartingIndex];
                        child.Loaded += mdiChild_Loaded;
                        this.windowCanvas.Children.Add((UIElement)child);
                        child.Index = e.NewStartingIndex;
                        // Passing true jumps to the last page, where an appended child sits,
                        // before the tiles are placed and numbered.
                        UpdatePageSetting(true);
                        UpdateChildLayout();
                        UpdateChildNumber();
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    {
                        try
                        {
                            // Only the first removed item is handled; ObservableCollection raises
                            // one Remove notification per item.
                            MdiChild removeChild = (MdiChild)e.OldItems[0];
                            this.windowCanvas.Children.Remove(removeChild);
                            this._HighlightedChildren.Remove(removeChild);
                            // The old index is saved before it is reset to -1, because it decides
                            // which neighbour may take over the highlight.
                            int removeIndex = removeChild.Index;
                            removeChild.Index = -1;
                            int index = -1;
                            int count = this.windowCanvas.Children.Count;
                            // Every remaining tile gets its canvas position as Index. The loop
                            // also records the highest index of a highlightable tile before the
                            // removed position, and this search is skipped when the removed tile
                            // was first.
                            for (int i = 0; i < count; i++)
                            {
                                MdiChild mdiChild = this.windowCanvas.Children[i] as MdiChild;
                                if (mdiChild != null)
                                {
                                    mdiChild.Index = i;
                                    if (removeIndex > 0 && i < removeIndex)
                                    {
                                        if (mdiChild.Highlightable)
                                        {
                                            if (index < i)
                                            {
                                                index = i;
                                            }
                                        }
                                    }
                                }
                            }
                            // The highlight only moves when the removed tile was highlightable,
                            // the highlighted list is now empty and tiles remain. It goes to the
                            // nearest highlightable tile before the removed one, or else to the
                            // last highlightable tile. For example, removing a highlighted tile 3
                            // when tiles 1 and 2 are highlightable highlights tile 2, and removing
                            // tile 0 searches from the end.
                            if (this._HighlightedChildren.Count <= 0 && count > 0 && removeChild.Highlightable)
                            {
                                if (index < 0)
                                {
                                    for (int i = count - 1; i >= 0; i--)
                                    {
                                        MdiChild mdiChild = this.windowCanvas.Children[i] as MdiChild;
                                        if (mdiChild != null)
                                        {
                                            if (mdiChild.Highlightable)
                                            {
                                                index = i;
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (index >= 0)
                                {
                                    this.HighlightedChild(this.windowCanvas.Children[index] as MdiChild, false);
                                }
                            }
                            // An empty container goes back to None. Its callback zeroes the pages,
                            // and UpdateChildLayout returns early for zero tiles.
                            if (this.windowCanvas.Children.Count == 0 && this.LayoutType != MultiGridType.None)
                            {
                                this.LayoutType = MultiGridType.None;
                            }

                            // The page is clamped so CurrentPage does not point past the new last
                            // page.
                            UpdatePageSetting(false);
                            this.UpdateChildLayout();
                            UpdateChildNumber();
                        }
                        catch (Exception exception)
                        {
                            // Any exception in the removal path is shown in a message box and not
                            // rethrown.
                            System.Windows.MessageBox.Show("MdiContainer Remove Exception: " + exception.Message);
                        }
                    }
                    break;
                // Replace, Move and Reset notifications leave the canvas untouched.
                default:
                    break;
            }
        }
        #endregion
        /// <summary>
        /// A loaded highlightable child becomes the only highlighted one: all flags are cleared,
        /// and the list is reset to just this child. Children that are not highlightable are
        /// ignored.
        /// </summary>
        private void mdiChild_Loaded(object sender, RoutedEventArgs e)
        {
            MdiChild child = sender as MdiChild;
            if(child == null || !child.Highlightable)
                return;

            ResetChildrenUnhighlighted();
            _HighlightedChildren.Clear();
            child.Highlighted = true;
            _HighlightedChildren.Add(child);
        }
        /// <summary>
        /// Computes the page count by rounding up and keeps CurrentPage inside it. For example, 10
        /// tiles with 4 per page give 10 / 4 = 2 with remainder 2, so 3 pages, and lastPage sets
        /// CurrentPage to 2. If the tiles later drop to 4, there is 1 page and CurrentPage is
        /// clamped to 0.
        /// </summary>
        private void UpdatePageSetting(bool lastPage)
        {
            int count = this.windowCanvas.Children.Count;
            int max = this.GetAccommodateMaxCount();
            if (count <= 0 || max <= 0)
            {
                this.CurrentPage = 0;
                this.TotalPage = 0;
                return;
            }
            int totalPage = count / max;
            if (count % max > 0)
                totalPage++;
            this.TotalPage = totalPage;
            if (lastPage || this.CurrentPage > totalPage - 1)
                this.CurrentPage = totalPage - 1;
        }
        /// <summary>
        /// Does nothing until the control has a size and at least one tile; the SizeChanged handler
        /// calls it again once the control has been measured.
        /// </summary>
        private void UpdateChildLayout()
        {
            if (this.windowCanvas == null ||
                this.ActualWidth <= 0 || this.ActualHeight <= 0)
                return;

            int count = this.windowCanvas.Children.Count;
            if (count == 0)
            {
                return;
            }
            // Keys are slot positions on the current page, starting at 0; values are the grid
            // cells those slots occupy.
            Dictionary<int, Newlayout> dicChildIndexNewLayout = new Dictionary<int, Newlayout>();

            switch (this.LayoutType)
            {
                #region None
                // With no layout type: one tile fills the area; two tiles sit side by side in the
                // top row of a 2-by-2 grid, so each takes a quarter of the area; three or more
                // fill two columns row by row.
                case MultiGridType.None:
                    if (count == 1)
                    {
                        dicChildIndexNewLayout.Add(0, new Newlayout(0, 0, 1, 1));
                        this.UpdateChildNewLayout(count, 1, 1, dicChildIndexNewLayout);
                    }
                    else if (count == 2)
                    {
                        dicChildIndexNewLayout.Add(0, new Newlayout(0, 0, 1, 1));
                        dicChildIndexNewLayout.Add(1, new Newlayout(0, 1, 1, 1));
                        this.UpdateChildNewLayout(count, 2, 2, dicChildIndexNewLayout);
                    }
                    else
                    {
                        // Rows are rounded up, for example 5 tiles need 3 rows, and tile 4 lands
                        // at row 2, column 0.
                        int row = count/2;
                        if (count%2 > 0)
                            row++;
                        for (int i = 0; i < count; i++)
                        {
                            MdiChild mdiChild = this.windowCanvas.Children[i] as MdiChild;
                            if (mdiChild != null)
                            {
                                int indexRow = i/2;
                                int indexColumn = i%2;
                                dicChildIndexNewLayout.Add(i, new Newlayout(indexRow,indexColumn,1,1));
                            }
                        }
                        this.UpdateChildNewLayout(count, row, 2, dicChildIndexNewLayout);
                    }
                    break;
                #endregion
                #region Narrow
                // One slot over the whole area; with one tile per page, the page number picks the
                // child that is shown.
                case MultiGridType.Narrow_1:
                    {
                        dicChildIndexNewLayout.Add(0, new Newlayout(0, 0, 1, 1));
                        this.UpdateChildNewLayout(1, 1, 1, dicChildIndexNewLayout);
                    }
                    break;
                // A uniform 2-by-2 grid.
                case MultiGridType.Narrow_4:
                    {
                        dicChildIndexNewLayout.Add(0, new Newlayout(0, 0, 1, 1));
                        dicChildIndexNewLayout.Add(1, new Newlayout(0, 1, 1, 1));
                        dicChildIndexNewLayout.Add(2, new Newlayout(1, 0, 1, 1));
                        dicChildIndexNewLayout.Add(3, new Newlayout(1, 1, 1, 1));
                        this.UpdateChildNewLayout(4, 2, 2, dicChildIndexNewLayout);
                    }
                    break;
                // A 3-by-3 grid: slot 0 spans the top-left 2-by-2 block, slots 1 and 2 run down
                // the right column, and slots 3 to 5 fill the bottom row.
                case MultiGridType.Narrow_6:
                    {
                        dicChildIndexNewLayout.Add(0, new Newlayout(0, 0, 2, 2));
                        dicChildIndexNewLayout.Add(1, new Newlayout(0, 2, 1, 1));
                        dicChildIndexNewLayout.Add(2, new Newlayout(1, 2, 1, 1));
                        dicChildIndexNewLayout.Add(3, new Newlayout(2, 0, 1, 1));
                        dicChildIndexNewLayout.Add(4, new Newlayout(2, 1, 1, 1));
                        dicChildIndexNewLayout.Add(5, new Newlayout(2, 2, 1, 1));
                        this.UpdateChildNewLayout(6, 3, 3, dicChildIndexNewLayout);
                    }
                    break;
                // A 4-by-4 grid: three 2-by-2 blocks, plus four single cells in the bottom-right
                // quarter.
                case MultiGridType.Narrow_7:
                    {
                        dicChildIndexNewLayout.Add(0, new Newlayout(0, 0, 2, 2));
                        dicChildIndexNewLayout.Add(1, new Newlayout(0, 2, 2, 2));
                        dicChildIndexNewLayout.Add(2, new Newlayout(2, 0, 2, 2));
                        dicChildIndexNewLayout.Add(3, new Newlayout(2, 2, 1, 1));
                        dicChildIndexNewLayout.Add(4, new Newlayout(2, 3, 1, 1));
                        dicChildIndexNewLayout.Add(5, new Newlayout(3, 2, 1, 1));
                        dicChildIndexNewLayout.Add(6, new Newlayout(3, 3, 1, 1));
                        this.UpdateChildNewLayout(7, 4, 4, dicChildIndexNewLayout);
                    }
                    break;
                // A 4-by-4 grid: a 3-by-3 block at the top left, with seven single cells along the
                // right column and the bottom row.
                case MultiGridType.Narrow_8:
                    {
                        dicChildIndexNewLayout.Add(0, new Newlayout(0, 0, 3, 3));
                        dicChildIndexNewLayout.Add(1, new Newlayout(0, 3, 1, 1));
                        dicChildIndexNewLayout.Add(2, new Newlayout(1, 3, 1, 1));
                        dicChildIndexNewLayout.Add(3, new Newlayout(2, 3, 1, 1));
                        dicChildIndexNewLayout.Add(4, new Newlayout(3, 0, 1, 1));
                        dicChildIndexNewLayout.Add(5, new Newlayout(3, 1, 1, 1));
                        dicChildIndexNewLayout.Add(6, new Newlayout(3, 2, 1, 1));
                        dicChildIndexNewLayout.Add(7, new Newlayout(3, 3, 1, 1));
                        this.UpdateChildNewLayout(8, 4, 4, dicChildIndexNewLayout);
                    }
                    break;
                // A uniform 3-by-3 grid.
                case MultiGridType.Narrow_9:
                    { 
                        dicChildIndexNewLayout.Add(0, new Newlayout(0, 0, 1, 1));
                        dicChildIndexNewLayout.Add(1, new Newlayout(0, 1, 1, 1));
                        dicChildIndexNewLayout.Add(2, new Newlayout(0, 2, 1, 1));
                        dicChildIndexNewLayout.Add(3, new Newlayout(1, 0, 1, 1));
                        dicChildIndexNewLayout.Add(4, new Newlayout(1, 1, 1, 1));
                        dicChildIndexNewLayout.Add(5, new Newlayout(1, 2, 1, 1));
                        dicChildIndexNewLayout.Add(6, new Newlayout(2, 0, 1, 1));
                        dicChildIndexNewLayout.Add(7, new Newlayout(2, 1, 1, 1));
                        dicChildIndexNewLayout.Add(8, new Newlayout(2, 2, 1, 1));
                        this.UpdateChildNewLayout(9, 3, 3, dicChildIndexNewLayout);
                    }
                    break;
                // A 4-by-4 grid: two 2-by-2 blocks across the top half and eight single cells in
                // the two bottom rows.
                case MultiGridType.Narrow_10:
                    { 
                        dicChildIndexNewLayout.Add(0, new Newlayout(0, 0, 2, 2));
                        dicChildIndexNewLayout.Add(1, new Newlayout(0, 2, 2, 2));
                        dicChildIndexNewLayout.Add(2, new Newlayout(2, 0, 1, 1));
                        dicChildIndexNewLayout.Add(3, new Newlayout(2, 1, 1, 1));
                        dicChildIndexNewLayout.Add(4, new Newlayout(2, 2, 1, 1));
                        dicChildIndexNewLayout.Add(5, new Newlayout(2, 3, 1, 1));
                        dicChildIndexNewLayout.Add(6, new Newlayout(3, 0, 1, 1));
                        dicChildIndexNewLayout.Add(7, new Newlayout(3, 1, 1, 1));
                        dicChildIndexNewLayout.Add(8, new Newlayout(3, 2, 1, 1));
                        dicChildIndexNewLayout.Add(9, new Newlayout(3, 3, 1, 1));
                        this.UpdateChildNewLayout(10, 4, 4, dicChildIndexNewLayout);
                    }
                    break;
                // An 8-by-8 grid: four 3-by-3 blocks fill the top-left 6-by-6 area, and seven
                // 2-by-2 blocks run down column 6 and across row 6.
                case MultiGridType.Narrow_11:
                    { 
                        dicChildIndexNewLayout.Add(0, new Newlayout(0, 0, 3, 3));
                        dicChildIndexNewLayout.Add(1, new Newlayout(0, 3, 3, 3));
                        dicChildIndexNewLayout.Add(2, new Newlayout(3, 0, 3, 3));
                        dicChildIndexNewLayout.Add(3, new Newlayout(3, 3, 3, 3));

                        dicChildIndexNewLayout.Add(4, new Newlayout(0, 6, 2, 2));
                        dicChildIndexNewLayout.Add(5, new Newlayout(2, 6, 2, 2));
                        dicChildIndexNewLayout.Add(6, new Newlayout(4, 6, 2, 2));
                        dicChildIndexNewLayout.Add(7, new Newlayout(6, 0, 2, 2));
                        dicChildIndexNewLayout.Add(8, new Newlayout(6, 2, 2, 2));
                        dicChildIndexNewLayout.Add(9, new Newlayout(6, 4, 2, 2));
                        dicChildIndexNewLayout.Add(10, new Newlayout(6, 6, 2, 2));
                        this.UpdateChildNewLayout(11, 8, 8, dicChildIndexNewLayout);
                    }
                    break;
                // A 4-by-4 grid: a 2-by-2 block at the top left and twelve single cells around it.
                case MultiGridType.Narrow_13:
                    { 
                        dicChildIndexNewLayout.Add(0, new Newlayout(0, 0, 2, 2));
                        dicChildIndexNewLayout.Add(1, new Newlayout(0, 2, 1, 1));
                        dicChildIndexNewLayout.Add(2, new Newlayout(0, 3, 1, 1));
                        dicChildIndexNewLayout.Add(3, new Newlayout(1, 2, 1, 1));
                        dicChildIndexNewLayout.Add(4, new Newlayout(1, 3, 1, 1));
                        dicChildIndexNewLayout.Add(5, new Newlayout(2, 0, 1, 1));
                        dicChildIndexNewLayout.Add(6, new Newlayout(2, 1, 1, 1));
                        dicChildIndexNewLayout.Add(7, new Newlayout(2, 2, 1, 1));
                        dicChildIndexNewLayout.Add(8, new Newlayout(2, 3, 1, 1));
                        dicChildIndexNewLayout.Add(9, new Newlayout(3, 0, 1, 1));
                        dicChildIndexNewLayout.Add(10, new Newlayout(3, 1, 1, 1));
                        dicChildIndexNewLayout.Add(11, new Newlayout(3, 2, 1, 1));
                        dicChildIndexNewLayout.Add(12, new Newlayout(3, 3, 1, 1));
                        this.UpdateChildNewLayout(13, 4, 4, dicChildIndexNewLayout);
                    }
                    break;
                // A uniform 4-by-4 grid.
                case MultiGridType.Narrow_16:
                    { 
                        dicChildIndexNewLayout.Add(0, new Newlayout(0, 0, 1, 1));
                        dicChildIndexNewLayout.Add(1, new Newlayout(0, 1, 1, 1));
                        dicChildIndexNewLayout.Add(2, new Newlayout(0, 2, 1, 1));
                        dicChildIndexNewLayout.Add(3, new Newlayout(0, 3, 1, 1));
                        dicChildIndexNewLayout.Add(4, new Newlayout(1, 0, 1, 1));
                        dicChildIndexNewLayout.Add(5, new Newlayout(1, 1, 1, 1));
                        dicChildIndexNewLayout.Add(6, new Newlayout(1, 2, 1, 1));
                        dicChildIndexNewLayout.Add(7, new Newlayout(1, 3, 1, 1));
                        dicChildIndexNewLayout.Add(8, new Newlayout(2, 0, 1, 1));
                        dicChildIndexNewLayout.Add(9, new Newlayout(2, 1, 1, 1));
                        dicChildIndexNewLayout.Add(10, new Newlayout(2, 2, 1, 1));
                        dicChildIndexNewLayout.Add(11, new Newlayout(2, 3, 1, 1));
                        dicChildIndexNewLayout.Add(12, new Newlayout(3, 0, 1, 1));
                        dicChildIndexNewLayout.Add(13, new Newlayout(3, 1, 1, 1));
                        dicChildIndexNewLayout.Add(14, new Newlayout(3, 2, 1, 1));
                        dicChildIndexNewLayout.Add(15, new Newlayout(3, 3, 1, 1));
                        this.UpdateChildNewLayout(16, 4, 4, dicChildIndexNewLayout);
                    }
                    break;
                // A 6-by-6 grid: six 2-by-2 blocks in the top four rows and twelve single cells in
                // the bottom two rows.
                case MultiGridType.Narrow_18:
                    { 
                        dicChildIndexNewLayout.Add(0, new Newlayout(0, 0, 2, 2));
                        dicChildIndexNewLayout.Add(1, new Newlayout(0, 2, 2, 2));
                        dicChildIndexNewLayout.Add(2, new Newlayout(0, 4, 2, 2));
                        dicChildIndexNewLayout.Add(3, new Newlayout(2, 0, 2, 2));
                        dicChildIndexNewLayout.Add(4, new Newlayout(2, 2, 2, 2));
                        dicChildIndexNewLayout.Add(5, new Newlayout(2, 4, 2, 2));
                        dicChildIndexNewLayout.Add(6, new Newlayout(4, 0, 1, 1));
                        dicChildIndexNewLayout.Add(7, new Newlayout(4, 1, 1, 1));
                        dicChildIndexNewLayout.Add(8, new Newlayout(4, 2, 1, 1));
                        dicChildIndexNewLayout.Add(9, new Newlayout(4, 3, 1, 1));
                        dicChildIndexNewLayout.Add(10, new Newlayout(4, 4, 1, 1));
                        dicChildIndexNewLayout.Add(11, new Newlayout(4, 5, 1, 1));
                        dicChildIndexNewLayout.Add(12, new Newlayout(5, 0, 1, 1));
                        dicChildIndexNewLayout.Add(13, new Newlayout(5, 1, 1, 1));
                        dicChildIndexNewLayout.Add(14, new Newlayout(5, 2, 1, 1));
                        dicChildIndexNewLayout.Add(15, new Newlayout(5, 3, 1, 1));
                        dicChildIndexNewLayout.Add(16, new Newlayout(5, 4, 1, 1));
                        dicChildIndexNewLayout.Add(17, new Newlayout(5, 5, 1, 1));
                        this.UpdateChildNewLayout(18, 6, 6, dicChildIndexNewLayout);
                    }
                    break;
                #endregion
                #region Wide
                // A grid of 2 rows by 3 columns: a 2-by-2 block on the left and two single cells
                // stacked on the right.
                case MultiGridType.Wide_3:
                    { 
                        dicChildIndexNewLayout.Add(0, new Newlayout(0, 0, 2, 2));
                        dicChildIndexNewLayout.Add(1, new Newlayout(0, 2, 1, 1));
                        dicChildIndexNewLayout.Add(2, new Newlayout(1, 2, 1, 1));
                        this.UpdateChildNewLayout(3, 2, 3, dicChildIndexNewLayout);
                    }
                    break;
                // A grid of 3 rows by 4 columns: a 3-by-3 block on the left and three single cells
                // down the right column.
                case MultiGridType.Wide_4:
                    { 
                        dicChildIndexNewLayout.Add(0, new Newlayout(0, 0, 3, 3));
                        dicChildIndexNewLayout.Add(1, new Newlayout(0, 3, 1, 1));
                        dicChildIndexNewLayout.Add(2, new Newlayout(1, 3, 1, 1));
                        dicChildIndexNewLayout.Add(3, new Newlayout(2, 3, 1, 1));
                        this.UpdateChildNewLayout(4, 3, 4, dicChildIndexNewLayout);
                    }
                    break;
                // A uniform grid of 2 rows by 3 columns.
                case MultiGridType.Wide_6:
                    { 
                        dicChildIndexNewLayout.Add(0, new Newlayout(0, 0, 1, 1));
                        dicChildIndexNewLayout.Add(1, new Newlayout(0, 1, 1, 1));
                        dicChildIndexNewLayout.Add(2, new Newlayout(0, 2, 1, 1));
                        dicChildIndexNewLayout.Add(3, new Newlayout(1, 0, 1, 1));
                        dicChildIndexNewLayout.Add(4, new Newlayout(1, 1, 1, 1));
                        dicChildIndexNewLayout.Add(5, new Newlayout(1, 2, 1, 1));
                        this.UpdateChildNewLayout(6, 2, 3, dicChildIndexNewLayout);
                    }
                    break;
                // A grid of 6 rows by 3 columns with row spans only: slots 0 to 3 cover three rows
                // each in the first two columns, and slots 4 to 6 cover two rows each in the last
                // column.
                case MultiGridType.Wide_7:
                    { 
                        dicChildIndexNewLayout.Add(0, new Newlayout(0, 0, 3, 1));
                        dicChildIndexNewLayout.Add(1, new Newlayout(0, 1, 3, 1));
                        dicChildIndexNewLayout.Add(2, new Newlayout(3, 0, 3, 1));
                        dicChildIndexNewLayout.Add(3, new Newlayout(3, 1, 3, 1));
                        dicChildIndexNewLayout.Add(4, new Newlayout(0, 2, 2, 1));
                        dicChildIndexNewLayout.Add(5, new Newlayout(2, 2, 2, 1));
                        dicChildIndexNewLayout.Add(6, new Newlayout(4, 2, 2, 1));
                        this.UpdateChildNewLayout(7, 6, 3, dicChildIndexNewLayout);
                    }
                    break;
                // Same arrangement as Narrow_8: a 3-by-3 block with seven single cells along the
                // right and bottom of a 4-by-4 grid.
                case MultiGridType.Wide_8:
                    { 
                        dicChildIndexNewLayout.Add(0, new Newlayout(0, 0, 3, 3));
                        dicChildIndexNewLayout.Add(1, new Newlayout(0, 3, 1, 1));
                        dicChildIndexNewLayout.Add(2, new Newlayout(1, 3, 1, 1));
                        dicChildIndexNewLayout.Add(3, new Newlayout(2, 3, 1, 1));
                        dicChildIndexNewLayout.Add(4, new Newlayout(3, 0, 1, 1));
                        dicChildIndexNewLayout.Add(5, new Newlayout(3, 1, 1, 1));
                        dicChildIndexNewLayout.Add(6, new Newlayout(3, 2, 1, 1));
                        dicChildIndexNewLayout.Add(7, new Newlayout(3, 3, 1, 1));
                        this.UpdateChildNewLayout(8, 4, 4, dicChildIndexNewLayout);
                    }
                    break;
                // A grid of 4 rows by 6 columns: five 2-by-2 blocks and four single cells in the
                // bottom-right 2-by-2 area.
                case MultiGridType.Wide_9A:
                    {
                        dicChildIndexNewLayout.Add(0, new Newlayout(0, 0, 2, 2));
                        dicChildIndexNewLayout.Add(1, new Newlayout(0, 2, 2, 2));
                        dicChildIndexNewLayout.Add(2, new Newlayout(0, 4, 2, 2));
                        dicChildIndexNewLayout.Add(3, new Newlayout(2, 0, 2, 2));
                        dicChildIndexNewLayout.Add(4, new Newlayout(2, 2, 2, 2));
                        dicChildIndexNewLayout.Add(5, new Newlayout(2, 4, 1, 1));
                        dicChildIndexNewLayout.Add(6, new Newlayout(2, 5, 1, 1));
                        dicChildIndexNewLayout.Add(7, new Newlayout(3, 4, 1, 1));
                        dicChildIndexNewLayout.Add(8, new Newlayout(3, 5, 1, 1));
                        this.UpdateChildNewLayout(9, 4, 6, dicChildIndexNewLayout);
                    }
                    break;
                // A grid of 4 rows by 5 columns: slot 0 covers all four rows of the first three
                // columns, and eight single cells fill the two right columns.
                case MultiGridType.Wide_9B:
                {
                    dicChildIndexNewLayout.Add(0, new Newlayout(0, 0, 4, 3));
                    dicChildIndexNewLayout.Add(1, new Newlayout(0, 3, 1, 1));
                    dicChildIndexNewLayout.Add(2, new Newlayout(0, 4, 1, 1));
                    dicChildIndexNewLayout.Add(3, new Newlayout(1, 3, 1, 1));
                    dicChildIndexNewLayout.Add(4, new Newlayout(1, 4, 1, 1));
                    dicChildIndexNewLayout.Add(5, new Newlayout(2, 3, 1, 1));
                    dicChildIndexNewLayout.Add(6, new Newlayout(2, 4, 1, 1));
                    dicChildIndexNewLayout.Add(7, new Newlayout(3, 3, 1, 1));
                    dicChildIndexNewLayout.Add(8, new Newlayout(3, 4, 1, 1));
                    this.UpdateChildNewLayout(9, 4, 5, dicChildIndexNewLayout);
                }
                break;
                // A grid of 8 rows by 24 columns. Slots 0 and 1 span 5 rows by 10 columns at the
                // top left, slots 5 to 8 span 3 rows by 5 columns underneath them, and slots 2, 3,
                // 4 and 9 span 2 rows by 4 columns in the right four columns.
                case MultiGridType.Wide_10:
                    {
                        dicChildIndexNewLayout.Add(0, new Newlayout(0, 0, 5, 10));
                        dicChildIndexNewLayout.Add(1, new Newlayout(0, 10, 5, 10));
                        dicChildIndexNewLayout.Add(2, new Newlayout(0, 20, 2, 4));
                        dicChildIndexNewLayout.Add(3, new Newlayout(2, 20, 2, 4));
                        dicChildIndexNewLayout.Add(4, new Newlayout(4, 20, 2, 4));
                        dicChildIndexNewLayout.Add(5, new Newlayout(5, 0, 3, 5));
                        dicChildIndexNewLayout.Add(6, new Newlayout(5, 5, 3, 5));
                        dicChildIndexNewLayout.Add(7, new Newlayout(5, 10, 3, 5));
                        dicChildIndexNewLayout.Add(8, new Newlayout(5, 15, 3, 5));
                        dicChildIndexNewLayout.Add(9, new Newlayout(6, 20, 2, 4));
                        this.UpdateChildNewLayout(10, 8, 24, dicChildIndexNewLayout);
                    }
                    break;
                // A grid of 4 rows by 12 columns: three tiles of 2 rows by 4 columns across the
                // top half and eight tiles of 1 row by 3 columns in the two bottom rows.
                case MultiGridType.Wide_11:
                    { 
                        dicChildIndexNewLayout.Add(0, new Newlayout(0, 0, 2, 4));
                        dicChildIndexNewLayout.Add(1, new Newlayout(0, 4, 2, 4));
                        dicChildIndexNewLayout.Add(2, new Newlayout(0, 8, 2, 4));
                        dicChildIndexNewLayout.Add(3, new Newlayout(2, 0, 1, 3));
                        dicChildIndexNewLayout.Add(4, new Newlayout(2, 3, 1, 3));
                        dicChildIndexNewLayout.Add(5, new Newlayout(2, 6, 1, 3));
                        dicChildIndexNewLayout.Add(6, new Newlayout(2, 9, 1, 3));
                        dicChildIndexNewLayout.Add(7, new Newlayout(3, 0, 1, 3));
                        dicChildIndexNewLayout.Add(8, new Newlayout(3, 3, 1, 3));
                        dicChildIndexNewLayout.Add(9, new Newlayout(3, 6, 1, 3));
                        dicChildIndexNewLayout.Add(10, new Newlayout(3, 9, 1, 3));
                        this.UpdateChildNewLayout(11, 4, 12, dicChildIndexNewLayout);
                    }
                    break;
                // A grid of 4 rows by 6 columns: four 2-by-2 blocks, three across the top and one
                // at the lower left, plus eight single cells in the lower-right 2-by-4 area.
                case MultiGridType.Wide_12A:
                    { 
                        dicChildIndexNewLayout.Add(0, new Newlayout(0, 0, 2, 2));
                        dicChildIndexNewLayout.Add(1, new Newlayout(0, 2, 2, 2));
                        dicChildIndexNewLayout.Add(2, new Newlayout(0, 4, 2, 2));
                        dicChildIndexNewLayout.Add(3, new Newlayout(2, 0, 2, 2));
                        dicChildIndexNewLayout.Add(4, new Newlayout(2, 2, 1, 1));
                        dicChildIndexNewLayout.Add(5, new Newlayout(2, 3, 1, 1));
                        dicChildIndexNewLayout.Add(6, new Newlayout(2, 4, 1, 1));
                        dicChildIndexNewLayout.Add(7, new Newlayout(2, 5, 1, 1));
                        dicChildIndexNewLayout.Add(8, new Newlayout(3, 2, 1, 1));
                        dicChildIndexNewLayout.Add(9, new Newlayout(3, 3, 1, 1));
                        dicChildIndexNewLayout.Add(10, new Newlayout(3, 4, 1, 1));
                        dicChildIndexNewLayout.Add(11, new Newlayout(3, 5, 1, 1));
                        this.UpdateChildNewLayout(12, 4, 6, dicChildIndexNewLayout);
                    }
                    break;
                // A grid of 3 rows by 5 columns: a 2-by-2 block at the top left and eleven single
                // cells around it.
                case MultiGridType.Wide_12B:
                    {
                        dicChildIndexNewLayout.Add(0, new Newlayout(0, 0, 2, 2));
                        dicChildIndexNewLayout.Add(1, new Newlayout(0, 2, 1, 1));
                        dicChildIndexNewLayout.Add(2, new Newlayout(0, 3, 1, 1));
                        dicChildIndexNewLayout.Add(3, new Newlayout(0, 4, 1, 1));
                        dicChildIndexNewLayout.Add(4, new Newlayout(1, 2, 1, 1));
                        dicChildIndexNewLayout.Add(5, new Newlayout(1, 3, 1, 1));
                        dicChildIndexNewLayout.Add(6, new Newlayout(1, 4, 1, 1));
                        dicChildIndexNewLayout.Add(7, new Newlayout(2, 0, 1, 1));
                        dicChildIndexNewLayout.Add(8, new Newlayout(2, 1, 1, 1));
                        dicChildIndexNewLayout.Add(9, new Newlayout(2, 2, 1, 1));
                        dicChildIndexNewLayout.Add(10, new Newlayout(2, 3, 1, 1));
                        dicChildIndexNewLayout.Add(11, new Newlayout(2, 4, 1, 1));
                        this.UpdateChildNewLayout(12, 3, 5, dicChildIndexNewLayout);
                    }
                    break;
                // A grid of 4 rows by 6 columns: three 2-by-2 blocks across the top and twelve
                // single cells in the two bottom rows.
                case MultiGridType.Wide_15A:
                    { 
                        dicChildIndexNewLayout.Add(0, new Newlayout(0, 0, 2, 2));
                        dicChildIndexNewLayout.Add(1, new Newlayout(0, 2, 2, 2));
                        dicChildIndexNewLayout.Add(2, new Newlayout(0, 4, 2, 2));
                        dicChildIndexNewLayout.Add(3, new Newlayout(2, 0, 1, 1));
                        dicChildIndexNewLayout.Add(4, new Newlayout(2, 1, 1, 1));
                        dicChildIndexNewLayout.Add(5, new Newlayout(2, 2, 1, 1));
                        dicChildIndexNewLayout.Add(6, new Newlayout(2, 3, 1, 1));
                        dicChildIndexNewLayout.Add(7, new Newlayout(2, 4, 1, 1));
                        dicChildIndexNewLayout.Add(8, new Newlayout(2, 5, 1, 1));
                        dicChildIndexNewLayout.Add(9, new Newlayout(3, 0, 1, 1));
                        dicChildIndexNewLayout.Add(10, new Newlayout(3, 1, 1, 1));
                        dicChildIndexNewLayout.Add(11, new Newlayout(3, 2, 1, 1));
                        dicChildIndexNewLayout.Add(12, new Newlayout(3, 3, 1, 1));
                        dicChildIndexNewLayout.Add(13, new Newlayout(3, 4, 1, 1));
                        dicChildIndexNewLayout.Add(14, new Newlayout(3, 5, 1, 1));
                        this.UpdateChildNewLayout(15, 4, 6, dicChildIndexNewLayout);
                    }
                    break;
                // A uniform grid of 3 rows by 5 columns.
                case MultiGridType.Wide_15B:
                    { 
                        dicChildIndexNewLayout.Add(0, new Newlayout(0, 0, 1, 1));
                        dicChildIndexNewLayout.Add(1, new Newlayout(0, 1, 1, 1));
                        dicChildIndexNewLayout.Add(2, new Newlayout(0, 2, 1, 1));
                        dicChildIndexNewLayout.Add(3, new Newlayout(0, 3, 1, 1));
                        dicChildIndexNewLayout.Add(4, new Newlayout(0, 4, 1, 1));
                        dicChildIndexNewLayout.Add(5, new Newlayout(1, 0, 1, 1));
                        dicChildIndexNewLayout.Add(6, new Newlayout(1, 1, 1, 1));
                        dicChildIndexNewLayout.Add(7, new Newlayout(1, 2, 1, 1));
                        dicChildIndexNewLayout.Add(8, new Newlayout(1, 3, 1, 1));
                        dicChildIndexNewLayout.Add(9, new Newlayout(1, 4, 1, 1));
                        dicChildIndexNewLayout.Add(10, new Newlayout(2, 0, 1, 1));
                        dicChildIndexNewLayout.Add(11, new Newlayout(2, 1, 1, 1));
                        dicChildIndexNewLayout.Add(12, new Newlayout(2, 2, 1, 1));
                        dicChildIndexNewLayout.Add(13, new Newlayout(2, 3, 1, 1));
                        dicChildIndexNewLayout.Add(14, new Newlayout(2, 4, 1, 1));
                        this.UpdateChildNewLayout(15, 3, 5, dicChildIndexNewLayout);
                    }
                    break;
                #endregion
                // Any other layout value leaves the tiles where they are.
                default:
                    break;
            }
            // UpdateLayout forces a synchronous measure and arrange pass, so the new sizes are
            // applied before ChildrenUpdated handlers run.
            this.UpdateLayout();
            if (ChildrenUpdated != null)
                ChildrenUpdated(this, new EventArgs());
        }
        /// <summary>
        /// Numbers the tiles with ShowNumberTitle from 1 upward in canvas order; other tiles are
        /// skipped and use no number. For example, tiles A (shown), B (not shown) and C (shown) get
        /// "1" and "2".
        /// </summary>
        private void UpdateChildNumber()
        {
            int count = this.windowCanvas.Children.Count;
            if (count == 0)
            { 
                return;
            }
            int number = 0;
            for (int i = 0; i < count; i++)
            {
                MdiChild mdiChild = this.windowCanvas.Children[i] as MdiChild;
                if (mdiChild != null)
                {
                    if (mdiChild.ShowNumberTitle)
                    {
                        number++;
                        mdiChild.Number = number.ToString();
                    }
                }
            }
        }
        /// <summary>
        /// Divides the control into a grid with gaps, places each child of the current page into
        /// the cell given by its slot, and collapses every other child. It returns without change
        /// for a non-positive grid size, a null table or an empty canvas.
        /// </summary>
        private void UpdateChildNewLayout(int maxLayoutNumber,int totalRowNumber, int totalColumnNumber, Dictionary<int, Newlayout> dicChildIndexNewLayout)
        {
            if (totalColumnNumber <= 0 || totalRowNumber <= 0 || dicChildIndexNewLayout == null)
            {
                return;
            }
            int count = this.windowCanvas.Children.Count;
            if (count == 0)
            {
                return;
            }
            // Children before the current page are skipped by an offset of page times page size.
            // For example, with Narrow_4 on page 1, the offset is 4, so canvas child 5 uses slot
            // 1.
            int pageIncrease = 0;
            if (this.CurrentPage > 0)
            {
                int max = this.GetAccommodateMaxCount();
                pageIncrease = this.CurrentPage * max;
            }
            // A gap of 2 pixels separates neighbouring cells, both across and down.
            int columnSpace = 2;
            double width = this.ActualWidth - _CanvasMargin.Left - _CanvasMargin.Right;
            double height = this.ActualHeight - _CanvasMargin.Top - _CanvasMargin.Bottom;
            // Cell size is the space left after the gaps, shared equally. For example, width 801
            // with 2 columns gives (801 - 2) / 2 = 399.5.
            double totalWidth = (width - (totalColumnNumber - 1) * columnSpace) / totalColumnNumber;
            double totalHight = (height - (totalRowNumber - 1) * columnSpace) / totalRowNumber;
            for (int i = 0; i < count; i++)
            {
                MdiChild child = this.windowCanvas.Children[i] as MdiChild;
                if(child !=null)
                {
                    int childIndex = i - pageIncrease;
                    // Children outside the page's slots, and any slot missing from the table, are
                    // collapsed and given zero size.
                    if (childIndex < 0 || childIndex >= maxLayoutNumber || !dicChildIndexNewLayout.ContainsKey(childIndex))
                    {
                        child.Visibility = Visibility.Collapsed;
                        child.Width = 0;
                        child.Height = 0;
                    }
                    else
                    {
                        child.Visibility = Visibility.Visible;
                        Newlayout nlayout = dicChildIndexNewLayout[childIndex];
                        // The offset is a quarter of the margin plus whole cells and gaps. With
                        // 399.5-pixel cells, column 1 starts at 0.25 + 1 * 401.5 = 401.75.
                        Canvas.SetLeft(child, (_CanvasMargin.Left / 4) + nlayout.ColumnIndex * (totalWidth + columnSpace));
                        Canvas.SetTop(child, (_CanvasMargin.Top / 4) + nlayout.RowIndex * (totalHight + columnSpace));
                        // A spanning tile also covers the gaps inside it, so two columns of 399.5
                        // give 2 * 399.5 + 2 = 801.
                        child.Width = nlayout.PlaceHolderColumnNumber * totalWidth + (nlayout.PlaceHolderColumnNumber - 1) * columnSpace;
                        child.Height = nlayout.PlaceHolderRowNumber * totalHight + (nlayout.PlaceHolderRowNumber - 1) * columnSpace;
                    }

                }
            }
        }
        #endregion
        /// <summary>
        /// Adds through Children so the usual add handling runs. The exact type is compared, so a
        /// subclass of MdiChild is rejected.
        /// </summary>
        public void AddChild(object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            if (value.GetType() != typeof(MdiChild))
            {
                throw new ArgumentException("Value must be an MdiChild control");
            }
            this.Children.Add((MdiChild)value);
        }
        public void AddText(string text)
        {
        }

        #region switch highlighted
        /// <summary>
        /// highlight the children in the highlighted list and unhighlight the others
        /// </summary>
        private void ResetChildrenHighlighted()
        {
            // Works in two passes: children not in the list are cleared first, while listed
            // children whose flag is false are collected, and only after that loop are they set
            // true. Children not yet initialized are left alone.
            List<MdiChild> highlightedOther = new List<MdiChild>();
            for (int i = 0; i < this.windowCanvas.Children.Count; i++)
            {
                MdiChild child = this.windowCanvas.Children[i] as MdiChild;
                if (child != null && child.IsInitialized)
                {
                    if (this._HighlightedChildren.Contains(child))
                    {                        
                        if (child.Highlighted == false)
                        {
                            highlightedOther.Add(child);
                        }
                    }
                    else
                    {
                        child.Highlighted = false;
                    }
                }
            }
            foreach (MdiChild child in highlightedOther)
            {
                child.Highlighted = true;
            }               
        }
        /// <summary>
        /// unhighlight all children
        /// </summary>
        private void ResetChildrenUnhighlighted()
        {
            // Clears the flag on every initialized child; the highlighted list itself is not
            // changed.
            for (int i = 0; i < this.windowCanvas.Children.Count; i++)
            {
                MdiChild child = this.windowCanvas.Children[i] as MdiChild;
                if (child != null && child.IsInitialized)
                {
                    child.Highlighted = false;
                }
            }          
        }
        /// <summary>
        /// highlighted action one child
        /// </summary>
        internal void HighlightedChild(MdiChild mdiChild, bool keepOtherHighlighted)
        {
            // Keeping others highlighted moves the child to the end of the list and drops the
            // oldest entries past _MaxHighlighted. For example, with a limit of 2, [A, B] plus C
            // becomes [A, B, C] and then [B, C].
            if (keepOtherHighlighted)
            {
                this._HighlightedChildren.Remove(mdiChild);
                this._HighlightedChildren.Add(mdiChild);
                int count = this._HighlightedChildren.Count;
                int exCount = count - this._MaxHighlighted;
                if (_MaxHighlighted > 0 && exCount > 0)
                {
                    while (exCount > 0)
                    {
                        exCount--;
                        this._HighlightedChildren.RemoveAt(0);
                    }                    
                }
            }
            else
            {
                // Replacing makes the child the only list entry. When the list was full, all flags
                // are cleared first; otherwise the old entries lose their flag in
                // ResetChildrenHighlighted because they are no longer listed.
                if (this._HighlightedChildren.Count == this._MaxHighlighted)
                {
                    this.ResetChildrenUnhighlighted();
                }
                this._HighlightedChildren.Clear();
                this._HighlightedChildren.Add(mdiChild);
            }            
            // Copies the updated list onto the children's Highlighted flags.
            ResetChildrenHighlighted();
        }
        #endregion

        #region Page Action
        /// <summary>
        /// Stops at page 0. CurrentPage has no change callback, so the tiles are placed explicitly
        /// after the change.
        /// </summary>
        internal void MoveToPreviousPage()
        {
            if (this.CurrentPage <= 0)
                return;

            this.CurrentPage -= 1;
            UpdateChildLayout();

        }
        /// <summary>
        /// Stops at the last page. With TotalPage 0 the bound is -1, so the method returns without
        /// change.
        /// </summary>
        internal void MoveToNextPage()
        {
            if (this.CurrentPage >= this.TotalPage - 1)
                return;

            this.CurrentPage += 1;
            UpdateChildLayout();
        }
        #endregion
    }
}
