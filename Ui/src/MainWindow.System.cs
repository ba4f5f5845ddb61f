/*
 * Runs the system side of the main window. It rebuilds chart MDI windows from the graph
 * configuration, saves chart snapshots, creates and deletes log and temp files, and throttles
 * playback under load. It also handles shutdown, the status banners, splitter row sizes,
 * minimize/restore audio and hard-drive rescans. ResetContainerChartWindows closes or creates
 * MdiChild chart windows, and per-window DispatcherTimers add the new ones to PlayerContainer;
 * their Loaded and Closed handlers bind and clear metadata. For resource saving,
 * ResetResourceSaveParams copies configuration into the _RS_ fields. The UI-save change callback
 * and the CPU overload event then slow playback and call SetResourceSaveMode, which sends a
 * RESOURCE_SAVE_T to SDKShell.
 */
using System;
using System.Dynamic;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.ComponentModel;
using System.Windows.Interop;
using Microsoft.Win32;
using System.Threading;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using System.Drawing.Printing;
using System.Windows.Markup;
using System.ComponentModel.Design;
using System.Windows.Media.Effects;
using Ui.Controls;
using UiToolkit.Windows;
using Ui.Systems;
using UiToolkit.Controls;
using Ui.SDK;
using Ui.Data;
using System.Runtime.Remoting;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Management;

namespace Ui
{
    /// <summary>
    ///  MainWindow
    /// </summary>
    public partial class MainWindow : GlassWindow
    {
        /// <summary>
        ///  根據選中的Graph需求，重置MDI Chart Windows
        /// </summary>
        private void ResetContainerChartWindows(Ui.SDK.Device device, ViewType viewType)
        {
            // Each graph type in DicGraphTypeDetail maps to null, a Boolean, or a dictionary of
            // per-input or per-accel flags. orginalWindows starts every type at false and is set
            // true for each chart already open. requestWindows holds whether the configuration
            // wants that chart.
            Dictionary<GraphType, Object> graphTypeDict = GraphConfigure.DicGraphTypeDetail;
            Dictionary<GraphType, Boolean> orginalWindows = new Dictionary<GraphType, Boolean>();
            Dictionary<GraphType, Boolean> requestWindows = new Dictionary<GraphType, Boolean>();

            if (graphTypeDict != null)
            {
                foreach (GraphType keyGraphType in graphTypeDict.Keys)
                {
                    Object data = graphTypeDict[keyGraphType];
                    orginalWindows.Add(keyGraphType, false);

                    // A null entry counts as "not requested", so an open chart of that type is
                    // closed below.
                    if (data == null)
                    {
                        requestWindows.Add(keyGraphType, false);
                    }
                    else
                    {
                        Type type = data.GetType();

                        if (type == typeof(Boolean))
                        {
                            requestWindows.Add(keyGraphType, (Boolean)data);
                        }
                        else if (type == typeof(Dictionary<InputsType, Boolean>))
                        {
                            // A flag dictionary counts as requested when any entry is true:
                            // {A:false, B:true} gives true, and an empty dictionary gives false. A
                            // value of any other type adds nothing to requestWindows, so charts of
                            // that type are neither closed nor opened.
                            Boolean isOpened = false;
                            Dictionary<InputsType, Boolean> inputDict = data as Dictionary<InputsType, Boolean>;

                            foreach (InputsType inputType in inputDict.Keys)
                            {
                                if (inputDict[inputType])
                                {
                                    isOpened = true;
                                    break;
                                }
                            }

                            requestWindows.Add(keyGraphType, isOpened);
                        }
                        else if (type == typeof(Dictionary<AccelType, Boolean>))
                        {
                            Boolean isOpened = false;
                            Dictionary<AccelType, Boolean> accelDict = data as Dictionary<AccelType, Boolean>;

                            foreach (AccelType accelType in accelDict.Keys)
                            {
                                if (accelDict[accelType])
                                {
                                    isOpened = true;
                                    break;
                                }
                            }

                            requestWindows.Add(keyGraphType, isOpened);
                        }
                    }
                }
            }

            // Iterating from the last index down keeps the lower indices valid if closing a child
            // removes it from Children.
            Int32 childCount = PlayerContainer.Children.Count;

            for (Int32 index = childCount - 1; index >= 0; index--)
            {
                MdiChild child = PlayerContainer.Children[index];

                if (child != null)
                {
                    if (child.Content is ChartControl)
                    {
                        GraphType _graphType = (child.Content as ChartControl).GraphType;

                        // Only charts whose type appears in requestWindows are touched. The type
                        // is marked as already open so no second window is created for it, and the
                        // window is closed when the configuration no longer asks for it.
                        if (requestWindows.ContainsKey(_graphType))
                        {
                            //  已開啟的圖表
                            if (orginalWindows.ContainsKey(_graphType))
                            {
                                orginalWindows[_graphType] = true;
                            }

                            //  關閉未要求的圖表
                            if (!requestWindows[_graphType])
                            {
                                child.OnCloseButtonClick();
                            }
                        }
                    }
                }
            }

            // Collects a new window for each type that is requested but has no chart open yet.
            // Types left false in orginalWindows but absent from requestWindows are skipped.
            List<MdiChild> chartList = new List<MdiChild>();

            //  開啟要求的圖表
            foreach (GraphType requestType in orginalWindows.Keys)
            {
                if ((!orginalWindows[requestType]) && requestWindows.ContainsKey(requestType))
                {
                    if (requestWindows[requestType])
                    {
                        // RemoveDefaultWindow runs before each new chart is built, and only when
                        // at least one chart is being created.
                        RemoveDefaultWindow();

                        MdiChild chartWindow = new MdiChild();
                        // The device is kept in Tag, and the three handlers wire snapshotting plus
                        // metadata binding and clearing for the window's lifetime.
                        chartWindow.Tag = device;
                        chartWindow.SnapButtonVisibility = Visibility.Visible;
                        chartWindow.ThirdTitle = Share.GetChartTitle(requestType);
                        chartWindow.Snaped += new RoutedEventHandler(MdiChildChart_Snaped);
                        chartWindow.Loaded += new RoutedEventHandler(MdiChildChart_Loaded);
                        chartWindow.Closed += new RoutedEventHandler(MdiChildChart_Closed);

                        ChartControl chartControl = new ChartControl();
                        chartControl.DeviceKey = device.Key;
                        chartWindow.Content = chartControl;
                        chartControl.GraphType = requestType;

                        chartList.Add(chartWindow);
                    }
                }
            }

            // The layout is sized from the number of newly created charts only, before any of them
            // is added to the container.
            ResetContainerLayoutType(chartList.Count);

            foreach (MdiChild chart in chartList)
            {
                // Each new window gets its own 10 ms DispatcherTimer holding it in Tag. The window
                // is added to PlayerContainer on a later dispatcher pass, after this method and
                // the layout reset have finished.
                DispatcherTimer dispatchTimer = new DispatcherTimer();
                dispatchTimer.Tag = chart;
                dispatchTimer.Tick += new EventHandler(ChartWindow_Tick);
                dispatchTimer.Interval = new TimeSpan(0, 0, 0, 0, 10);
                dispatchTimer.Start();
            }
        }

