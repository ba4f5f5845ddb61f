/*
 * Runs the main window's startup, layout and status handling around an external video SDK. The
 * constructor starts the log and then either waits for an aborted updater close or builds the
 * default player area, styles, event hooks and the AVL button state. OnLoaded measures the bottom
 * toolbar, resets calendar and slider, loads XML and database configuration and checks a
 * component, and only then opens a .bwv file named on the command line. SDK status callbacks may
 * arrive off the UI thread, so they are logged or marshalled to the dispatcher before any message
 * box. WriteToLog is shared by all of these paths, and a lock keeps their writes apart.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using DataLayer.Entities;
using Microsoft.Windows.Controls;
using UiToolkit;
using UiToolkit.Controls;
using UiToolkit.Windows;
using Ui.Controls;
using Ui.Data;
using Ui.Properties;
using Ui.SDK;
using Ui.Systems;
using Ui.Windows;
using wyDay.Controls;
using IPTool = Ui.SDK.IPTool;
using Point = System.Windows.Point;
using ProtocolType = System.Net.Sockets.ProtocolType;
using ViewType = Ui.SDK.ViewType;
using Orientation = System.Windows.Controls.Orientation;
using Size = System.Windows.Size;
using Device = Ui.SDK.Device;

namespace Ui
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : GlassWindow
    {
        #region Constant

        private const bool DEBUG_MODE = true;//是否為DEBUG_MODE
        private const bool DVR_BUFFER = true;//是否為DVR_BUFFER
        private const bool LISTEN_ONLINE = true;//是否為上網偵測模式
        private const bool PRE_ALARM = true;// 是否為Pre_Alarm 功能
        private const bool LOAD_MORE_RANGE = true;//是否延遲讀檔
        private const int LIVE_VIEW_LIMIT_COUNT = 16;// Limit of live view window quantities

        private const string LatchedButtonStyle = "LatchedButtonStyle";
        private const string LatchedListBoxItemStyle = "LatchedListBoxItemStyle";

        //Use to collect memory that do not need to use.
        private const int COLLECT_MEMORY_SECS = 2;


        //刷新List的間隔(S)
        private const int UpdateTime = 2;
        private const bool IsBroadcast = false;
        private const int MaxDisconnectCount = 3;
        private const int ResponseSecond = 3;
        private const int IntervalRequest = 5;

        private const int INVALID_PLAY_TIME = int.MinValue;

        private const int CEHCK_TIMER_SPAN = 5;
        #endregion Constant

        #region Event Tree Synchronous

        /// <summary>
        /// Preapre to sync tree list with GPS
        /// </summary>
        List<EVENT_T_P2> treeAllEventListToGPS = new List<EVENT_T_P2>();

        private List<ALARM_SEGMENT> _AllAlarmSegmentList = new List<ALARM_SEGMENT>();

        #endregion

        #region PlayCalendar

        private bool _IsFirstPlay = true;

        private bool _IsFirstClick = true;

        private readonly Dictionary<uint, string> _OnlineDeviceList = new Dictionary<uint, string>();

        private DispatcherTimer _GetEventTimeTimer = new DispatcherTimer();

        private readonly List<DateTime> _AllEventDays = new List<DateTime>();

        private DateTime _PlaybackMultiFileCurrentDay = DateTime.MinValue;

        #endregion PlayCalendar

        #region PlayBack

        private const int DOUBLE_CLICLK_TIME = 200;
        private const int DETECT_REMOVABLE_SECS = 3;

        private DateTime _SaveVideoST = DateTime.MinValue;
        private DateTime _SaveVideoET = DateTime.MinValue;

        #region Backgrund Search

        private DispatcherTimer _ChangeEventTimer = new DispatcherTimer();

        /// <summary>
        /// Nested lookup: each ViewType holds its own map from DeviceType to a list of strings, so
        /// entries are kept per view and device-type pair.
        /// </summary>
        private Dictionary<ViewType, Dictionary<DeviceType, List<string>>> _DicViewDeviceSource
            = new Dictionary<ViewType, Dictionary<DeviceType, List<string>>>();

        private Dictionary<string, List<Device>> _DicRemovableDeviceList = new Dictionary<string, List<Device>>();

        private bool _IsFirstSearch = true;
        #endregion Backgrund Search
        #endregion PlayBack

        #region Fields

        GridLength _GcNavgationWidth = new GridLength(0);

        private int _TabSelectedIndex;
        private bool _IsSearchDiskmap;
        private bool _IsCancelSearchDiskmap;
        private bool _IsDoubleClick;
        private bool _IsSearchEvent;
        private int _Milliseconds;
        private System.Drawing.Rectangle _DoubleClickRectangle;
        private DispatcherTimer _CheckTimer;
        private ObservableCollection<DateTime> _PlaybackSelectedDates;
        private bool _IsSearchMultipleDays;
        private SearchFilterConfigure configureforTimeBar;
        private bool _IsCancelSearchEvent;
        private bool _IsPausePlay;
        private int _SetPlayTimeThreadId;
        private uint _PlaybackPreviousCHMap;
        private bool _IsActiveSearch;
        private uint _FragId;
        private bool _isDrawMarker;
        private bool _IsRemovedDevice;
        /// <summary>
        /// Static, so the value is shared by every MainWindow instance; PauseVideoStream does
        /// nothing while it is null.
        /// </summary>
        private static Device _CurrentPlayingDevice;
        private bool _IsDeviceLoadingAllPlayerWindows;
        /// <summary>
        /// Both styles are looked up in InitialDefaultValue from application resources and stay
        /// null when that resource is missing.
        /// </summary>
        private Style ORIGION_LBI_STYLE;
        private Style LATCHED_LBI_STYLE;
        private DispatcherTimer _DetectRemovableDeviceListTimer;
        private int snapshotIndex;
        private Device _RemovingDevice;
        private Device _LiveviewHighlightedDevice;
        internal DmWindow _DownloadManagerWindow;
        private bool _IsAudioMute;
        private GpsControl _GpsControl;
        private ViewLayoutWindow _VloWindow;
        private string _LogPath;
        private WindowState _PreviousWindowState;
        private bool _IsScanHdd;

        #region Setup

        private ResourceSaveType _RS_ResourceSaveMode;
        private DateTime _RS_UICurrentTime;

        private int _RS_IFrameOnly = 1;
        private int _RS_AudioPlayMode = 1;
        private int _RS_SlowPlayMode = 1;
        private int _RS_DefaultSearchHours = 24;
        private int _RS_HddLoadCurrentDay = 1;
        private int _RS_UIDetectTime = 5000;
        private int _RS_UIDetectCount = 3;
        private int _RS_UIDelayTime = 3000;

        /// <summary>
        /// Declared ushort, so this value is limited to 0–65535, unlike the int _RS_UIDetectTime
        /// beside it.
        /// </summary>
        private ushort _RS_DetectTime = 5000;
        private ushort _RS_DetectCount = 3;
        private DateTime _RS_UIPreviousTime = DateTime.MinValue;

        #endregion Setup

        #endregion Fields

        #region WindowLayout
        /// <summary>
        /// A default Thickness is zero on all four sides.
        /// </summary>
        private Thickness NONE_THICKNESS = new Thickness();

        /// <summary>
        /// Filled in InitialDefaultValue from BODY_OuterBorder, recording the thickness and margin
        /// as laid out in XAML.
        /// </summary>
        private Thickness BodyOuterThickness = new Thickness();
        private Thickness BodyOuterMargin = new Thickness();

        /// <summary>
        /// Filled in InitialDefaultValue from BODY_InnerBorder in the same way as the outer pair.
        /// </summary>
        private Thickness BodyInnerThickness = new Thickness();
        private Thickness BodyInnerMargin = new Thickness();

        /// <summary>
        /// True while the placeholder MdiChild added in InitialDefaultValue is expected at index 0
        /// of PlayerContainer; RemoveDefaultWindow clears it.
        /// </summary>
        private bool _IsDefaultWindow = true;
        #endregion WindowLayout
        public MainWindow()
        {
            // Must come first because InitialDefaultValue and ArmorAvlVisibilityCheck read named
            // XAML elements such as BODY_OuterBorder and btnAvl.
            InitializeComponent();

            // Set up before the updater check so that both branches below can log.
            InitialLog();

            // While the updater is closing the app to install, normal setup is skipped; if that
            // close is aborted, AutoUpdater_ClosingAborted runs the same two setup steps instead.
            if (AutoUpdater.ClosingForInstall)
            {
                AutoUpdater.ClosingAborted += AutoUpdater_ClosingAborted;
            }
            else
            {
                WriteToLog("Initial..InitialDefaultValue() start");
                //We must initial menu controls after initial ViewId.
                InitialDefaultValue();
                WriteToLog("Initial..InitialDefaultValue() end");

                WriteToLog("Initial..ArmorAvlVisibilityCheck() start");
                ArmorAvlVisibilityCheck();
                WriteToLog("Initial..ArmorAvlVisibilityCheck() end");

                // Every application setting change re-runs ArmorAvlVisibilityCheck.
                Settings.Default.SettingChanging += Default_SettingChanging;
            }
        }

        /// <summary>
        /// Writes to log.
        /// </summary>
        /// <param name="msg">The MSG.</param>
        private void WriteToLog(string msg)
        {
            // The time is taken before the lock, so a line shows when the call was made, not when
            // the lock was won.
            DateTime dateTimeNow = DateTime.Now;
            // Several threads log, and the lock stops them from opening the same file at once.
            lock (logLock)
            {
                try
                {
                    // The UI thread is marked "*"; any other thread is marked "#" plus its managed
                    // id, for example "#7".
                    String currentThread = Thread.CurrentThread == Dispatcher.Thread ? "*" : "#" + Thread.CurrentThread.ManagedThreadId;
                    // FileMode.Append creates the file if it is missing and writes at its end; the
                    // file is opened and closed on every call.
                    using (FileStream fs = new FileStream(_LogPath, FileMode.Append))
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        // The "ffff" part gives ten-thousandths of a second, so a line looks like
                        // "14:03:07 1234 - OnLoaded() start *".
                        sw.WriteLine(dateTimeNow.ToString("HH:mm:ss ffff") + " - " + msg + " " + currentThread);
                        sw.Flush();
                    }
                }
                catch (DirectoryNotFoundException)
                {
                    // A missing log directory triggers InitialLog again; this message is dropped,
                    // and any other failure is swallowed so logging never throws into the caller.
                    InitialLog();
                }
                catch (Exception)
                { }
            }
        }
        void AutoUpdater_BeforeEventHandler(object sender, EventArgs e)
        {
            borderAutoUpdate.Visibility = Visibility.Visible;
        }

        void AutoUpdater_ClosingAborted(object sender, EventArgs e)
        {
            InitialDefaultValue();
            ArmorAvlVisibilityCheck();
        }

        /// <summary>
        /// Armor的AVL按鈕可視度設定
        /// </summary>
        private void ArmorAvlVisibilityCheck()
        {
            // The avl.url path is built from the folder holding the executing assembly, not from
            // the current directory.
            FileInfo asmFileInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
            string avlUrlDir = Path.Combine(asmFileInfo.Directory.FullName, @"avl.url");

            WriteToLog(String.Format(@"ArmorAvlVisibilityCheck() avlUrlDir:{0}", avlUrlDir));
            //判斷是否是ArmorUser，且avl.url存放在執行檔目錄上
            if (Settings.Default.IsArmorUser && File.Exists(avlUrlDir))
            {
                // The button shows only when the IsArmorUser setting is true and avl.url exists;
                // any other combination collapses it so it takes no layout space.
                btnAvl.Visibility = Visibility.Visible;
            }
            else
            {
                btnAvl.Visibility = Visibility.Collapsed;
            }
        }

        void Default_SettingChanging(object sender, System.Configuration.SettingChangingEventArgs e)
        {
            ArmorAvlVisibilityCheck();
        }

        private void btnAvl_Click(object sender, RoutedEventArgs e)
        {
            FileInfo asmFileInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
            string avlUrlDir = Path.Combine(asmFileInfo.Directory.FullName, @"avl.url");
            // Process.Start opens the .url file through its shell association; a file removed
            // since the visibility check makes this call throw.
            Process.Start(avlUrlDir);
        }

        /// <summary>
        /// Parses the command line.
        /// </summary>
        /// <param name="args">The args.</param>
        private void ParseCommandLine(string[] args)
        {
            // At least two arguments are needed: a switch and then a file path.
            if (args != null && args.Length >= 2)
            {
                string arg0 = args[0];
                string filePath = args[1];
                string extention = Path.GetExtension(filePath);
                // The switch must be "-f" and the file must exist with a .bwv extension, both
                // compared case-insensitively, so {"-F", "C:\v\clip.BWV"} passes.
                if (extention != null &&
                    arg0.ToLower() == "-f" &&
                    File.Exists(filePath) &&
                    extention.ToLower().Equals(".bwv"))
                {
                    //複寫Load事件，確認UI載入完畢後再執行
                    var timer = new DispatcherTimer();
                    // A 10 ms DispatcherTimer defers the open until the dispatcher has finished
                    // its current work; the Tick handler stops the timer first, so the file is
                    // opened only once.
                    timer.Interval=TimeSpan.FromMilliseconds(10);
                    timer.Start();
                    timer.Tick += delegate
                    {
                        timer.Stop();
                        OpenFileToPlayback(filePath);
                    };
                }
            }
        }

        private void OpenFileToPlayback(string filePath)
        {
            #region Get File Name
            // For "C:\v\clip.bwv" this gives "clip"; a path with no file name part gives an empty
            // string and the method returns.
            string fileName = Path.GetFileNameWithoutExtension(filePath);
            if (string.IsNullOrEmpty(fileName))
            {//Return if fileName is empty string or null.
                return;
            }
            #endregion

            var localFile = new LocalFile();
            localFile.FileName = fileName;
            localFile.Path = filePath;
            // The local file is wrapped in a Device and passed to Window_SelectedDeviceSource with
            // this window as sender.
            Window_SelectedDeviceSource(this, new RelatedDeviceEventArgs(null, new Device(localFile), true));
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            WriteToLog("OnLoaded() start");

            //Player Elements Resize
            if (_DicResizeFeDesiredWidth == null)
            {
                // Created only when null, so a later Loaded keeps the existing entries.
                _DicResizeFeDesiredWidth = new Dictionary<FrameworkElement, double>();
            }

            WriteToLog("OnLoaded() step1...");
            foreach (UIElement ue in gridFunction.Children)
            {
                var fe = ue as FrameworkElement;
                // The ContainsKey guard stops a repeated Loaded from adding a second SizeChanged
                // handler or a duplicate key.
                if (fe != null && !_DicResizeFeDesiredWidth.ContainsKey(fe))
                {
                    fe.SizeChanged += FrameworkElement_SizeChanged;
                    // The stored width includes horizontal margins, so an element 80 wide with
                    // margins of 4 and 4 counts as 88.
                    _DicResizeFeDesiredWidth.Add(fe, fe.DesiredSize.Width + fe.Margin.Left + fe.Margin.Right);
                }
            }
            WriteToLog("OnLoaded() step2...");
            // Runs once with the widths just recorded, before any SizeChanged has fired.
            ResizeDesiredWidth();

            WriteToLog("OnLoaded() step3...");
            InitialCalendarStatus(ViewType.PLAY_VIEW);

            WriteToLog("OnLoaded() step4...");
            ClearPlaySliderValue(false);

            WriteToLog("OnLoaded() step5...");
            DatabaseConfigure.SetDabaseConfiguration(this);

            WriteToLog("OnLoaded() step6...");
            LoadXmlData();

            WriteToLog("OnLoaded() step7...");
            ResetResourceSaveParams();

            WriteToLog("OnLoaded() step8...");
            // If the component check fails, the method stops here and a command-line file is never
            // opened.
            if(!IsCheckComponentOk())
            {
                return;
            }

            //Note: Run command line at the final code.
            WriteToLog("OnLoaded() step9...");
            // Runs last so that every step above is done before a file opens.
            ParseCommandLine(App.Args);

            WriteToLog("OnLoaded() end...");
        }

        /// <summary>
        /// 判斷元件是符正確
        /// </summary>
        /// <returns></returns>
        private bool IsCheckComponentOk()
        {
            //判斷是否有d3d9.dll，若有d3d9.dll則會Crash，應直接移除由OS判斷。
            if (!Share.IsCheckComponentOk())
            {
                // The message shows the full path of d3d9.dll in the application base directory.
                string d3d9FileDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"d3d9.dll");
                MessageBoxEx.Show(string.Format(@"Win7 Or Vista don't need the '{0}', please remove.", d3d9FileDir));
                return false;
            }
            else
            {
                return true;
            }
        }

        //下載 Setting or SearchFilter
        private void LoadXmlData()
        {
            // The five XML sections are read in this fixed order.
            XmlOperator.ReadSearchFilterFromXml();
            XmlOperator.ReadBrushConfigureFromXml();
            XmlOperator.ReadSetupConfigureFromXml();
            XmlOperator.ReadResourceSaveConfigureFromXml();
            XmlOperator.ReadSearchEventCountConfigureFromXml();
        }

        private void FrameworkElement_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            // Senders that were not registered in OnLoaded are ignored.
            if (_DicResizeFeDesiredWidth.ContainsKey(fe))
            {
                Size feSize = fe.DesiredSize;
                // A collapsed element measures to zero width, so zero is skipped to keep its last
                // known width and let it reappear when space returns.
                if (feSize.Width > 0)
                {
                    _DicResizeFeDesiredWidth[fe] = fe.DesiredSize.Width;
                    ResizeDesiredWidth();
                }
            }
        }

        private void OnUpdateRender(object sender, RoutedEventArgs e)
        {
                // UpdateRender is sent only when at least one device player window exists.
                if (IsContainedAnyDevicePlayerWindow())
                {
                    SDKShell.UpdateRender(0);
                }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            ResizeDesiredWidth();
            // A size change triggers a re-layout of the toolbar and, when a device player window
            // exists, a render update.
            if (IsContainedAnyDevicePlayerWindow())
            {
                SDKShell.UpdateRender(10);
            }
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            // Regaining keyboard focus also triggers a render update when a device player window
            // exists.
            if (IsContainedAnyDevicePlayerWindow())
            {
                SDKShell.UpdateRender(10);
            }
        }

        private void ResizeDesiredWidth()
        {
            if (_DicResizeFeDesiredWidth != null)
            {
                // Two units are reserved from the bottom panel's actual width.
                double maxWidth = spBottom.ActualWidth - 2;
                double desiredWidth = 0;
                // Widths add up as a running total, so with widths 100, 150 and 120 and a 300-wide
                // panel (limit 298) the totals are 100, 250 and 370, and the third element
                // collapses.
                foreach (FrameworkElement fe in _DicResizeFeDesiredWidth.Keys)
                {
                    desiredWidth += _DicResizeFeDesiredWidth[fe];
                    // Elements with a non-null Tag still add to the total, but their visibility is
                    // left alone.
                    if (fe.Tag == null)
                    {
                        fe.Visibility = (desiredWidth <= maxWidth) ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
            }
        }

        #region Other Event

        private void InitialDefaultValue()
        {
            Title = "VALRADOR ARMOR Video Management Software HD";

            // Records the XAML border values and the navigation column's minimum width before
            // anything changes them.
            BodyOuterThickness = BODY_OuterBorder.BorderThickness;
            BodyOuterMargin = BODY_OuterBorder.Margin;

            BodyInnerThickness = BODY_InnerBorder.BorderThickness;
            BodyInnerMargin = BODY_InnerBorder.Margin;
            GRID_NAVGATION_MIN_WIDTH = gcNavgation.MinWidth;

            // A placeholder MdiChild holding a PlayerLayout is added as PlayerContainer's first
            // child; RemoveDefaultWindow relies on it being at index 0.
            var mdiChild = new MdiChild();
            mdiChild.ShowNumberTitle = false;
            PlayerContainer.Children.Add(mdiChild);
            PlayerContainer.MouseDoubleClick += PlayerContainer_MouseDoubleClick;

            mdiChild.MainTitle = @"VALRADOR VMS";
            mdiChild.Content = new PlayerLayout();
            _IsDefaultWindow = true;

            LbPlaySource.PreviewKeyDown += LbPlaySource_PreviewKeyDown;
            // The implicit ListBoxItem style is keyed by the type itself, while the latched style
            // is keyed by name.
            if (Application.Current.Resources.Contains(typeof(ListBoxItem)))
            {
                ORIGION_LBI_STYLE = Application.Current.Resources[typeof(ListBoxItem)] as Style;
            }
            if (Application.Current.Resources.Contains(LatchedListBoxItemStyle))
            {
                LATCHED_LBI_STYLE = Application.Current.Resources[LatchedListBoxItemStyle] as Style;
            }

            // If the saved window size is larger than the work area in either dimension, the
            // window starts maximized.
            if (Width > SystemParameters.WorkArea.Width || Height > SystemParameters.WorkArea.Height)
            {
                WindowState = WindowState.Maximized;
            }
            // Handlers are hooked up, and then the search-filter button and player controls start
            // disabled.
            SubscribeEvent();
            EnabledButtonMethod(btnSearchFilter, false);
            SetPlayerControlsMethod(false, false, false, false, false);
        }

        private void PauseVideoStream()
        {
            var viewType = GetViewTypeMethod();
            // Pausing happens only when a device is playing, the play view is active and the
            // forward-play button's Type is Pause.
            if (_CurrentPlayingDevice != null &&
                viewType == ViewType.PLAY_VIEW &&
                btnForwardPlay.Type == UiToolkit.Controls.PlayerButtonType.Pause)
            {
                SDKShell.PauseStream(_CurrentPlayingDevice, viewType);
            }
        }

        private void SubscribeEvent()
        {
            // Both expanders share the same Collapsed and Expanded handlers.
            expVideoSegments.Collapsed += ExpanderEx_Collapsed;
            expVideoSegments.Expanded += ExpanderEx_Expanded;
            expSearchResult.Collapsed += ExpanderEx_Collapsed;
            expSearchResult.Expanded += ExpanderEx_Expanded;
            SDKShell.OpenSourceResultStatus += SDKShell_OpenSourceResultStatus;
            SDKShell.ErrorHandling += ErrorHandlingMsg;

            PlayerSlider.NowTimeChanged += PlayerSlider_NowTimeChanged;
        }

        private void ErrorHandlingMsg(object sender, EventArgs e)
        {
            string msg;
            // A string sender is logged as it is; any other sender's text is parsed as a
            // StatusCallbackType name or number, and text that is neither makes Enum.Parse throw.
            if ((sender as string) != null)
            {
                msg = sender as string;
            }
            else
            {
                msg = "Error Type: " + Enum.Parse(typeof(StatusCallbackType), sender.ToString());
            }
            WriteToLog(msg);
        }

        private void SDKShell_OpenSourceResultStatus(object sender, EventArgs e)
        {
            // Parsing runs on the raising thread; the message boxes are queued to the UI thread
            // with BeginInvoke.
            var evt = (ResultType)Enum.Parse(typeof(ResultType), sender.ToString());
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ResultMsgDelegate(delegate
            {
                if (evt == ResultType.FAILED || evt == ResultType.OPEN_SOURCE_FAILED)
                {
                    MessageBoxEx.Show(this, "Open Device Source Failed !", "ERROR", MessageBoxButtonEx.OK,
                                      MessageBoxImage.Error);
                }
                else if (evt == ResultType.INVALID_LOGIN)
                {
                    MessageBoxEx.Show(this, "Incorrect Password !", "ERROR", MessageBoxButtonEx.OK,
                                      MessageBoxImage.Error);
                }
                else if (evt == ResultType.INVALID_TARGET)
                {
                    MessageBoxEx.Show(this, "Device Target Error !", "ERROR", MessageBoxButtonEx.OK,
                                      MessageBoxImage.Error);
                }
                else if (evt == ResultType.SEARCH_DISKMAP_FAILED && GetViewTypeMethod() == ViewType.PLAY_VIEW)
                {
                    MessageBoxEx.Show(this, "Can't Connect To Device !", "ERROR", MessageBoxButtonEx.OK,
                                      MessageBoxImage.Error);
                }
                else if (evt == ResultType.OPEN_VEHICLE_FAILED)
                {
                    MessageBoxEx.Show(this, "Open Vehicle Device Source Failed !!", "ERROR", MessageBoxButtonEx.OK,
                                      MessageBoxImage.Error);
                }
                else if (evt == ResultType.METHOD_EXCEPTION)
                {
                    MessageBoxEx.Show(this, "Unknow Exception !!", "ERROR", MessageBoxButtonEx.OK,
                                      MessageBoxImage.Error);
                }
                else
                {
                    //視為OpenSourceStatus
                    int intResult;
                    // Results that are not one of the named cases are read as numeric codes; if
                    // the text is not an integer, TryParse leaves 0 and the default message shows
                    // "<0x0>".
                    int.TryParse(sender.ToString(), out intResult);
                    var result = intResult;
                    switch (result)
                    {
                        // The unchecked casts are needed because these hex literals are above
                        // int.MaxValue.
                        case unchecked((int)0x80EF0100):
                        case unchecked((int)0x80EF0101):
                        case unchecked((int)0x80EF0102):
                        case unchecked((int)0x80EF0103):
                        case unchecked((int)0x80EF0111):
                        case unchecked((int)0x80EF0112):
                        case unchecked((int)0x80EF0113):
                            MessageBoxEx.Show(this, "HDD Blank - No Recorded Video", "ERROR", MessageBoxButtonEx.OK,
                                              MessageBoxImage.Error);
                            break;
                        case unchecked((int)0x80EF0110):
                            MessageBoxEx.Show(this, "Open Device Source Failed", "ERROR", MessageBoxButtonEx.OK,
                                              MessageBoxImage.Error);
                            break;
                        default:
                            // Any other code is shown in hexadecimal, so a value of 255 appears as
                            // "<0xFF>".
                            MessageBoxEx.Show(this, string.Format("Open Device Source Failed !! <0x{0}>", intResult.ToString("X")), "ERROR", MessageBoxButtonEx.OK,
                                              MessageBoxImage.Error);
                            break;
                    }
                }
                // Every result, including the numeric fallback, ends by resetting the selected
                // source and the controls for the current view.
                ResetSelectedSource();
                ResetControlMethod(GetViewTypeMethod());
            }));
        }

        private void PlayerContainer_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click on the player container requests a render update.
            SDKShell.UpdateRender(10);
        }

        private void LbPlaySource_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking Up and Down as handled in the preview stage stops the list box from moving
            // its selection with the arrow keys.
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                e.Handled = true;
            }
        }

        private void RemoveDefaultWindow()
        {
            // Only index 0 is removed, and only while the placeholder flag is set.
            if (_IsDefaultWindow && PlayerContainer.Children.Count > 0)
            {
                PlayerContainer.Children.RemoveAt(0);
            }
            // The flag is cleared even when nothing was removed, so later calls never remove real
            // player windows.
            _IsDefaultWindow = false;
        }

        private void InitialCalendarStatus(ViewType viewType)
        {
            if (viewType == ViewType.PLAY_VIEW)
            {
                // Only the play view has a calendar to set up, and it opens on the month
                // containing today.
                UpdateDayButtonInMonthMethod(calendarPlay, DateTime.Now, true, null);
            }
        }

        #endregion

        #region Player

        private Dictionary<FrameworkElement, double> _DicResizeFeDesiredWidth;

        private double GRID_NAVGATION_MIN_WIDTH;

        private static IPTool _IPTOOL;

        private void MessageBoxExShow(string msg, string caption, MessageBoxButtonEx button, MessageBoxImage icon)
        {
            // On the UI thread the box shows at once; from any other thread it is queued, and this
            // method returns before the box appears.
            if (Thread.CurrentThread == Dispatcher.Thread)
            {
                MessageBoxEx.Show(this, msg, caption, button, icon);
            }
            else
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, ((MessageBoxExDelegate) (
                () => MessageBoxEx.Show(this, msg, caption, button, icon))));
            }
        }

        #endregion Player

        #region CPU

        /// <summary>
        /// 這是用來讓沒有撥放時，不會產生CPU佔有率過高，特別撥多線程的狀況下
        /// update time as time2
        /// </summary>
        private DispatcherTimer _updateTimer;
        private bool _isNeedUpdate; 

        private void CollectMemory()
        {
            // The timer is local and is not stopped here, so every call starts another timer that
            // ticks every COLLECT_MEMORY_SECS seconds.
            var collectTimer = new DispatcherTimer();
            collectTimer.Tick += CollectMemory_Tick;
            collectTimer.Interval = TimeSpan.FromSeconds(COLLECT_MEMORY_SECS);
            collectTimer.Start();
        }

        private void CollectMemory_Tick(object sender, EventArgs e)
        {
            MemoryMaxWorkingSet();
        }

        private void MemoryMaxWorkingSet()
        {
            try
            {
                Process currentProcess = Process.GetCurrentProcess();
                // Assigning MaxWorkingSet its own value calls the Windows working-set API, which
                // trims the process's working set; any exception from this is swallowed.
                currentProcess.MaxWorkingSet = currentProcess.MaxWorkingSet;
            }
            catch (Exception)
            { }
        }
        #endregion CPU

        #region PlayerSettings

        private void PlayerSlider_NowTimeChanged(object sender, EventArgs e)
        {
            DateTime? currentTime = PlayerSlider.NowTime;
            // Only top-level tree items are checked, and the first segment that matches wins.
            foreach (TreeViewItem tviParent in tvEvent.Items)
            {
                if (tviParent.Tag is NORMAL_SEGMENT)
                {
                    var normalSegment = (NORMAL_SEGMENT)tviParent.Tag;
                    // The segment must belong to the current fragment, and its range is half-open:
                    // for 10:00–10:05, a time of 10:05 does not match, so a segment starting at
                    // 10:05 can.
                    if (normalSegment.uiFragID == _FragId &&
                        normalSegment.StartTime <= currentTime && normalSegment.EndTime > currentTime)
                    {
                        tviParent.IsSelected = true;
                        SDKShell.SetFragId(normalSegment.uiFragID);
                        return;
                    }
                }
                else if (tviParent.Tag is ALARM_SEGMENT)
                {
                    var alarmSegment = (ALARM_SEGMENT)tviParent.Tag;
                    if (alarmSegment.uiFragID == _FragId &&
                        alarmSegment.StartTime <= currentTime && alarmSegment.EndTime > currentTime)
                    {
                        tviParent.IsSelected = true;
                        SDKShell.SetFragId(alarmSegment.uiFragID);
                        return;
                    }
                }
            }
            // When no segment matches, including when NowTime is null and every comparison is
            // false, the current selection is cleared.
            var selectedItem = tvEvent.SelectedItem as TreeViewItem;
            if (selectedItem != null)
            {
                //使用這個來將treveItem RePaint成正常的顏色狀態
                selectedItem.IsSelected = false;
            }
        }

        #endregion
    }
}
