/*
 * Opens native video sources for a device and keeps their handles in static dictionaries, so it
 * can search recorded events, open per-channel live or playback windows, and schedule window
 * redraws. Handles are cached by device type and device key: DVR handles are further split by
 * purpose or view mode, and other types share one handle in _DicSharedDevicePtr. A second open of
 * the same source therefore reuses a handle instead of initialising a new one. A new handle goes
 * through SdkShellInitialSource and then SdkShellOpenSource, and it is written into its cache only
 * after both return non-negative codes. StopDeviceSearchEvent puts a handle on
 * _StopSearchEventDevicePtrList, which the batch loop in OpenDeviceSearchEvent checks so a search
 * can end early. Failures are reported as text through _ErrorHandling and, when opening a view, as
 * result codes through _OpenSourceResultStatus.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Ui.Data;

namespace Ui.SDK
{
    /// <summary>
    /// 视频SDK的C#托管层 [javascript, c++ 版本 就是这个]
    /// </summary>
    public partial class SDKShell
    {
        /// <summary>
        /// Returns the events between startSeconds and endSeconds, sorted by start time, from a
        /// cached or newly opened search handle. The result is empty for an invalid device, a
        /// DEVICE_MULTI_FILE device, or any failing SDK step. When totalOfStep is non-zero, both
        /// step values go to InvokeCallback as STATUS_EVENT before the search starts.
        /// </summary>
        internal static List<EVENT_T_P2> OpenDeviceSearchEvent(Device device, Int32 startSeconds, Int32 endSeconds, UInt32 eventMask, META_SEARCH_T meta_search, int totalOfStep, int indexOfStep)
        {
            // Every early exit returns this same list, so a caller gets an empty list rather than
            // null.
            List<EVENT_T_P2> eventList = new List<EVENT_T_P2>();
            if (!IsDeviceValid(device))
            {
                return eventList;
            }

            #region 設定該裝置共享資訊
            Dictionary<string, IntPtr> dicSearchDeviceInfo;
            // DVR search handles live in _DicSearchDevicePtr, apart from the per-view-mode DVR
            // handles of OpenDeviceView. Every other type uses _DicSharedDevicePtr, the same cache
            // that OpenDeviceView fills, so a file already opened for viewing is reused here.
            if (device.Type == DeviceType.DEVICE_DVR)
            {
                if (_DicSearchDevicePtr.ContainsKey(device.Type))
                {
                    dicSearchDeviceInfo = _DicSearchDevicePtr[device.Type];
                }
                else
                {
                    dicSearchDeviceInfo = new Dictionary<string, IntPtr>();
                    _DicSearchDevicePtr.Add(device.Type, dicSearchDeviceInfo);
                }
            }
            else
            {
                // DEVICE_MULTI_FILE is turned away before a cache dictionary is created for it, so
                // no entry is ever added for that type here.
                if (device.Type == DeviceType.DEVICE_MULTI_FILE)
                {
                    return eventList;
                }
                if (_DicSharedDevicePtr.ContainsKey(device.Type))
                {
                    dicSearchDeviceInfo = _DicSharedDevicePtr[device.Type];
                }
                else
                {
                    dicSearchDeviceInfo = new Dictionary<string, IntPtr>();
                    _DicSharedDevicePtr.Add(device.Type, dicSearchDeviceInfo);
                }
            }

            IntPtr hDevice = IntPtr.Zero;
            if (dicSearchDeviceInfo.ContainsKey(device.Key))
            {
                hDevice = dicSearchDeviceInfo[device.Key];
            }
            else
            {
                // Adds a Zero placeholder so that the indexer assignments further down can replace
                // it. If opening fails, the placeholder stays Zero and the next call tries to open
                // the source again.
                dicSearchDeviceInfo.Add(device.Key, IntPtr.Zero);
            }

            // 檔案搜尋時不能用目前播放的hDevice, 否則會卡住,
            if (_DicCurrentDevicePtr.ContainsKey(device.Key))
            {
                // A handle recorded by OpenDeviceView as the current one for this key wins over
                // whatever the search cache held. It is copied into the search cache and used as
                // is, so no new source is opened.
                hDevice = _DicCurrentDevicePtr[device.Key];
                dicSearchDeviceInfo[device.Key] = hDevice;
            }

            #endregion 設定該裝置共享資訊

            #region 初始 & 開啟影像來源
            int resultCode = 0;
            // Only reached when neither cache gave a handle. A reused handle leaves resultCode at
            // 0, so the search section below still runs.
            if (hDevice == IntPtr.Zero)
            {
                // Runs InitShell before the first native initialisation call.
                InitShell();

                OPEN_DEVICE_PARAM_T stOpenParam = CreateDeviceParam(device);
                if (_ErrorHandling != null) { _ErrorHandling("OpenDeviceSearchEvent() - SdkShellInitialSource() start", new EventArgs()); }

                // SdkShellInitialSource writes the new handle into hDevice through the ref
                // parameter. The modal comes from the parameters that CreateDeviceParam built.
                resultCode = SDKShell.SdkShellInitialSource(ref hDevice, device.Type, stOpenParam.dwModal, 0);

                if (_ErrorHandling != null) { _ErrorHandling("OpenDeviceSearchEvent() - SdkShellInitialSource() end", new EventArgs()); }
                if (resultCode < 0)
                {
                    string cbMsg = string.Format("Return Failed Method: {0} Return: {1}", "<#:3691> OpenDeviceSearchEvent() - SdkShellInitialSource()", resultCode);
                    if (_ErrorHandling != null) { _ErrorHandling(cbMsg, new EventArgs()); }

                    // -3 : 檔案格式不對、錯誤的檔名
                    if (resultCode != -3)
                    {
                        // For every negative code except -3, the handle just filled in is released
                        // before returning. The cache entry remains Zero in both cases.
                        resultCode = SDKShell.SdkShellReleaseSource(hDevice);
                        
                    }
                    return eventList;
                }

                
                if (_ErrorHandling != null) { _ErrorHandling("OpenDeviceSearchEvent() - SdkShellOpenSource() start", new EventArgs()); }

                #region 記錄 OpenSource Modal
                
                // The modal and handle are recorded before SdkShellOpenSource runs, so the record
                // exists even when the open below fails.
                AddCurrentOpenSource(device, stOpenParam.dwModal, hDevice);
                #endregion 記錄 OpenSource Modal

                // Opens the source with ViewType.SEARCH and parameter 0, which is different from
                // the view mode that OpenDeviceView passes.
                resultCode = SDKShell.SdkShellOpenSource(hDevice, ref stOpenParam, ViewType.SEARCH, 0);
                if (_ErrorHandling != null) { _ErrorHandling("OpenDeviceSearchEvent() - SdkShellOpenSource() end", new EventArgs()); }

                if (resultCode < 0)
                {
                    #region 升級檔案開啟失敗
                    // In multi-file mode, each failing key is added to _FailedDeviceList at most
                    // once.
                    if (_IsMultiFileSource && _FailedDeviceList.Contains(device.Key) == false) { _FailedDeviceList.Add(device.Key); }
                    #endregion 升級檔案開啟失敗

                    string cbMsg = string.Format("Return Failed Method: {0} Return: {1}", "<#:3730> OpenDeviceSearchEvent() - SdkShellOpenSource()", resultCode);
                    if (_ErrorHandling != null) { _ErrorHandling(cbMsg, new EventArgs()); }

                    // The status callback with 49 fires only while _IsDeviceSourceValid is true,
                    // and that flag is cleared here. Repeated failures do not fire it again until
                    // other code sets the flag back to true. Multi-file mode never fires it.
                    if (_IsDeviceSourceValid && _IsMultiFileSource == false)
                    {
                        _IsDeviceSourceValid = false;
                        if (_OpenSourceResultStatus != null) { _OpenSourceResultStatus(49, new EventArgs()); }
                    }

                    return eventList;
                }

                if (_ErrorHandling != null)
                {
                    string cbMsg = string.Format("Open source to search event, device type:{0}, device key:{1}", device.Type, device.Key);
                    _ErrorHandling(cbMsg, new EventArgs());
                }
                // The placeholder is replaced with the real handle only after both native calls
                // have succeeded.
                dicSearchDeviceInfo[device.Key] = hDevice;
            }
            #endregion

            #region 搜尋事件
            // This holds both for a reused handle (resultCode is still 0) and for a newly opened
            // one. Every failure above has already returned.
            if (resultCode >= 0)
            {
                if (totalOfStep != 0)
                {
                    InvokeCallback(hDevice, CallbackType.STATUS_EVENT, totalOfStep, indexOfStep);
                }

                // Masks from SEARCH_META_GPS up to, but not including, SEARCH_SEGMENT skip the
                // end-time checks in the filter below. A mask equal to SEARCH_SEGMENT falls
                // outside this range and is filtered like any other event.
                bool isMetaOrSegment = eventMask >= SEARCH_META_GPS && eventMask < SEARCH_SEGMENT;

                if (_ErrorHandling != null) { _ErrorHandling("OpenDeviceSearchEvent() - SdkShellSearchEventList() start", new EventArgs()); }
                // The search runs asynchronously. On a negative code the method returns the empty
                // list without closing the handle, so the handle stays cached for later calls.
                resultCode = SDKShell.SdkShellSearchEventList(hDevice, 0xFFFF, startSeconds, endSeconds, eventMask, meta_search, 0);
                if (_ErrorHandling != null) { _ErrorHandling("OpenDeviceSearchEvent() - SdkShellSearchEventList() end", new EventArgs()); }

                if (resultCode < 0)
                {
                    string cbMsg = string.Format("Return Failed Method: {0} Return: {1}", "<#:3790> OpenDeviceSearchEvent() - SdkShellSearchEventList()", resultCode);
                    if (_ErrorHandling != null) { _ErrorHandling(cbMsg, new EventArgs()); }

                    return eventList;
                }

                System.Threading.Thread.Sleep(150);
                // The count is read after a fixed 150 ms pause that follows the search request.
                int count = SDKShell.SdkShellGetSearchEventCount(hDevice);

                if (count > 0)
                {
                    int searchCount = 0;
                    int eventSize = Marshal.SizeOf(typeof(EVENT_T_P2));

                    int startIndex = 0;
                    // Copies results in batches of at most 1000, moving count and startIndex by
                    // the number the SDK actually returned. For example, with count 2500 and full
                    // batches, the requests are items 0–999, 1000–1999 and 2000–2499.
                    while (count != 0)
                    {
                        int numberOfItemToGet = (count > 1000) ? 1000 : count;

                        // A pending stop is checked before each batch. Removing the entry uses up
                        // that stop request, so it ends only this one search. Events already
                        // copied are still sorted and returned.
                        if (_StopSearchEventDevicePtrList.Contains(hDevice))
                        {
                            _StopSearchEventDevicePtrList.Remove(hDevice);
                            break;
                        }

                        IntPtr itemTypeArg = IntPtr.Zero;
                        // The buffer holds numberOfItemToGet structures of eventSize bytes each.
                        // It is freed once this batch's items have been copied into managed
                        // structs.
                        IntPtr pResult = Marshal.AllocHGlobal(eventSize * numberOfItemToGet);

                        // The end index is inclusive, so a full batch of 1000 starting at 0 asks
                        // for items 0 through 999. searchCount receives how many items were
                        // actually written.
                        SDKShell.SdkShellGetSearchEventItem(hDevice, startIndex, (startIndex + numberOfItemToGet - 1), out searchCount, ref itemTypeArg, pResult);

                        for (int i = 0; i < searchCount; i++)
                        {
                            // Each item sits eventSize bytes after the previous one in the
                            // unmanaged buffer, so item i is read at pResult + eventSize * i. The
                            // address is computed in 64 bits, so it keeps its full width.
                            EVENT_T_P2 item = (EVENT_T_P2)(Marshal.PtrToStructure(new IntPtr(pResult.ToInt64() + (long)eventSize * i), typeof(EVENT_T_P2)));

                            // 搜寻事件范围不符,所以事件结束时间小于搜寻的开始时间和事件开始时间大于搜寻的结束时间 就排除掉
                            // 因为贴图粒度可小于秒鐘. 所以不能用禎時間來取，需要小於的開始時間bug [160811]
                            if ((!isMetaOrSegment && ((item.nEndTime < startSeconds || item.nEndTime < item.nStartTime)) || item.nStartTime > endSeconds))
                            {
                                // Events that start after endSeconds are always dropped. Events
                                // that end before startSeconds or end before they start are
                                // dropped only when the mask is not a meta mask. For example, with
                                // a 100–200 search, start 210 is always dropped, and start 150
                                // with end 90 is dropped unless isMetaOrSegment. A dropped event
                                // is only logged, and an exception while building the log text is
                                // reported so the loop goes on.
                                try
                                {
                                    string infoMsg = string.Format("*** Search Error No:{0} Frag:{1} Type:{2} ST:{3} ET:{4} ext:{5} pre:{6} EventID:{7}", i + 1, item.uiFragID, Enum.Parse(typeof(EventType), item.uiEventType.ToString()), Share.ConvertToDateTime(item.nStartTime), Share.ConvertToDateTime(item.nEndTime), item.uiExt, item.nPreAlarm, item.uiEventID);

                                    if (_ErrorHandling != null) { _ErrorHandling(infoMsg, new EventArgs()); }
                                }
                                catch (Exception ex)
                                {
                                    if (_ErrorHandling != null) { _ErrorHandling("<#3932>" + ex.Message, new EventArgs()); }
                                }
                            }
                            else { eventList.Add(item); }
                        }

                        // Freed after every batch, including a batch that returned fewer items
                        // than were asked for.
                        Marshal.FreeHGlobal(pResult);

                        count -= searchCount;
                        startIndex += searchCount;
                    }
                }

                // In multi-file mode, a DEVICE_FILE source is closed right after its search and
                // its key is removed from the shared cache. The next call for that file opens it
                // again from the start.
                if (_IsMultiFileSource && device.Type == DeviceType.DEVICE_FILE)
                {
                    CloseShellSource(hDevice, ModalType.LUKE_IMAGE);
                    if (_DicSharedDevicePtr.ContainsKey(device.Type))
                    {
                        _DicSharedDevicePtr[device.Type].Remove(device.Key);
                    }
                }
            }
            #endregion
            // The list is sorted in place and then returned, including a list cut short by a stop
            // request.
            return SortEventListByTime(eventList);
        }

        private static List<EVENT_T_P2> SortEventListByTime(List<EVENT_T_P2> list)
        {
            // Sorts by ascending nStartTime. List.Sort is not stable, so events with equal start
            // times may end up in any order.
            list.Sort(new Comparison<EVENT_T_P2>((EVENT_T_P2 evt1, EVENT_T_P2 evt2) => Comparer<int>.Default.Compare(evt1.nStartTime, evt2.nStartTime))); return list;
        }

        /// <summary>
        /// Looks up the handle the same way OpenDeviceSearchEvent stores it and returns false when
        /// no entry exists. Otherwise it asks the SDK to stop, queues the handle for the batch
        /// loop, and returns true even if the SDK call failed or threw.
        /// </summary>
        internal static bool StopDeviceSearchEvent(Device device)
        {
            if (!IsDeviceValid(device)) { return false; }
            #region 取得這個裝置的handle
            IntPtr hDevice;
            if (device.Type == DeviceType.DEVICE_DVR)
            {
                // DVR handles are looked up only in the search cache, never in the view caches.
                if (!_DicSearchDevicePtr.ContainsKey(device.Type) || !_DicSearchDevicePtr[device.Type].ContainsKey(device.Key)) { return false; }
                hDevice = _DicSearchDevicePtr[device.Type][device.Key];
            }
            else
            {
                if (!_DicSharedDevicePtr.ContainsKey(device.Type) || !_DicSharedDevicePtr[device.Type].ContainsKey(device.Key)) { return false; }
                hDevice = _DicSharedDevicePtr[device.Type][device.Key];
            }
            #endregion

            #region 界接 SDK - Stop
            try
            {
                // The handle can still be the Zero placeholder if the open never succeeded.
                int resultCode = SDKShell.SdkShellStopSearchEvent(hDevice);
                if (resultCode < 0)
                {
                    string cbMsg = string.Format("Return Failed Method: {0} Return: {1}", "<#:3905> StopDeviceSearchEvent() - SdkShellStopSearchEvent()", resultCode);
                    if (_ErrorHandling != null) { _ErrorHandling(cbMsg, new EventArgs()); }
                }
            }
            catch (Exception ex)
            {
                string cbMsg = string.Format("Exception Method: {0} ExMsg: {1}", "<#:3913> StopDeviceSearchEvent() - SdkShellStopSearchEvent()", ex.Message);
                if (_ErrorHandling != null) { _ErrorHandling(cbMsg, new EventArgs()); }
            }

            if (_ErrorHandling != null)
            {
                string cbMsg = string.Format("Cancel searching event source, device type:{0}", device.Type);
                _ErrorHandling(cbMsg, new EventArgs());
            }

            // Added once and removed only when OpenDeviceSearchEvent's batch loop finds it before
            // a batch.
            if (!_StopSearchEventDevicePtrList.Contains(hDevice)) { _StopSearchEventDevicePtrList.Add(hDevice); }
            #endregion

            return true;
        }

        /// <summary>
        /// 搜尋結束後, 呼叫從hdd device list移除已開啟裝置
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        internal static bool CloseDeviceSearchEvent(Device device)
        {
            // Returns false for an invalid device or for a DVR key that is not in the search
            // cache.
            if (!IsDeviceValid(device)) { return false; }
            // Non-DVR handles sit in the shared cache that views also use, so nothing is removed
            // and the call counts as a success.
            if (device.Type != DeviceType.DEVICE_DVR) { return true; }

            #region 取得這個裝置的handle
            IntPtr hDevice = IntPtr.Zero;
            if (!_DicSearchDevicePtr.ContainsKey(device.Type) || !_DicSearchDevicePtr[device.Type].ContainsKey(device.Key)) { return false; }
            hDevice = _DicSearchDevicePtr[device.Type][device.Key];

            // Only the cache entry is dropped; no SDK call is made on the handle here. The next
            // DVR search therefore opens a new source unless a current handle exists for the key.
            _DicSearchDevicePtr[device.Type].Remove(device.Key);

            // An empty per-type dictionary is removed, so ContainsKey(device.Type) checks again
            // report no DVR search handles.
            if (_DicSearchDevicePtr[device.Type].Count <= 0)
            {
                _DicSearchDevicePtr.Remove(device.Type);
            }
            #endregion

            _ErrorHandling?.Invoke(string.Format("Close searching event source, device type:{0}", device.Type), new EventArgs());

            return true;
        }

        /// <summary>
        /// For DEVICE_HDD only, forgets the key in the open-source record under LUKE_HDD and in the
        /// shared handle cache, and drops inner dictionaries that become empty. No SDK call is
        /// made, so the next open of this key initialises a new source.
        /// </summary>
        internal static void ClearHddDeviceHandle(Device device)
        {
            if (device.Type != DeviceType.DEVICE_HDD) { return; }

            #region 清除開啟緩存
            if (_DicCurrentOpenSourcePtr.ContainsKey(ModalType.LUKE_HDD) && _DicCurrentOpenSourcePtr[ModalType.LUKE_HDD].ContainsKey(device.Key))
            {
                _DicCurrentOpenSourcePtr[ModalType.LUKE_HDD].Remove(device.Key);
                if (_DicCurrentOpenSourcePtr[ModalType.LUKE_HDD].Count == 0)
                {
                    _DicCurrentOpenSourcePtr.Remove(ModalType.LUKE_HDD);
                }
            }
            #endregion

            #region 清除 dictionary
            if (_DicSharedDevicePtr.ContainsKey(device.Type))
            {
                if (_DicSharedDevicePtr[device.Type].ContainsKey(device.Key)) { _DicSharedDevicePtr[device.Type].Remove(device.Key); }
                if (_DicSharedDevicePtr[device.Type].Count == 0) { _DicSharedDevicePtr.Remove(device.Type); }
            }
            #endregion
        }

        #region SDK 播放相關
        /// <summary>
        /// The render map is nested as type → view mode → device key → channel → render pointer.
        /// True when at least one channel of this device has an entry for this mode.
        /// </summary>
        internal static bool IsDeviceAnyCHCreateWindow(Device device, ViewType dwViewMode)
        {
            if (!IsDeviceValid(device) || dwViewMode == ViewType.NONE) { return false; }

            if (!_DicViewDeviceCHRenderPtr.ContainsKey(device.Type) || !_DicViewDeviceCHRenderPtr[device.Type].ContainsKey(dwViewMode) || !_DicViewDeviceCHRenderPtr[device.Type][dwViewMode].ContainsKey(device.Key))
            {
                return false;
            }
            return _DicViewDeviceCHRenderPtr[device.Type][dwViewMode][device.Key].Count > 0;
        }

        /// <summary>
        /// True only when the device's CurrentChannel has an entry for this mode.
        /// </summary>
        internal static bool IsDeviceCurrentCHCreateWindow(Device device, ViewType dwViewMode)
        {
            if (!IsDeviceValid(device) || dwViewMode == ViewType.NONE) { return false; }

            if (!_DicViewDeviceCHRenderPtr.ContainsKey(device.Type) || !_DicViewDeviceCHRenderPtr[device.Type].ContainsKey(dwViewMode) || !_DicViewDeviceCHRenderPtr[device.Type][dwViewMode].ContainsKey(device.Key))
            {
                return false;
            }
            return _DicViewDeviceCHRenderPtr[device.Type][dwViewMode][device.Key].ContainsKey((int)device.CurrentChannel);
        }

        /// <summary>
        /// Compares the number of channel entries with an expected count: the enabled channels for
        /// LIVE_VIEW, and ChannelNum otherwise. For example, a device with 8 channels and 4 enabled
        /// counts as complete in live view after 4 entries. The test is equality, so a different
        /// count gives false.
        /// </summary>
        internal static bool IsDeviceAllCHCreateWindow(Device device, ViewType dwViewMode)
        {
            if (!IsDeviceValid(device) || dwViewMode == ViewType.NONE) { return false; }

            if (!_DicViewDeviceCHRenderPtr.ContainsKey(device.Type) || !_DicViewDeviceCHRenderPtr[device.Type].ContainsKey(dwViewMode) || !_DicViewDeviceCHRenderPtr[device.Type][dwViewMode].ContainsKey(device.Key))
            {
                return false;
            }

            if (dwViewMode == ViewType.LIVE_VIEW)
            {
                List<int> enabledList = GetDvrEnabledCHList(device);
                return _DicViewDeviceCHRenderPtr[device.Type][dwViewMode][device.Key].Count == enabledList.Count;//注意要設定啟用的頻道數量
            }
            else
            {
                return _DicViewDeviceCHRenderPtr[device.Type][dwViewMode][device.Key].Count == device.ChannelNum;
            }
        }

        /// <summary>
        /// Finds the parser stored by OpenDeviceView for the handle that GetDeviceHandle returns
        /// for this view mode. Gives null when that handle is Zero or has no parser.
        /// </summary>
        internal static MetadataParse GetMetadataParseForPlayerWindow(Device device, ViewType dwViewMode)
        {
            if (!IsDeviceValid(device) || dwViewMode == ViewType.NONE) { return null; }

            IntPtr hDevice = GetDeviceHandle(device, dwViewMode);
            if (hDevice == IntPtr.Zero || !_DicDeviceMetadata.ContainsKey(device.Type) || !_DicDeviceMetadata[device.Type].ContainsKey(hDevice)) { return null; }

            return _DicDeviceMetadata[device.Type][hDevice];
        }

        /// <summary>
        /// Gives the parser held by _MetadataCallback, or null when no callback object is set.
        /// </summary>
        internal static MetadataParse GetMetadataParseForOtherWindow()
        {
            if (_MetadataCallback != null) { return _MetadataCallback.MetadataParse; }
            return null;
        }

        /// <summary>
        /// 類似開啟影像播放
        /// </summary>
        /// <param name="device"></param>
        /// <param name="ocxHandle">取消瀏覽器接收不到滑鼠事件</param>
        /// <param name="dwViewMode"></param>
        /// <param name="lParameter1"></param>
        /// <returns></returns>
        internal static bool OpenDeviceView(Device device, IntPtr ocxHandle, ViewType dwViewMode, int lParameter1)
        {
            // Gets or opens a source handle, starts playback for a reused non-DVR handle when
            // needed, and registers callbacks and a metadata parser. It then creates a window for
            // the current channel inside ocxHandle and records it in the render map. Returns false
            // at the first failing SDK call, after reporting its code to _OpenSourceResultStatus.
            if (!IsDeviceValid(device) || dwViewMode == ViewType.NONE) { return false; }

            #region 設定該裝置共享資訊
            Dictionary<string, IntPtr> dicDeviceInfo;
            IntPtr hDevice = IntPtr.Zero;
            // DVR handles are kept per view mode, so live and playback views each get their own
            // source. Other types share one handle per key across every view and search.
            if (device.Type == DeviceType.DEVICE_DVR)
            {
                Dictionary<ViewType, Dictionary<string, IntPtr>> dicViewDeviceInfo;
                if (_DicViewDevicePtr.ContainsKey(device.Type))
                {
                    dicViewDeviceInfo = _DicViewDevicePtr[device.Type];
                }
                else//沒資料要建立
                {
                    dicViewDeviceInfo = new Dictionary<ViewType, Dictionary<string, IntPtr>>();
                    _DicViewDevicePtr.Add(device.Type, dicViewDeviceInfo);
                }

                if (dicViewDeviceInfo.ContainsKey(dwViewMode))
                {
                    dicDeviceInfo = dicViewDeviceInfo[dwViewMode];
                }
                else//沒資料要建立
                {
                    dicDeviceInfo = new Dictionary<string, IntPtr>();
                    dicViewDeviceInfo.Add(dwViewMode, dicDeviceInfo);
                }
            }
            else//不是實體DVR，就是一般共享裝置的版本
            {
                if (_DicSharedDevicePtr.ContainsKey(device.Type))
                {
                    dicDeviceInfo = _DicSharedDevicePtr[device.Type];
                }
                else
                {
                    dicDeviceInfo = new Dictionary<string, IntPtr>();
                    _DicSharedDevicePtr.Add(device.Type, dicDeviceInfo);
                }
            }


            if (dicDeviceInfo.ContainsKey(device.Key))
            {
                hDevice = dicDeviceInfo[device.Key];
            }
            else
            {
                // Zero placeholder; it is replaced only after both open calls have succeeded.
                dicDeviceInfo.Add(device.Key, IntPtr.Zero);//先取代該裝置用SDK存取id首碼
            }
            #endregion

            int resultCode = 0;

            //還沒有取得Device(SDK) handle
            if (hDevice == IntPtr.Zero)
            {
                // Runs InitShell before the first native initialisation call.
                InitShell();

                OPEN_DEVICE_PARAM_T stOpenParam = CreateDeviceParam(device);

                resultCode = SDKShell.SdkShellInitialSource(ref hDevice, device.Type, stOpenParam.dwModal, 0);

                if (resultCode < 0)
                {
                    string cbMsg = string.Format("Return Failed Method: {0} Return: {1}", "<#:4109> OpenDeviceView() - SdkShellInitialSource()", resultCode);
                    if (_ErrorHandling != null) { _ErrorHandling(cbMsg, new EventArgs()); }
                    if (_OpenSourceResultStatus != null) { _OpenSourceResultStatus(resultCode, new EventArgs()); }

                    // resultCode is negative here, so this always returns false.
                    return resultCode >= 0;
                }
                if (_ErrorHandling != null) { _ErrorHandling("SdkShellOpenSource() start", new EventArgs()); }

                #region 記錄 OpenSource Modal
                AddCurrentOpenSource(device, stOpenParam.dwModal, hDevice);
                #endregion 記錄 OpenSource Modal

                // lParameter1 is passed to the SDK with the view mode. For PLAY_VIEW, the log
                // below shows it as seconds added to Share.MinDt.
                resultCode = SDKShell.SdkShellOpenSource(hDevice, ref stOpenParam, dwViewMode, lParameter1);
                if (_ErrorHandling != null) { _ErrorHandling("SdkShellOpenSource() end", new EventArgs()); }

                if (resultCode < 0)
                {
                    string cbMsg = string.Format("Return Failed Method: {0} Return: {1}", "<#:4134> OpenDeviceView() - SdkShellOpenSource()", resultCode);

                    if (_ErrorHandling != null)
                    {
                        _ErrorHandling(cbMsg, new EventArgs());
                    }
                    if (_OpenSourceResultStatus != null) { _OpenSourceResultStatus(resultCode, new EventArgs()); }
                    return resultCode >= 0;
                }

                if (_ErrorHandling != null)
                {
                    string cbMsg = string.Format("Open source to {0} {1}, device type:{2}", dwViewMode, (dwViewMode == ViewType.PLAY_VIEW) ? ", time parameter:" + Share.MinDt.AddSeconds(lParameter1) : string.Empty, device.Type);
                    _ErrorHandling(cbMsg, new EventArgs());
                }

                // The placeholder is replaced with the real handle only after both native calls
                // have succeeded.
                dicDeviceInfo[device.Key] = hDevice;//更換存byte(整數)
            }
            else if (dwViewMode == ViewType.PLAY_VIEW)
            {

                // For a reused non-DVR handle with no PLAY_VIEW channel window yet, it seeks to
                // lParameter1 with _FragId and starts playing. The handle may have been opened
                // earlier without a play position, for example by OpenDeviceSearchEvent, which
                // uses the same shared cache.
                if (device.Type != DeviceType.DEVICE_DVR) //原先版本
                {
                    if (!_DicViewDeviceCHRenderPtr.ContainsKey(device.Type) || !_DicViewDeviceCHRenderPtr[device.Type].ContainsKey(dwViewMode) || !_DicViewDeviceCHRenderPtr[device.Type][dwViewMode].ContainsKey(device.Key) || _DicViewDeviceCHRenderPtr[device.Type][dwViewMode][device.Key].Count <= 0)
                    {
                        PlayTimeControl(device, ViewType.PLAY_VIEW, PlayTimeMode.SEEK_AND_PLAY, lParameter1, _FragId, false);
                        if (_ErrorHandling != null)
                        {
                            string cbMsg = string.Format("Open source to {0} at: {1}, time parameter:{2}, device type:{3}", dwViewMode, DateTime.Now, Share.ConvertToDateTime(lParameter1), device.Type);
                            _ErrorHandling(cbMsg, new EventArgs());
                        }
                    }
                }
            }

            #region 儲存該render 的callback 資訊
            // Registers the STATUS_VIDEO_TIME callback on every call, and creates one
            // MetadataParse per handle the first time that handle is seen.
            if (resultCode >= 0)
            {
                InvokeCallback(hDevice, CallbackType.STATUS_VIDEO_TIME);

                Dictionary<IntPtr, MetadataParse> dicMetadataParse;
                if (_DicDeviceMetadata.ContainsKey(device.Type))
                {
                    dicMetadataParse = _DicDeviceMetadata[device.Type];
                }
                else
                {
                    dicMetadataParse = new Dictionary<IntPtr, MetadataParse>();
                    _DicDeviceMetadata.Add(device.Type, dicMetadataParse);
                }
                if (!dicMetadataParse.ContainsKey(hDevice)) { dicMetadataParse.Add(hDevice, new MetadataParse()); }

            }
            #endregion 儲存該render 的callback 資訊

            #region 覆寫目前重新顯示但不需要回填VideoTime和LiveStatus
            // Each non-DVR, non-multi-file playback handle is added to _ResetMetadataDevicePtrList
            // at most once.
            if (dwViewMode == ViewType.PLAY_VIEW && !_ResetMetadataDevicePtrList.Contains(hDevice) && device.Type != DeviceType.DEVICE_DVR && device.Type != DeviceType.DEVICE_MULTI_FILE)
            {
                _ResetMetadataDevicePtrList.Add(hDevice);
            }
            #endregion 覆寫目前重新顯示但不需要回填VideoTime和LiveStatus
            #region 呼叫SdkShellCreateVideoWindow之前就設定 current device key

            // Only the first handle stored for a key is kept. A DVR opened later in another view
            // mode keeps the earlier handle as current, and that is the handle
            // OpenDeviceSearchEvent and SetResourceSaveMode will use.
            if (!_DicCurrentDevicePtr.ContainsKey(device.Key))
            {
                _DicCurrentDevicePtr.Add(device.Key, hDevice);
            }
            #endregion

            // 生成view render 播放視訊
            IntPtr pHRender = IntPtr.Zero;


            #region 界接 SDK
            // Every failure above has already returned, so this branch always runs.
            if (resultCode >= 0)
            {
                // Creates the render for the current channel as a child of ocxHandle and receives
                // its pointer through pHRender.
                resultCode = SDKShell.SdkShellCreateVideoWindow(ref pHRender, hDevice, device.CurrentChannel, ocxHandle);
                if (resultCode < 0)
                {
                    string cbMsg = string.Format("Return Failed Method: {0} Return: {1}", "<#:4213> OpenDeviceView() - SdkShellCreateVideoWindow()", resultCode);
                    if (_ErrorHandling != null) { _ErrorHandling(cbMsg, new EventArgs()); }
                    if (_OpenSourceResultStatus != null) { _OpenSourceResultStatus(resultCode, new EventArgs()); }
                    return resultCode >= 0;
                }
            }

            #region 記錄該CH有開啟SDK，embeded的render
            Dictionary<ViewType, Dictionary<string, Dictionary<int, IntPtr>>> dicDeviceHandle;
            if (_DicViewDeviceCHRenderPtr.ContainsKey(device.Type))
            {
                dicDeviceHandle = _DicViewDeviceCHRenderPtr[device.Type];
            }
            else//沒資料要建立
            {
                dicDeviceHandle = new Dictionary<ViewType, Dictionary<string, Dictionary<int, IntPtr>>>();
                _DicViewDeviceCHRenderPtr.Add(device.Type, dicDeviceHandle);
            }

            Dictionary<string, Dictionary<int, IntPtr>> dicViewModeDeviceHandle;
            if (dicDeviceHandle.ContainsKey(dwViewMode))
            {
                dicViewModeDeviceHandle = dicDeviceHandle[dwViewMode];
            }
            else//沒資料要建立
            {
                dicViewModeDeviceHandle = new Dictionary<string, Dictionary<int, IntPtr>>();
                dicDeviceHandle.Add(dwViewMode, dicViewModeDeviceHandle);
            }

            Dictionary<int, IntPtr> dicCHRenderPtr;
            if (dicViewModeDeviceHandle.ContainsKey(device.Key))
            {
                dicCHRenderPtr = dicViewModeDeviceHandle[device.Key];
            }
            else//沒資料要建立
            {
                dicCHRenderPtr = new Dictionary<int, IntPtr>();
                dicViewModeDeviceHandle.Add(device.Key, dicCHRenderPtr);
            }

            // An existing entry for the channel is left as it is. A new render pointer is recorded
            // only for a channel that has no entry yet.
            if (dicCHRenderPtr.ContainsKey((int)device.CurrentChannel))
            {
                pHRender = dicCHRenderPtr[(int)device.CurrentChannel];
            }
            else
            {
                dicCHRenderPtr.Add((int)device.CurrentChannel, pHRender);
            }
            #endregion 記錄該CH有開啟SDK，embeded的render
            // The smooth-playback setting from the global configuration is applied once every
            // expected channel has a window. For example, with 4 enabled live channels, this
            // happens when the fourth channel is opened.
            if (IsDeviceAllCHCreateWindow(device, dwViewMode))
            {
                // 设定这个影音视窗是否顺畅播放
                resultCode = SDKShell.SdkShellSetVideoSmooth(hDevice, Ui.Data.SetupConfigure.AllSetupConfigure.IsVideoSmooth);
                if (resultCode < 0)
                {
                    string cbMsg = string.Format("Return Failed Method: {0} Return: {1}", "<#:4233> OpenDeviceView() - SdkShellSetVideoSmooth()", resultCode);
                    if (_ErrorHandling != null) { _ErrorHandling(cbMsg, new EventArgs()); }
                    if (_OpenSourceResultStatus != null) { _OpenSourceResultStatus(resultCode, new EventArgs()); }
                    return resultCode >= 0;
                }
            }
            #endregion

            return resultCode >= 0;
        }

        /// <summary>
        /// Applies the save mode to the handle recorded as current for this key. Does nothing when
        /// no current handle exists.
        /// </summary>
        internal static void SetResourceSaveMode(Device device, RESOURCE_SAVE_T resource_save)
        {
            if (device == null) { return; }
            if (_DicCurrentDevicePtr.ContainsKey(device.Key))
            {
                IntPtr handle = _DicCurrentDevicePtr[device.Key];
                SdkShellSetSaveMode(handle, resource_save);
            }
        }
        #endregion SDK 播放相關

        #region 改進顯示更新畫面
        internal static void UpdateRender(int afterMillSecs)
        {
            // Delegates with isForceRedraw 0.
            UpdateRender(afterMillSecs, 0);
        }

        /// <summary>
        /// A delay of zero or less redraws at once and passes isForceRedraw on. Any positive delay
        /// starts a new DispatcherTimer on the calling thread's dispatcher, and every timed redraw
        /// passes 0. A delay of up to 500 ms gives one redraw after that delay. A longer delay
        /// switches to five redraws 500 ms apart. For example, 2000 gives redraws at about 500,
        /// 1000, 1500, 2000 and 2500 ms, and 10000 also ends at 2500.
        /// </summary>
        internal static void UpdateRender(int afterMillSecs, int isForceRedraw)
        {
            if (afterMillSecs <= 0)
            {
                SdkShellUpdateWindow(isForceRedraw);
                return;
            }
            // Used as milliseconds by the TimeSpan below.
            int spanMaxInSecond = 500;
            DispatcherTimer tmrPlayer = new DispatcherTimer();
            tmrPlayer.Tick += new System.EventHandler(UpdateRender_Tick);
            tmrPlayer.Interval = new TimeSpan(0, 0, 0, 0, afterMillSecs);
            if (afterMillSecs > spanMaxInSecond)
            {
                tmrPlayer.Interval = new TimeSpan(0, 0, 0, 0, spanMaxInSecond);
                // Tag 0 starts the tick counter that UpdateRender_Tick counts up to 5. A null Tag
                // marks a timer that ticks only once.
                tmrPlayer.Tag = 0;
            }
            tmrPlayer.Start();
        }

        /// <summary>
        /// Each call to UpdateRender has its own timer, so several pending redraw schedules run
        /// independently of each other.
        /// </summary>
        private static void UpdateRender_Tick(object sender, EventArgs e)
        {
            DispatcherTimer tmr = sender as DispatcherTimer;
            if (tmr == null) { return; }
            if (tmr.Tag == null)
            {
                tmr.IsEnabled = false;
                tmr.Stop();
            }
            else if (tmr.Tag is int)
            {
                // The counter goes up by one per tick, and the timer stops on the tick that brings
                // it to 5, which is the fifth tick.
                int count = (int)tmr.Tag;
                tmr.Tag = count + 1;
                if (count + 1 >= 5)
                {
                    tmr.IsEnabled = false;
                    tmr.Stop();
                }
            }
            // A redraw happens on every tick, including the tick that stops the timer.
            SDKShell.SdkShellUpdateWindow(0);
        }
        #endregion 改進顯示更新畫面
    }
}
