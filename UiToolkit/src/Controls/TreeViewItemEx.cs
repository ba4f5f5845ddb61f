using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace UiToolkit.Controls
{
    /// <summary>
    /// A TreeViewItem that can drop the expander's column when it has no children, so a leaf
    /// lines up with its parent's header instead of one level further in.
    /// </summary>
    public class TreeViewItemEx : TreeViewItem
    {
        #region Member Variables

        /// <summary>
        /// The expander toggle's name in the TreeViewItem templates.
        /// </summary>
        private const string ExpanderName = "Expander";

        private FrameworkElement _Expander;
        private ColumnDefinition _ExpanderColumn;
        private double _ExpanderColumnMinWidth;

        #endregion Member Variables

        public static readonly DependencyProperty ReduceIndentNoChildProperty = DependencyProperty.Register("ReduceIndentNoChild", typeof(bool), typeof(TreeViewItemEx), new PropertyMetadata(false, new PropertyChangedCallback(TreeViewItemEx.ReduceIndentNoChildChanged)));

        public bool ReduceIndentNoChild
        {
            get { return (bool)GetValue(ReduceIndentNoChildProperty); }
            set { SetValue(ReduceIndentNoChildProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _Expander = GetTemplateChild(ExpanderName) as FrameworkElement;
            _ExpanderColumn = null;
            Grid grid = _Expander != null ? _Expander.Parent as Grid : null;
            if (grid != null && Grid.GetColumn(_Expander) < grid.ColumnDefinitions.Count)
            {
                _ExpanderColumn = grid.ColumnDefinitions[Grid.GetColumn(_Expander)];
                _ExpanderColumnMinWidth = _ExpanderColumn.MinWidth;
            }
            UpdateIndent();
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            UpdateIndent();
        }

        private static void ReduceIndentNoChildChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as TreeViewItemEx).UpdateIndent();
        }

        /// <summary>
        /// Collapses the expander and its column while the item is a leaf and
        /// ReduceIndentNoChild is set; restores the template's values otherwise.
        /// </summary>
        private void UpdateIndent()
        {
            if (_Expander == null)
            {
                return;
            }

            bool reduce = ReduceIndentNoChild && !HasItems;
            if (reduce)
            {
                _Expander.Visibility = Visibility.Collapsed;
            }
            else
            {
                _Expander.ClearValue(VisibilityProperty);
            }

            if (_ExpanderColumn != null)
            {
                _ExpanderColumn.MinWidth = reduce ? 0 : _ExpanderColumnMinWidth;
            }
        }
    }
}