        //  Chart Window Events
        #region
        //  截取圖表
        private void MdiChildChart_Snaped(Object sender, RoutedEventArgs e)
        {
            // Snapshot handler; only MdiChild windows hosting a ChartControl are handled.
            MdiChild child = sender as MdiChild;

            if (child == null || !(child.Content is ChartControl))
            {
                return;
            }

            ChartControl chartControl = child.Content as ChartControl;
            // Name is "<second title>_<third title>", e.g. "Cam1_Speed" for titles "Cam1" and
            // "Speed".
            String name = child.SecondTitle + "_" + child.ThirdTitle;

            // Rendering a WPF element must happen on its owning thread. The copy runs directly
            // when already there and is queued with BeginInvoke otherwise.
            if (Thread.CurrentThread == chartControl.Dispatcher.Thread)
            {
                CopyChartControlToFile(chartControl, name);
            }
            else
            {
                AsyncCopyChartControlToFile method = new AsyncCopyChartControlToFile(CopyChartControlToFile);
                chartControl.Dispatcher.BeginInvoke(method, new Object[] { chartControl, name });
            }
        }

        private void CopyChartControlToFile(ChartControl chartControl, String defaultFileName)
        {
            MemoryStream memoryStream = null;

            // The chart is rendered at the primary screen size into a BMP stream through the
            // chart's own delegate. With no delegate or no stream, nothing is saved or shown.
            Double width = SystemParameters.PrimaryScreenWidth;
            Double height = SystemParameters.PrimaryScreenHeight;
            CopyFrameworkElementToMemoryStreamDelegateType method = chartControl.CopyFrameworkElementToMemoryStreamDelegate;

            if (method != null)
            {
                memoryStream = method(width, height, new BmpBitmapEncoder());
            }

            if (memoryStream == null)
            {
                return;
            }

            try
            {
                // The BMP stream is loaded into a GDI+ Bitmap and written to the path from
                // GetSnapshotPath, then shown in the image viewer. Any exception in this block
                // becomes an error box instead of propagating.
                String imagePath = GetSnapshotPath();
                System.Drawing.Bitmap loadBitmap = new System.Drawing.Bitmap(memoryStream);
                loadBitmap.Save(imagePath);
                memoryStream.Close();

                OpenImageViewer(imagePath);
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(this, ex.Message, "Error", MessageBoxButtonEx.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// One-shot tick that adds a chart window queued by ResetContainerChartWindows.
        /// </summary>
        private void ChartWindow_Tick(Object sender, EventArgs e)
        {
            DispatcherTimer timer = sender as DispatcherTimer;

            if (timer == null || !(timer.Tag is MdiChild))
            {
                return;
            }

            // The timer is stopped before the add so it cannot fire again and insert the same
            // window twice.
            timer.IsEnabled = false;
            timer.Stop();

            PlayerContainer.Children.Add(timer.Tag as MdiChild);
        }

        //  Bind chart window second title, region
        private void MdiChildChart_Loaded(Object sender, RoutedEventArgs e)
        {
            MdiChild mdiChild = sender as MdiChild;

            if (mdiChild == null || !(mdiChild.Content is ChartControl))
            {
                return;
            }

            ChartControl chartControl = mdiChild.Content as ChartControl;
            // Binds the window's second title and the chart itself to the metadata parser used for
            // non-main windows. MdiChildChart_Closed undoes both bindings.
            MetadataParse metadataParse = SDKShell.GetMetadataParseForOtherWindow();

            MetadataBinding.CreateSecondTitleBinding(mdiChild, metadataParse);
            MetadataBinding.CreateChartControlBinding(chartControl, metadataParse);
        }

        //  Clear bind chart window second title, region
        private void MdiChildChart_Closed(Object sender, RoutedEventArgs e)
        {
            MdiChild mdiChild = sender as MdiChild;

            if (mdiChild == null || !(mdiChild.Content is ChartControl))
            {
                return;
            }

            // ResetDrawGraph runs before the bindings are cleared, for every closed chart window.
            ResetDrawGraph();
            MetadataBinding.ClearSecondTitleBinding(mdiChild);
            MetadataBinding.ClearChartControlBinding(mdiChild.Content as ChartControl);
        }
        #endregion

        private void DeleteTempVideo()
        {
            // Removes the whole tmp folder recursively. An IOException is logged; any other
            // exception reaches the caller.
            String fileName = String.Format(@"{0}\tmp", Share.GetTempPath());

            if (Directory.Exists(fileName))
            {
                try
                {
                    Directory.Delete(fileName, true);
                }
                catch (IOException ex)
                {
                    WriteToLog("Delete Temp Video Exception: " + ex.Message);
                }
            }
        }
        
        private void DeleteTempBmp()
        {
            // Deletes only files matching TempBMP*.bmp in the viewer folder. There is no catch
            // here, so a failed delete propagates to the caller; Window_Closing catches it.
            DirectoryInfo dir = new DirectoryInfo(String.Format(@"{0}VALRADOR Image Viewer", Share.GetTempPath()));

            if (!dir.Exists)
            {
                return;
            }

            foreach (FileInfo fi in dir.GetFiles("TempBMP*.bmp"))
            {
                fi.Delete();
            }
        }

        private void DeleteTempXml()
        {
            // Deletes the single temp XML file; an IOException is only logged.
            String fileName = String.Format(@"{0}VALRADOR Image Viewer\TempXML.xml", Share.GetTempPath());

            if (File.Exists(fileName))
            {
                try
                {
                    File.Delete(fileName);
                }
                catch (IOException ex)
                {
                    WriteToLog("Delete Temp Xml Excepiton: " + ex.Message);
                }
            }
        }

        private void DeleteAllTempFiles()
        {
            // Runs at shutdown from Window_Closing. The calls run in this order, and an exception
            // from one stops the later ones.
            DeleteTempVideo();
            DeleteTempBmp();
            DeleteTempXml();
        }

        private void InitialLog()
        {
            // CreateLogFile sets _LogPath before the first line is written.
            CreateLogFile();
            WriteToLog("CMS VERSION: V1.0.0.1");
        }

        private void CreateLogFile()
        {
            try
            {
                String tempPath = Share.GetTempPath();
                String dir = String.Format(@"{0}\logs", tempPath);
                // The file name is month-day-year_hourminutesecond plus .txt, so each launch in a
                // different second gets its own log file.
                String dt = DateTime.Now.ToString(@"MM-dd-yy_HHmmss");
                String fileName = String.Format(@"{0}\logs\{1}.txt", tempPath, dt);

                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // _LogPath is set before the file exists. Every failure in this method is
                // swallowed, so log setup never throws.
                _LogPath = fileName;

                if (!File.Exists(fileName))
                {
                    FileStream fs = new FileStream(fileName, FileMode.Create);
                    fs.Close();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Change callback for CpuOverloadValue that copies the new threshold into CpuIndicator.
        /// The value is cast to Int32.
        /// </summary>
        private static void OnCpuOverloadValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MainWindow window = d as MainWindow;

            if (e.NewValue != null)
            {
                window.CpuIndicator.OverloadValue = (Int32)e.NewValue;
            }
        }

        /// <summary>
        /// When UI save mode switches to UI_SAVE_ON under auto-detect, a timer starts ticking every
        /// _RS_UIDetectTime ms. Its Tag carries a countdown that starts at _RS_UIDetectCount. Each
        /// such change starts another timer, and each timer stops itself in UIDetectTimer_Tick once
        /// either condition stops holding.
        /// </summary>
        private static void OnUIResourceSaveModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MainWindow window = d as MainWindow;
            Int32 newValue = (Int32)e.NewValue;

            if (newValue == (Int32)Ui.SDK.ResourceSaveControl.UI_SAVE_ON &&
                window._RS_ResourceSaveMode == ResourceSaveType.RESOURCE_AUTO_DETECT)
            {
                DispatcherTimer timer = new DispatcherTimer();
                timer.Interval = new TimeSpan(0, 0, 0, 0, window._RS_UIDetectTime);
                timer.Tick += new EventHandler(window.UIDetectTimer_Tick);
                timer.Tag = window._RS_UIDetectCount;
                timer.Start();
            }
        }

        private void UIDetectTimer_Tick(Object sender, EventArgs e)
        {
            DispatcherTimer timer = sender as DispatcherTimer;
            
            // The timer stops itself once auto-detect or UI saving is switched off, so no external
            // code has to track it.
            if (this._RS_ResourceSaveMode != ResourceSaveType.RESOURCE_AUTO_DETECT ||
                (Int32)(Ui.SDK.ResourceSaveControl.UI_SAVE_ON) != this.UIResourceSaveMode)
            {
                timer.Stop();
                return;
            }

            // Tag holds the remaining countdown as a boxed Int32.
            int count = (Int32)timer.Tag;
            _RS_UICurrentTime = DateTime.Now;

            // _RS_UIPreviousTime begins at MinValue, so the first tick only records a timestamp.
            // Lateness can only be measured from the second tick on.
            if (_RS_UIPreviousTime == DateTime.MinValue)
            {
                _RS_UIPreviousTime = _RS_UICurrentTime;
                return;
            }
            // Lateness is measured beyond the expected interval. With an interval of 500 ms and
            // 800 ms since the last tick, result is 300. If _RS_UIDelayTime is 200, that tick
            // counts as late.
            double result = _RS_UICurrentTime.Subtract(_RS_UIPreviousTime).TotalMilliseconds - _RS_UIDetectTime;

            if (result > _RS_UIDelayTime)
            {
                // Tag is clamped at 0 while the local count may reach -1, which triggers the
                // slowdown. Starting from a full count of 3, late ticks give 2, 1, 0, and the
                // fourth late tick triggers. That is _RS_UIDetectCount + 1 net late ticks.
                count--;
                timer.Tag = count >= 0 ? count : 0;

                if (count < 0)
                {
                    // After slowing down, the countdown restarts from _RS_UIDetectCount.
                    timer.Tag = _RS_UIDetectCount;
                    // The countdown is already reset, so with no playing device the cycle simply
                    // restarts without changing speed.
                    if (_CurrentPlayingDevice == null) return;
                    //  調整SpeedIndex
                    Speed speed = GetNextSpeedByPreviousText(this.PlayerSpeedIndicator.SpeedText);
                                
                    //  1/2 -> 3/4
                    if (speed == Speed.SPEED_2X)
                    {
                        // Same speed mapping as CpuUsageIndicator_CpuOverloadEvent: a SPEED_2X
                        // result is replaced with SPEED_3_4X.
                        speed = Speed.SPEED_3_4X;
                       
                    }

                    // The chosen speed is passed as the sender of btnSlowPlay_Click.
                    // SetResourceSaveMode then sends the current save settings to the SDK.
                    btnSlowPlay_Click(speed, new RoutedEventArgs());

                    SetResourceSaveMode();
                }
            }
            else
            {
                // Each on-time tick raises the countdown again, capped at _RS_UIDetectCount.
                count++;
                // An on-time tick raises the countdown by one, never above _RS_UIDetectCount.
                // Occasional late ticks between on-time ones therefore do not add up to a
                // slowdown.
                timer.Tag = count <= this._RS_UIDetectCount ? count : this._RS_UIDetectCount;
            }


            // Runs after every measured tick, late or not, so each comparison uses the gap between
            // consecutive ticks.
            _RS_UIPreviousTime = _RS_UICurrentTime;

        }

        private void ResetResourceSaveParams()
        {
            // Snapshots the resource-save configuration into fields read by the timer tick and by
            // SetResourceSaveMode. UIResourceSaveMode and CpuOverloadValue are window properties
            // with the change callbacks above.
            this._RS_ResourceSaveMode = GetResourceSaveMode();
            this._RS_IFrameOnly = ResourceSaveConfigure.AllResourceSaveConfigure.IFrameOnly;
            this._RS_AudioPlayMode = ResourceSaveConfigure.AllResourceSaveConfigure.AudioPlayMode;
            this._RS_SlowPlayMode = ResourceSaveConfigure.AllResourceSaveConfigure.SlowPlayMode;
            this._RS_DefaultSearchHours = ResourceSaveConfigure.AllResourceSaveConfigure.DefaultSearchHours;
            this._RS_HddLoadCurrentDay = ResourceSaveConfigure.AllResourceSaveConfigure.HddLoadCurrentDay;
            this._RS_DetectTime = ResourceSaveConfigure.AllResourceSaveConfigure.DetectTimeMS;
            this._RS_DetectCount = ResourceSaveConfigure.AllResourceSaveConfigure.DetectCount;
            this._RS_UIDetectTime = ResourceSaveConfigure.AllResourceSaveConfigure.UIDetectTimeMS;
            this._RS_UIDetectCount = ResourceSaveConfigure.AllResourceSaveConfigure.UIDetectCount;
            this._RS_UIDelayTime = ResourceSaveConfigure.AllResourceSaveConfigure.UIDelayTime;
            this.UIResourceSaveMode = ResourceSaveConfigure.AllResourceSaveConfigure.UIResourceSaveMode;
            this.CpuOverloadValue = ResourceSaveConfigure.AllResourceSaveConfigure.CpuOverloadValue;
        }

        private void SetResourceSaveMode()
        {
            RESOURCE_SAVE_T resourceSave = new RESOURCE_SAVE_T();

            // SAVE_ON applies the configured I-frame-only and audio settings. SAVE_OFF forces
            // SAVE_OFF with audio on.
            if (_RS_ResourceSaveMode == ResourceSaveType.RESOURCE_SAVE_ON)
            {
                resourceSave.save_mode_on = (Int32)this._RS_IFrameOnly;
                resourceSave.audio_play = (Int32)this._RS_AudioPlayMode;
            }
            else if (_RS_ResourceSaveMode == ResourceSaveType.RESOURCE_SAVE_OFF)
            {
                resourceSave.save_mode_on = (Int32)ResourceSaveControl.SAVE_OFF;
                resourceSave.audio_play = (Int32)ResourceSaveControl.AUDIO_ON;
            }
            else if (_RS_ResourceSaveMode == ResourceSaveType.RESOURCE_AUTO_DETECT)
            {
                // Under auto-detect nothing is sent while CPU usage is below the overload
                // threshold. With a threshold of 80, usage 65 returns here, while 80 or 85 applies
                // the configured settings.
                if (this.CpuOverloadValue > CpuIndicator.CpuUsage)
                {
                    return;
                }

                resourceSave.save_mode_on = (Int32)this._RS_IFrameOnly;
                resourceSave.audio_play = (Int32)this._RS_AudioPlayMode;


            }

            // Detection time and count are sent to the SDK whenever a structure is sent, for the
            // current playing device.
            resourceSave.check_time = this._RS_DetectTime;
            resourceSave.check_count = this._RS_DetectCount;

            SDKShell.SetResourceSaveMode(_CurrentPlayingDevice, resourceSave);
        }


        private Ui.SDK.ResourceSaveType GetResourceSaveMode()
        {
            // The integer setup index is parsed by its string form. A numeric string parses to
            // that value even when it names no ResourceSaveType member, e.g. "7" gives
            // (ResourceSaveType)7. The check below maps such values to SAVE_OFF.
            ResourceSaveType mode = (ResourceSaveType)(Enum.Parse(typeof(ResourceSaveType),
                Ui.Data.SetupConfigure.AllSetupConfigure.ResourceSaveIndex.ToString()));

            if (mode != ResourceSaveType.RESOURCE_SAVE_ON &&
                mode != ResourceSaveType.RESOURCE_SAVE_OFF &&
                mode != ResourceSaveType.RESOURCE_AUTO_DETECT)
            {
                //  Default Resource Save Off
                mode = ResourceSaveType.RESOURCE_SAVE_OFF;
            }

            return mode;
        }

        private void CpuUsageIndicator_CpuOverloadEvent(object sender, EventArgs e)
        {
            // CPU-overload handler; it acts only under auto-detect with a non-empty speed text. It
            // steps playback down and reapplies the save settings, like the timer path.
            if (!String.IsNullOrEmpty(this.PlayerSpeedIndicator.SpeedText) &&
                this._RS_ResourceSaveMode == ResourceSaveType.RESOURCE_AUTO_DETECT)
            {
                Speed speed = GetNextSpeedByPreviousText(this.PlayerSpeedIndicator.SpeedText);

                //  1/2 -> 3/4
                if (speed == Speed.SPEED_2X)
                {
                    // The original comment describes this as 1/2 -> 3/4.
                    speed = Speed.SPEED_3_4X;
                }

                btnSlowPlay_Click(speed, new RoutedEventArgs());

                SetResourceSaveMode();
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // While archiving, answering No (also the default button) cancels the close and
                // leaves the window open.
                if (this._DownloadManagerWindow != null &&
                    this._DownloadManagerWindow.IsArchiving &&
                    MessageBoxEx.Show(this, "Archiving files. Are you sure you want to exit?", MessageBoxImage.Warning.ToString(),
                    MessageBoxButtonEx.YesNo, MessageBoxImage.Warning, MessageBoxResultEx.No) == MessageBoxResultEx.No)
                {
                    e.Cancel = true;
                    return;
                }


                // Shutdown order: stop IP tool listening, hide the GPS view, stop playback, delete
                // temp files, close the download window, then release the SDK shell.
                DisableIPToolListen();

                // Only the first GpsControl found is hidden; the loop stops there.
                foreach (MdiChild child in this.PlayerContainer.Children)
                {
                    if (child.Content is GpsControl)
                    {
                        GpsControl gpsControl = child.Content as GpsControl;
                        gpsControl.Visibility = Visibility.Hidden;
                        break;
                    }
                }

                ViewType viewType = GetViewType();

                // Both views stop playback, pause the I-frame metadata callback and cancel event
                // search. Live view also records _RemovingDevice and clears every live player
                // window.
                if (viewType == ViewType.PLAY_VIEW && _CurrentPlayingDevice != null)
                {
                    StopDevicePlayback(_CurrentPlayingDevice, viewType);
                    SDKShell.PauseCallback(CallbackType.IFRAME_META_DATA, true);
                    CancelDeviceSearchEvent(_CurrentPlayingDevice);
                }
                else if (viewType == ViewType.LIVE_VIEW && _CurrentPlayingDevice != null)
                {
                    _RemovingDevice = _CurrentPlayingDevice;
                    StopDevicePlayback(_CurrentPlayingDevice, viewType);
                    SDKShell.PauseCallback(CallbackType.IFRAME_META_DATA, true);
                    CancelDeviceSearchEvent(_CurrentPlayingDevice);
                    ClearContainerAllPlayerWindows(ViewType.LIVE_VIEW);
                }
                

                DeleteAllTempFiles();

                if (this._DownloadManagerWindow != null)
                {
                    // Tag is set to true before Close.
                    this._DownloadManagerWindow.Tag = true;
                    this._DownloadManagerWindow.Close();
                }
                // The SDK shell is released only after playback has stopped and the windows above
                // are closed.
                SDKShell.ReleaseShell();

                ErrorHandlingMsg("**** EXIT CMS ****", new EventArgs());
            }
            catch (Exception ex)
            {
                ErrorHandlingMsg("CMS Exit Exception:" + ex.Message, new EventArgs());
            }
            finally
            {
                // Unless the user cancelled, the process ends with exit code 0. This also happens
                // after an exception in the cleanup above, which is only logged.
                if (!e.Cancel)
                {
                    Environment.Exit(0);
                }

            }
        }

        /// <summary>
        /// The two rows share space with star sizes: gird0 is 1* (all space), gird1 is 0* (none).
        /// Collapsing the video segments row gives everything to search results.
        /// </summary>
        private void ExpanderEx_Collapsed(object sender, RoutedEventArgs e)
        {
            ExpanderEx expander = sender as ExpanderEx;

            //  來自左(上)
            GridLength gird0 = new GridLength(1, GridUnitType.Star);
            GridLength gird1 = new GridLength(0, GridUnitType.Star);

            if (expander.Name == this.expVideoSegments.Name)
            {
                //  調整gridSplitter
                this.rdVideoSegments.Height = gird1;
                this.rdSearchResult.Height = gird0;
            }
            else
            {
                //  調整gridSplitter
                if (!this.expVideoSegments.IsExpanded)
                {
                    // Collapsing search results when video segments is also collapsed gives the
                    // same layout. When video segments is still open, only the search row shrinks
                    // to 0*, and the video row keeps its height.
                    this.rdVideoSegments.Height = gird1;
                    this.rdSearchResult.Height = gird0;
                }
                else
                {
                    //  只有一個expander
                    this.rdSearchResult.Height = gird1;
                    
                }
            }
        }

        private void ExpanderEx_Expanded(object sender, RoutedEventArgs e)
        {
            ExpanderEx expander = sender as ExpanderEx;

            //  來自左(上)
            GridLength gird0 = new GridLength(1, GridUnitType.Star);
            GridLength gird1 = new GridLength(0, GridUnitType.Star);
            // Expanding restores heights saved in the row Tags by gsEvent_DragCompleted. If the
            // other expander is collapsed and nothing was saved, the expanded row takes all space.
            // A row with no saved Tag falls back to 1*.
            if (expander.Name == this.expVideoSegments.Name)
            {
                //  調整gridSplitter
                if (!this.expSearchResult.IsExpanded && this.rdSearchResult.Tag == null)
                {
                    this.rdVideoSegments.Height = gird0;
                    this.rdSearchResult.Height = gird1;
                }
                else
                {
                    if (this.expSearchResult.IsExpanded)
                    {
                        this.rdSearchResult.Height = rdSearchResult.Tag == null ?
                            gird0 :
                            (GridLength)this.rdSearchResult.Tag;
                    }

                    this.rdVideoSegments.Height = this.rdVideoSegments.Tag == null ?
                        gird0 :
                        (GridLength)this.rdVideoSegments.Tag;
                }
            }
            else
            {
                //  調整gridSplitter
                if (!this.expVideoSegments.IsExpanded && this.rdVideoSegments.Tag == null)
                {
                    // Mirror case for the search-results expander: with video segments collapsed
                    // and no saved height, the layout goes back to search results only.
                    this.rdVideoSegments.Height = gird1;
                    this.rdSearchResult.Height = gird0;
                }
                else
                {
                    if (this.expVideoSegments.IsExpanded)
                    {
                        this.rdVideoSegments.Height = rdVideoSegments.Tag == null ?
                            gird0 :
                            (GridLength)this.rdVideoSegments.Tag;
                    }

                    this.rdSearchResult.Height = this.rdSearchResult.Tag == null ?
                        gird0 :
                        (GridLength)this.rdSearchResult.Tag;
                }

            }
        }

        /// <summary>
        /// Saves both row heights into their Tags after a splitter drag for later restore by
        /// ExpanderEx_Expanded.
        /// </summary>
        private void gsEvent_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            GridLength videoHeight = this.rdVideoSegments.Height;

            // If either row was dragged down to its MinHeight, both are saved as 1*. A later
            // expand then splits the space evenly instead of restoring a squeezed row.
            if (Math.Abs(videoHeight.Value - this.rdVideoSegments.MinHeight) < Double.Epsilon ||
                Math.Abs(this.rdSearchResult.Height.Value - this.rdSearchResult.MinHeight) < Double.Epsilon)
            {
                GridLength gird = new GridLength(1, GridUnitType.Star);
                this.rdVideoSegments.Tag = gird;
                this.rdSearchResult.Tag = gird;
            }
            else
            {
                this.rdVideoSegments.Tag = this.rdVideoSegments.Height;
                this.rdSearchResult.Tag = this.rdSearchResult.Height;
            }
        }

        private void OpenStatusMessageMethod(String msg)
        {
            // Banner updates must run on the window's thread. Calls from other threads are queued
            // through the dispatcher instead of running immediately.
            if (Thread.CurrentThread == this.Dispatcher.Thread)
            {
                OpenStatusMessage(msg);
            }
            else
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new StatusMessageDelegate(delegate
                {
                    OpenStatusMessage(msg);
                }));
            }
        }

        private void OpenStatusMessage(String msg)
        {
            ViewType viewType = GetViewType();

            // The message goes to the banner for the current view, and the other view's banner is
            // hidden, so only one banner shows at a time.
            if (viewType == ViewType.PLAY_VIEW)
            {
                this.lbPlaybackStatus.Content = msg;

                // Only a Collapsed banner is switched to Visible here.
                if (this.borderPlaybackStatus.Visibility == Visibility.Collapsed)
                {
                    this.borderPlaybackStatus.Visibility = System.Windows.Visibility.Visible;
                }

                if (this.borderLiveStatus.Visibility == Visibility.Visible)
                {
                    this.borderLiveStatus.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            else
            {
                this.lbLiveStatus.Content = msg;

                if (this.borderLiveStatus.Visibility == Visibility.Collapsed)
                {
                    this.borderLiveStatus.Visibility = System.Windows.Visibility.Visible;
                }

                if (this.borderPlaybackStatus.Visibility == Visibility.Visible)
                {
                    this.borderPlaybackStatus.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        private void CloseStatusMessageMethod()
        {
            if (Thread.CurrentThread == this.Dispatcher.Thread)
            {
                this.CloseStatusMessage();
            }
            else
            {
                // Same thread marshalling as OpenStatusMessageMethod.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new StatusMessageDelegate(CloseStatusMessage));
            }
        }

        private void CloseStatusMessage()
        {
            ViewType viewType = GetViewType();

            // Hides only the current view's banner, then clears its text.
            if (viewType == ViewType.PLAY_VIEW)
            {
                if (this.borderPlaybackStatus.Visibility == Visibility.Visible)
                {
                    this.borderPlaybackStatus.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            else
            {
                if (this.borderLiveStatus.Visibility == Visibility.Visible)
                {
                    this.borderLiveStatus.Visibility = System.Windows.Visibility.Hidden;
                }
            }

            ResetStatusMessage(viewType);
        }

        private void ResetStatusMessage(ViewType viewType)
        {
            if (viewType == ViewType.PLAY_VIEW)
            {
                this.lbPlaybackStatus.Content = String.Empty;
            }
            else
            {
                this.lbLiveStatus.Content = String.Empty;
            }

        }

        private Boolean IsOpenStatusMessageMethod()
        {
            // Guards against calls before both banner elements exist. For a view type other than
            // play or live the result is false.
            if (this.borderPlaybackStatus == null && this.borderLiveStatus == null)
            {
                return false;
            }

            ViewType viewType = GetViewType();

            if (viewType == ViewType.PLAY_VIEW)
            {
                return this.borderPlaybackStatus.Visibility == Visibility.Visible;
            }
            else if (viewType == ViewType.LIVE_VIEW)
            {
                return this.borderLiveStatus.Visibility == Visibility.Visible;
            }

            return false;
        }

        private void borderPlaybackStatus_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Boolean isShow = (Boolean)e.NewValue;

            // The loader animation runs only while its banner is visible. The live banner handler
            // below does the same.
            gifPlaybackLoader.AnimatedImageControl(Properties.Resources.loader, isShow);
        }

        private void borderLiveStatus_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Boolean isShow = (Boolean)e.NewValue;

            gifLiveLoader.AnimatedImageControl(Properties.Resources.loader, isShow);
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Maximized || this.WindowState == WindowState.Normal)
            {
                // Restoring or maximizing calls UpdateRender(0, 1). Audio is unmuted after a
                // minimize only when the user had not muted it.
                SDKShell.UpdateRender(0, 1);

                if (_PreviousWindowState == WindowState.Minimized && !this._IsAudioMute)
                {
                    SDKShell.MuteAudioControl(false);
                }

                if (this.WindowState == WindowState.Normal &&
                    _PreviousWindowState == WindowState.Maximized)
                {
                    // Going from maximized back to normal undoes the full-screen control layout.
                    ResetControlWhenFullScreen(false);
                }
            }
            else if (this.WindowState == WindowState.Minimized)
            {
                // Minimizing mutes the SDK audio without changing _IsAudioMute, so the restore
                // branch above can unmute it.
                if (!this._IsAudioMute)
                {
                    SDKShell.MuteAudioControl(true);
                }
            }

            // The state is recorded last so the next change can tell which transition happened.
            _PreviousWindowState = this.WindowState;
        }

        private void Window_Activated(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Writes one log line with OS caption, bitness, service pack, CPU name and memory. osMem
        /// starts at Int32.MinValue, so that value appears in the line if the query fails.
        /// </summary>
        private void GetSystemInfo()
        {
            String osName = String.Empty;
            String osType = String.Empty;
            String osSp = String.Empty;
            Int32 osMem = Int32.MinValue;
            String cpuInfo = String.Empty;

            try
            {
                String machineName = Environment.MachineName;
                ManagementObjectSearcher ms = new ManagementObjectSearcher("select * from Win32_OperatingSystem");
                // PROCESSOR_ARCHITEW6432 is set only for a 32-bit process on 64-bit Windows.
                // "64-bit" is therefore reported only in that case.
                Boolean is64bit = String.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432")) ? false : true;

                osType = is64bit ? "64-bit" : "32-bit";
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0");

                if (key != null)
                {
                    cpuInfo = key.GetValue("ProcessorNameString").ToString();
                }

                foreach (ManagementObject mo in ms.Get())
                {
                    osName = mo["Caption"].ToString();
                    osSp = Convert.ToString(mo["CSDVersion"]);
                    // TotalVisibleMemorySize is in kilobytes. Integer division by 1,000,000 turns
                    // 16,680,000 into 16, logged as "16.0 GB". With several WMI rows, the last one
                    // wins.
                    osMem = Int32.Parse(mo["TotalVisibleMemorySize"].ToString()) / 1000000;
                }
            }
            catch (Exception ex)
            {
                WriteToLog("GetSystemInfo Failed: " + ex.Message);
            }
            finally
            {
                // The finally block writes the line on success and after a logged failure, with
                // whatever values were set.
                WriteToLog(String.Format("{0} {1} {2} {3} {4}.0 GB", osName, osType, osSp, cpuInfo, osMem));
            }
        }

        private void OnDeviceChange(object sender, RoutedEventArgs e)
        {
            // A rescan runs only for the hard-drive source and only when none is in progress.
            // ScanHddStarted sets the flag and registers the finish callback before the scan
            // starts on a thread-pool thread through the delegate's BeginInvoke.
            if (this.txtPlaySourceType.Text == "Hard Drive")
            {
                if (!_IsScanHdd)
                {
                    ScanHddStarted();
                    AsyncScanHdd method = new AsyncScanHdd(ScanHdd);
                    method.BeginInvoke(null, null);
                }
            }
        }

        private void ScanHdd()
        {
            SDKShell.ScanHddDevice();
        }

        private void ScanHddStarted()
        {
            // Second guard on _IsScanHdd, so the finish callback is registered at most once per
            // scan.
            if (this._IsScanHdd)
            {
                return;
            }

            this._IsScanHdd = true;
            SDKShell.CreateCallback(CallbackType.STATUS_SCANN_HDD, new SDKShell.AsyncCallback(ScanHddFinished));
        }

        /// <summary>
        /// Finish callback with the scanned device list. The work is queued to the list box's
        /// dispatcher because list items can only be changed on the UI thread.
        /// </summary>
        private void ScanHddFinished(Object obj)
        {
            List<Device> hddDeviceList = obj as List<Device>;

            if (hddDeviceList == null)
            {
                return;
            }

            this.LbPlaySource.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new GeneralVoidDelegate(delegate
            {
                //  剔除即將刪除的Device
                List<Device> removingDeainceList = new List<Device>();

                // Devices to drop are collected first. Removing from Items while enumerating it
                // would invalidate the enumerator.
                foreach (ListBoxItem item in this.LbPlaySource.Items)
                {
                    Device device = item.Tag as Device;

                    //  搜索Hdd清單有無找到相同的Source Item
                    Boolean isHit = hddDeviceList.Exists(delegate(Device d)
                    {
                        return d.Key == device.Key;
                    });

                    //  若無找到相同的Source Item, 則加入後續刪除
                    if (!isHit)
                    {
                        removingDeainceList.Add(device);
                    }
                }

                foreach (Device device in removingDeainceList)
                {
                    // Playing state is read before the item is removed. The error box then appears
                    // only when a device that was playing is gone.
                    Boolean isPlaying = IsCurrentDevicePlaying(device);

                    //  移除Source Item
                    RemoveDeviceFromSourceListBox(device, ViewType.PLAY_VIEW);

                    SDKShell.ClearHddDeviceHandle(device);

                    if (isPlaying)
                    {
                        MessageBoxEx.Show(this, "Device / Drive Not Found", "ERROR", MessageBoxButtonEx.OK, MessageBoxImage.Error);
                    }

                }

                // Cleared at the end of the UI-thread work, which allows the next device-change
                // event to start a new scan.
                this._IsScanHdd = false;
            }));
        }

        private void Window_NonClientArea(object sender, RoutedEventArgs e)
        {
            // Follows the first owned window at each level down to the deepest one. If that window
            // is an active ChildWindow, its IsWindowOpening is set to true.
            if (this.OwnedWindows.Count == 0)
            {
                return;
            }

            Window window = this;

            while (window.OwnedWindows.Count > 0)
            {
                window = window.OwnedWindows[0];
            }

            if (window is ChildWindow && window.IsActive)
            {
                (window as ChildWindow).IsWindowOpening = true;
            }
        }
    }
}
