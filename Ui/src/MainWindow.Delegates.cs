/*
 * Clears the blur mode of the MDI panes in PlayerContainer on window clicks and on deactivation.
 * It also defines two int dependency properties with change callbacks, keeps static lock objects
 * and declares the delegate types under the multithreading region. A click clears blur only on
 * player panes the mouse is not over, while deactivation clears every pane. The locks are static,
 * so all MainWindow instances share them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Ui.Controls;
using Ui.Data;
using Ui.SDK;
using Ui.Systems;
using UiToolkit.Windows;

namespace Ui
{
    public partial class MainWindow : GlassWindow
    {
        #region 建構子 - MainWindow

        /// <summary>
        /// Keeps the blur on the pane under the pointer, so a click inside a blurred viewer leaves
        /// it blurred, and clears it on every other blurred player pane.
        /// </summary>
        void Window_LButtonDown(object sender, RoutedEventArgs e)
        {
            // The foreach casts each child to MdiChild, so every child of PlayerContainer must be
            // an MdiChild or the loop throws InvalidCastException.
            foreach (MdiChild mdiChildView in PlayerContainer.Children)
            {
                // Panes whose content is not a PlayerLayout, or whose mode is already NONE, are
                // skipped; the is check also guarantees the following as cast is non-null.
                if (mdiChildView.Content is PlayerLayout && mdiChildView.BlurMode != MdiChild.BlurType.NONE)
                {
                    PlayerLayout playerLayout = mdiChildView.Content as PlayerLayout;
                    if (!playerLayout.IsMouseOverViewer)
                    {
                        mdiChildView.BlurMode = MdiChild.BlurType.NONE;
                    }
                }
            }
        }

        /// <summary>
        /// Losing focus clears blur on all panes without any mouse check, unlike the click handler.
        /// </summary>
        void Window_Deactivated(object sender, EventArgs e)
        {
            ResetAllBlurMode();
        }

        /// <summary>
        /// 重置所有播放窗格的模糊模式 
        /// </summary>
        private void ResetAllBlurMode()
        {
            // Sets NONE on every child whatever its content or current mode, so panes already at
            // NONE are assigned again.
            foreach (MdiChild mdiChildView in PlayerContainer.Children)
            {
                mdiChildView.BlurMode = MdiChild.BlurType.NONE;
            }
        }

        #endregion 建構子 - MainWindow

        #region 類別變數
        // 同步記錄訊息鎖定用 
        private static object logLock = new object();
        /// <summary>
        /// Static, so a single lock is shared by all MainWindow instances rather than one per
        /// window.
        /// </summary>
        private static object _SetPlayTimeLock = new object();
        // 獨立磁碟移除的鎖定用
        private static object _LockRemoveDevice = new object();

        /// <summary>
        /// CpuOverload的值 - Dependency Functions
        /// </summary>
        public int CpuOverloadValue
        {
            // GetValue returns object, so the cast unboxes the int; before anything is set it
            // yields the registered default of 90.
            get { return (int)GetValue(CpuOverloadValueProperty); }
            // Setting a different value triggers OnCpuOverloadValueChanged; bindings and styles
            // write through the dependency property directly, so code added to this setter would
            // not run for them.
            set { SetValue(CpuOverloadValueProperty, value); }
        }

        /// <summary>
        /// ResourceSaveMode的值 - Dependency Functions
        /// </summary>
        public int UIResourceSaveMode
        {
            // Defaults to 0 from the registered metadata, and changes reach
            // OnUIResourceSaveModeChanged whichever way the value is set.
            get { return (int)GetValue(UIResourceSaveModeProperty); }
            set { SetValue(UIResourceSaveModeProperty, value); }
        }

        #endregion 類別變數
        #region Dependency Property 定義
        /// <summary>
        /// CpuOverload的值 
        /// </summary>
        public static readonly DependencyProperty CpuOverloadValueProperty =
            DependencyProperty.Register("CpuOverloadValue", typeof(int), typeof(MainWindow),
            new PropertyMetadata(90, new PropertyChangedCallback(OnCpuOverloadValueChanged)));

        /// <summary>
        /// ResourceSaveMode的值 
        /// </summary>
        public static readonly DependencyProperty UIResourceSaveModeProperty =
           DependencyProperty.Register("UIResourceSaveMode", typeof(int), typeof(MainWindow),
           new PropertyMetadata(0, new PropertyChangedCallback(OnUIResourceSaveModeChanged)));
        #endregion Dependency Property 定義

        #region 多緒化用的委派宣告            

        /// <summary>
        /// The start and end times are plain ints here, unlike the DateTime parameters of the
        /// slider delegates further down.
        /// </summary>
        private delegate void AsnycAddEventListOfPreviousDays(Device device, uint eventMask, int nTreeStartTime, int nTreeEndTime);

        private delegate void AsyncCancelDeviceSearchDiskmap(Device device);

        private delegate void AsyncCancelDeviceSearchEvent(Device device);

        private delegate void AsyncClearEventTree(TreeView treeView);

        private delegate void AsyncClearPlaySliderChild();

        private delegate void AsyncCopyChartControlToFile(ChartControl chartControl, string defaultFileName);

        private delegate void AsyncCreateStatusTextBinding(UiToolkit.Controls.LoadingControl loadingCtl, CallbackType callbackType);

        private delegate void AsyncEnabledButton(Button button, bool isEnabled);

        private delegate void AsyncEnabledCalendar(Microsoft.Windows.Controls.Calendar calendar, bool isEnabled);

        private delegate void AsyncEnabledEventTree(TreeView treeView, bool isEnabled);

        private delegate void AsyncEnabledPlayerContainer(bool isEnabled);

        private delegate void AsyncEnabledSourceListBoxItem(ListBoxItem item, ViewType viewType, bool isEnabled,
            bool isThread);

        private delegate void AsyncEnabledTabItem(TabItem tabItem, bool isEnabled);

        private delegate void AsyncExpandExpander(Expander exp, bool isExpand);
        private delegate void AsyncFixNowTimeNullBindingIssue(DateTime? dateTime);
        private delegate Device AsyncGetDeviceByHighlightedWindow();

        private delegate Device AsyncGetDeviceBySelectedListBoxItem(ViewType viewType);

        /// <summary>
        /// The ref parameter lets the target replace the caller's Device reference, and the result
        /// comes back as a bool.
        /// </summary>
        private delegate bool AsyncGetDeviceInfo(ref Device device);
        // get the segment number
        private delegate uint AsyncGetFragIdDelegate(DateTime? segementTime);

        private delegate bool AsyncGetSearchFilterButtonStatus();

        private delegate ViewType AsyncGetViewType();

        private delegate bool AsyncIsSourceListBoxUpdatingData();

        private delegate void AsyncLiveviewDeviceLoadedAllPlayerWindows();

        private delegate void AsyncMakePlayerSliderPlayThumbVisible(bool pauseVideoTime, bool resetModeRange);

        private delegate void AsyncMakePlayerSliderSpecifiedDateAsStart(DateTime inTime, DateTime outTime,
            DateTime? specifiedDate);

        private delegate void AsyncPlaybackByCalendarSelectedDate(Device device);

        private delegate void AsyncPlaybackDecodedStatusChanged(bool busy, Speed slowSpeed);

        /// <summary>
        /// Takes the Device by ref, like AsyncGetDeviceInfo, together with a calendar day button.
        /// </summary>
        private delegate void AsyncPlaybackMutiFiles(ref Device device, bool isDeviceAnyCHCreated,
            Microsoft.Windows.Controls.Primitives.CalendarDayButton dayButton);

        private delegate void AsyncPlaybackResetInOutRangeByChangePlayThumb(Device device, DateTime nowTime,
            DateTime inTime, DateTime outTime);

        private delegate void AsyncPlaybackResetInOutRangeWhenVideoTimeChanged();

        /// <summary>
        /// The nullable times let any of now, in or out be passed as null, alongside the play time
        /// mode, two flags and a segment number.
        /// </summary>
        private delegate void AsyncPlaybackResetPlayTimeByChangePlayThumb(Device device, DateTime? nowTime,
           DateTime? inTime, DateTime? outTime, PlayTimeMode playTimeMode, bool pauseVideoTime, bool isSetPlayTime, uint segementNo);

        private delegate void AsyncPlayerLayoutWork(PlayerLayout playerLayout);

        private delegate void AsyncRemoveHddDeviceFromLbPlaySource();

        private delegate void AsyncResetAudioStatus(bool isMute);

        private delegate void AsyncResetPlaySliderInOutTime(DateTime? inTime, DateTime? outTime);

        private delegate void AsyncResetPlaybackCalendarSelectedDates(DateTime startDay, DateTime endDay);

        private delegate void AsyncResetPlaybackControl(ViewType viewType);

        private delegate void AsyncResetPlayerSliderChangeRangeEnabled(bool jumpToNext, bool backToPreview);

        private delegate void AsyncScanHdd();

        /// <summary>
        /// Carries two separate int time ranges, one for the event tree and one for the time bar,
        /// with updateTimeBar between them.
        /// </summary>
        private delegate void AsyncSearchDeviceEvent(Device device, SearchFilterConfigure configure, uint eventMask, int nEvtTreeStartTime, int nEvtEndTime, bool updateTimeBar, int nBarStartTime, int nBarEndTime);

        private delegate Device AsyncSearchDeviceRecentDiskmap(Device device, bool resetDevicePlayTime);

        private delegate void AsyncSearchDeviceSpecialMonthDiskmap(Device device, DateTime startTime);

        private delegate DateTime? AsyncSearchSegmentTimeDelegate(DateTime? segementTime);
        private delegate void AsyncSetAudioStatus();

        private delegate void AsyncSetControlDelegate();

        private delegate void AsyncSetPlayerControls(bool isEnabled, bool setPlayerValue, bool isReverseSpecial,
            bool isForwardSpecial, bool isAutoPlay);

        /// <summary>
        /// Keys are bool, so the dictionary holds at most two entries, one under true and one under
        /// false; AsyncUpdatePlayerSlider and AsyncUpdateTreeView take the same shape.
        /// </summary>
        private delegate void AsyncStartUpdatePlayerSlider(
            Dictionary<bool, object> dicNormalAlarmSegmentList);

        private delegate void AsyncSyncRemovableDeviceWithLbPlaySource(string filePath);

        private delegate void AsyncUpdateDayButtonInMonth(Microsoft.Windows.Controls.Calendar calendar, DateTime displayMonthDay, bool clearSelected,
            List<DISKMAP_T_P2> monthDiskmapList);

        /// <summary>
        /// Same signature as AsyncStartUpdatePlayerSlider, but as a separate delegate type an
        /// instance of one cannot be assigned to the other without wrapping.
        /// </summary>
        private delegate void AsyncUpdatePlayerSlider(
            Dictionary<bool, object> dicNormalAlarmSegmentList);

        private delegate void AsyncUpdateSilderTimeBar();

        /// <summary>
        /// Adds isActiveSearch to the same bool-keyed dictionary the slider delegates take.
        /// </summary>
        private delegate void AsyncUpdateTreeView(
            Dictionary<bool, object> dicNormalAlarmSegmentList, bool isActiveSearch);

        private delegate void BufferStatusChangedDelegate();

        /// <summary>
        /// This and the other parameterless void delegates nearby share one shape yet remain
        /// distinct, mutually incompatible types.
        /// </summary>
        private delegate void GeneralVoidDelegate();

        private delegate void MessageBoxExDelegate();

        private delegate void PlayerLayoutWorkDelegate();

        private delegate void ResultMsgDelegate();

        private delegate void StatusMessageDelegate();

        /// <summary>
        /// Has the same parameter list as EventHandler, so any method written as an event handler
        /// can be wrapped in it.
        /// </summary>
        private delegate void normalDelegate(object sender, EventArgs e);
        #endregion 多緒化用的委派宣告
    }
}
