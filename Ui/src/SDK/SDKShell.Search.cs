/*
 * Wraps the native SDK's search calls so callers get managed lists of diskmap (recording-status)
 * entries and GPS points for a device and time range. Native source handles are cached in static
 * dictionaries, keyed by device type and then device key. DVR devices keep separate diskmap and
 * GPS dictionaries, and every other device type shares `_DicSharedDevicePtr`. An open call reuses
 * a cached handle or initialises and opens a new one, runs the search, and copies the results out
 * of unmanaged memory. The Stop methods put a handle on a stop list that those copy loops check.
 * Multi-file devices get placeholder entries at once, and a background pass fills them in later by
 * searching each child file through the same method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using DataLayer.Entities;

namespace Ui.SDK
{
    public partial class SDKShell
    {        
        #region Wrapper Methods

        /// <summary>
        /// Returns diskmap entries for the range. For a multi-file device it returns padding
        /// placeholders straight away and can start the background aggregation. For any other
        /// device it finds or opens a native source and copies out each item the SDK reports. Every
        /// failure path returns the list built so far (often empty) instead of throwing.
        /// </summary>
        internal static List<DISKMAP_T_P2> OpenDeviceSearchDiskmap(Device device, DateTime startTime, DateTime endTime, DiskmapScale dwScaleType, AsyncDiskmapCallback async, int totalOfStep, int indexOfStep)
        {
            List<DISKMAP_T_P2> diskmapList = new List<DISKMAP_T_P2>();
            // An invalid device gets an empty list, and no dictionary or native state is touched.
            if (!IsDeviceValid(device))
            {
                return diskmapList;
            }

            Dictionary<string, IntPtr> dicDevicePtr;
            // DVR diskmap handles live in their own per-type dictionary, which is created the
            // first time it is needed.
            if (device.Type == DeviceType.DEVICE_DVR)
            {
                if (_DicSearchDevicePtr.ContainsKey(device.Type))
                {
                    dicDevicePtr = _DicSearchDevicePtr[device.Type];
                }
                else
                {
                    dicDevicePtr = new Dictionary<string, IntPtr>();
                    _DicSearchDevicePtr.Add(device.Type, dicDevicePtr);
                }
            }
            else if (device.Type == DeviceType.DEVICE_MULTI_FILE)
            {
                // This flag makes open failures go to `_FailedDeviceList` instead of raising the
                // source status. It also keeps the background wait loop in
                // `OpenMultiFileSearchDiskmap` alive.
                _IsMultiFileSource = true;
                List<DateTime> timeList = new List<DateTime>();
                // The keys are the child-file dates. The dictionary is a `SortedDictionary` (see
                // the aggregation method), so they come in ascending order.
                List<DateTime> dateList = new List<DateTime>(device.MultiFile.DicMultiFileChildList.Keys);
                foreach (DateTime date in dateList)
                {
                    DateTime startDateTime = DateTime.MinValue;
                    DateTime endDateTime = DateTime.MinValue;
                    // Each branch widens the requested range to whole periods of the scale and
                    // computes the bucket that holds the current child date. Example for HOUR:
                    // start 10:25 becomes 10:00, and end 13:40 becomes 13:59:59. Recomputing
                    // `startTime`/`endTime` on later iterations changes nothing, because they are
                    // already aligned. With any other scale value, both bucket bounds stay at
                    // `DateTime.MinValue`.
                    if (dwScaleType == DiskmapScale.YEAR)
                    {
                        startTime = new DateTime(startTime.Year, 1, 01);
                        endTime = new DateTime(endTime.Year + 1, 1, 01).AddSeconds(-1);

                        startDateTime = new DateTime(date.Year, 1, 1);
                        endDateTime = new DateTime(date.Year + 1, 1, 1).AddSeconds(-1);
                    }
                    else if (dwScaleType == DiskmapScale.MONTH)
                    {
                        startTime = new DateTime(startTime.Year, startTime.Month, 01);
                        endTime = new DateTime(endTime.Year, endTime.Month, 1).AddMonths(1).AddSeconds(-1);

                        startDateTime = new DateTime(date.Year, date.Month, 1);
                        endDateTime = new DateTime(date.Year, date.Month, 1).AddMonths(1).AddSeconds(-1);
                    }
                    else if (dwScaleType == DiskmapScale.DAY)
                    {
                        startTime = startTime.Date;
                        endTime = endTime.Date.AddDays(1).AddSeconds(-1);

                        startDateTime = date.Date;
                        endDateTime = date.Date.AddDays(1).AddSeconds(-1);
                    }
                    else if (dwScaleType == DiskmapScale.HOUR)
                    {
                        startTime = startTime.Date.AddHours(startTime.Hour);
                        endTime = endTime.Date.AddHours(endTime.Hour + 1).AddSeconds(-1);

                        startDateTime = date.Date.AddHours(date.Hour);
                        endDateTime = date.Date.AddHours(date.Hour + 1).AddSeconds(-1);
                    }

                    // `timeList` removes duplicate buckets, so two child dates in the same hour
                    // yield a single placeholder. Dates outside the widened range are skipped.
                    if (!timeList.Contains(startDateTime) && ((date >= startTime) && (date <= endTime)))
                    {
                        var diskmap = new DISKMAP_T_P2();
                        diskmap.nScaleType = (int)dwScaleType;
                        // The placeholder carries the padding status. Real statuses reach the
                        // caller only through the async callback.
                        diskmap.uiRecordStatus = (uint)RECORD_STATUS_T_P2.RECORD_STATUS_PADDING_SPACE;
                        diskmap.nStartTime = Share.ConvertToTimeStamp(startDateTime);
                        diskmap.nEndTime = Share.ConvertToTimeStamp(endDateTime);
                        diskmapList.Add(diskmap);

                        timeList.Add(startDateTime);
                    }
                }

                // Without a callback, only placeholders are produced. With one,
                // `_ResumeOtherSearch` is reset, so the background pass waits until
                // `ResumeMultiFileOtherSearch` is called. It then receives the widened range on a
                // thread-pool thread through the delegate's `BeginInvoke`.
                if (async != null)
                {
                    _ResumeOtherSearch = false;
                    AsyncOpenMultiFileSearchDiskmap openAsync = new AsyncOpenMultiFileSearchDiskmap(OpenMultiFileSearchDiskmap);
                    openAsync.BeginInvoke(device, startTime, endTime, dwScaleType, async, null, null);
                }

                return diskmapList;
            }
            else
            {
                // Non-DVR sources share one dictionary with the GPS search. A file opened by one
                // search is reused by the other, and its handle is found by both Stop methods.
                if (!_DicSharedDevicePtr.ContainsKey(device.Type))
                {
                    _DicSharedDevicePtr.Add(device.Type, new Dictionary<string, IntPtr>());
                }
                dicDevicePtr = _DicSharedDevicePtr[device.Type];
            }

            IntPtr hPtr = IntPtr.Zero;
            // A missing key is added with a zero handle. If opening then fails, the key keeps that
            // zero value, and the next call tries to open the source again.
            if (dicDevicePtr.ContainsKey(device.Key))
            {
                hPtr = dicDevicePtr[device.Key];
            }
            else
            {
                dicDevicePtr.Add(device.Key, IntPtr.Zero);
            }

            // For a DVR, a handle in `_DicCurrentDevicePtr` takes precedence over the cached
            // search handle and is copied into the search dictionary. This skips the open step
            // below.
            if (device.Type == DeviceType.DEVICE_DVR && _DicCurrentDevicePtr.ContainsKey(device.Key))
            {
                hPtr = _DicCurrentDevicePtr[device.Key];
                dicDevicePtr[device.Key] = hPtr;
            }

            int ret = 0;
            if (hPtr == IntPtr.Zero)
            {
                // Shell initialisation runs before a new source is created. `CreateDeviceParam`
                // supplies the modal used by both the init and open calls.
                InitShell();
                OPEN_DEVICE_PARAM_T openParam = CreateDeviceParam(device);

                try
                {
                    ret = SdkShellInitialSource(ref hPtr, device.Type, openParam.dwModal, 0);
                    if (ret < 0)
                    {
                        string debugMessage = string.Format("Return Failed Method: {0} Return: {1}",
                            "<#:2919> OpenDeviceSearchDiskmap() - SdkShellInitialSource()", ret);
                        if (_ErrorHandling != null)
                        {
                            _ErrorHandling(debugMessage, new EventArgs());
                        }

                        // After a failed init, the partly created source is released, except when
                        // the error is `ERROR_NOT_INITIALIZED`. Either way the empty list is
                        // returned.
                        if (ret != (int) SdkError.ERROR_NOT_INITIALIZED)
                        {
                            SdkShellReleaseSource(hPtr);
                        }
                        return diskmapList;
                    }
                }
                catch (Exception ex)
                {
                    string debugMessage = string.Format("Exception Method: {0} ExMsg: {1}",
                        "<#:2934> OpenDeviceSearchDiskmap() - SdkShellInitialSource()", ex.Message);
                    if (_ErrorHandling != null)
                    {
                        _ErrorHandling(debugMessage, new EventArgs());
                    }
                }

                if (_ErrorHandling != null) { _ErrorHandling("OpenDeviceSearchDiskmap() - SdkShellOpenSource() start", new EventArgs()); }
                // The handle is registered as a current open source before the open call, so the
                // registration happens whether or not the open succeeds.
                AddCurrentOpenSource(device, openParam.dwModal, hPtr);
                ret = SdkShellOpenSource(hPtr, ref openParam, ViewType.SEARCH, 0);
                if (_ErrorHandling != null) { _ErrorHandling("OpenDeviceSearchDiskmap() - SdkShellOpenSource() end", new EventArgs()); }
                if (ret < 0)
                {
                    // Child keys that fail to open during a multi-file session are remembered, and
                    // the background pass skips them.
                    if (_IsMultiFileSource && !_FailedDeviceList.Contains(device.Key)) { _FailedDeviceList.Add(device.Key); }

                    string debugMessage = string.Format("Return Failed Method: {0} Return: {1}",
                        "<#:2958> OpenDeviceSearchDiskmap() - SdkShellOpenSource()", ret);
                    if (_ErrorHandling != null)
                    {
                        _ErrorHandling(debugMessage, new EventArgs());
                    }

                    // The status event fires only on the first failure, because
                    // `_IsDeviceSourceValid` is cleared here. Child files of a multi-file device
                    // never raise it.
                    if (_IsDeviceSourceValid && !_IsMultiFileSource)
                    {
                        _IsDeviceSourceValid = false;

                        if (_OpenSourceResultStatus != null)
                        {
                            _OpenSourceResultStatus(ret, new EventArgs());
                        }
                    }
                    return diskmapList;
                }

                if (_ErrorHandling != null)
                {
                    string debugMsg = "Open source to search diskmap, device type:" + device.Type + ", device key:" + device.Key;
                    _ErrorHandling(debugMsg, new EventArgs());
                }
                // The real handle is cached only after a successful open.
                dicDevicePtr[device.Key] = hPtr;
            }

            // At this point `ret` is either 0, from a cached handle, or the non-negative result of
            // the open call.
            if (ret >= 0)
            {
                try
                {
                    // Archives the SDK system log into the temp folder. An exception here is only
                    // reported and does not stop the search.
                    SdkShellArchiveSyslog(hPtr, Share.GetTempPath() + "systemlog.log");
                }
                catch (Exception ex)
                {
                    if (_ErrorHandling != null)
                    {
                        string errorMsg = "SdkShellArchiveSyslog() Exception:" + ex.Message;
                        _ErrorHandling(errorMsg, new EventArgs());
                    }
                }

                // Passes the handle and the caller's step position (`totalOfStep`/`indexOfStep`)
                // to the callback registration for diskmap status.
                InvokeCallback(hPtr, CallbackType.STATUS_DISKMAP, totalOfStep, indexOfStep);

                // Converts the range with the shared timestamp helper. Only the multi-file branch
                // widens the range, so here it is the caller's range unless this is a recursive
                // child call.
                int beginTime = Share.ConvertToTimeStamp(startTime);
                int finishTime = Share.ConvertToTimeStamp(endTime);

                if (_ErrorHandling != null) { _ErrorHandling("OpenDeviceSearchDiskmap() - SdkShellSearchDiskmap() start", new EventArgs()); }
                ret = SdkShellSearchDiskmap(hPtr, beginTime, finishTime, dwScaleType);
                if (_ErrorHandling != null) { _ErrorHandling("OpenDeviceSearchDiskmap() - SdkShellSearchDiskmap() end", new EventArgs()); }

                // Any negative result is logged, but only `ERROR_SDK_DISKMAP_NO_CHANGED` stops the
                // method before items are read.
                if (ret < 0)
                {
                    string debugMessage = string.Format("Return Failed Method: {0} Return: {1}",
                        "<#:3019> OpenDeviceSearchDiskmap() - SdkShellSearchDiskmap()", ret);
                    if (_ErrorHandling != null)
                    {
                        _ErrorHandling(debugMessage, new EventArgs());
                    }
                }

                // "No change" is passed on through the source status event, and no items are read.
                if (ret == (int)SdkError.ERROR_SDK_DISKMAP_NO_CHANGED)
                {
                    if (_OpenSourceResultStatus != null)
                    {
                        _OpenSourceResultStatus(ret, new EventArgs());
                    }
                    return diskmapList;
                }

                // Waits 200 ms before asking the SDK how many diskmap items the search produced.
                Thread.Sleep(200);
                int diskmapListCount = SdkShellGetDiskmapCount(hPtr);
                if (diskmapListCount > 0)
                {
                    for (int i = 0; i < diskmapListCount; i++)
                    {
                        // A stop request is checked before each item. Removing the handle from the
                        // list consumes the request, and the items read so far are still returned.
                        if (_StopSearchDiskmapDevicePtrList.Contains(hPtr))
                        {
                            _StopSearchDiskmapDevicePtrList.Remove(hPtr);
                            break;
                        }
                        
                        IntPtr resultType = IntPtr.Zero;
                        // Each item gets its own unmanaged buffer the size of one struct. The
                        // buffer is freed as soon as its contents are marshalled into a managed
                        // copy.
                        IntPtr resultItemPointer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DISKMAP_T_P2)));
                        SdkShellGetDiskmapItem(hPtr, i, ref resultType, resultItemPointer);
                        DISKMAP_T_P2 diskmap = (DISKMAP_T_P2)Marshal.PtrToStructure(resultItemPointer, typeof(DISKMAP_T_P2));
                        Marshal.FreeHGlobal(resultItemPointer);

                        diskmapList.Add(diskmap);
                    }
                }

                // A single file searched as a child of a multi-file device is closed and removed
                // from the shared cache after each query, so the next bucket opens it again.
                if (_IsMultiFileSource && device.Type == DeviceType.DEVICE_FILE)
                {
                    CloseShellSource(hPtr, ModalType.LUKE_IMAGE);
                    if (_DicSharedDevicePtr.ContainsKey(device.Type))
                    {
                        _DicSharedDevicePtr[device.Type].Remove(device.Key);
                    }
                }
            }
            else
            {
                if (_ErrorHandling != null)
                {
                    string debugErrorMsg = "<#:3109> OpenDeviceSearchDiskmap failed";
                    _ErrorHandling(debugErrorMsg, new EventArgs());
                }
            }
            return diskmapList; 
        }

        /// <summary>
        /// Releases the wait loop at the start of `OpenMultiFileSearchDiskmap`, letting the pending
        /// background aggregation proceed.
        /// </summary>
        internal static void ResumeMultiFileOtherSearch()
        {
            _ResumeOtherSearch = true;
        }

        /// <summary>
        /// Runs on a background thread. It waits to be released and cancels any aggregation still
        /// running. It then searches every child file of each date bucket synchronously and
        /// combines their statuses into one entry per date key. It calls the callback once, at the
        /// end.
        /// </summary>
        private static void OpenMultiFileSearchDiskmap(Device device, DateTime startTime, DateTime endTime,
            DiskmapScale dwScaleType, AsyncDiskmapCallback async)
        {
            if (!IsDeviceValid(device))
            {
                return;
            }

            // Polls every 10 ms. If the multi-file flag is cleared while waiting, it gives up and
            // marks no aggregation as running.
            while (!_ResumeOtherSearch)//Waiting Child Device Search Diskmap.
            {
                if (!_IsMultiFileSource)
                {
                    _IsStartMultiFileSearchDiskmap = false;
                    return;
                }
                Thread.Sleep(10);
            }

            // Hand-off with an earlier run: the stop flag makes that run break out of its loops
            // and clear `_IsStartMultiFileSearchDiskmap`, and only then does this run start.
            if (_IsStartMultiFileSearchDiskmap)
            {
                _IsStopMultiFilePreviousSearchDiskmap = true;
                while (_IsStartMultiFileSearchDiskmap)
                {
                    Thread.Sleep(100);
                }
            }

            _IsStartMultiFileSearchDiskmap = true;
            _IsStopMultiFilePreviousSearchDiskmap = false;

            List<DISKMAP_T_P2> diskmapList = new List<DISKMAP_T_P2>();
            SortedDictionary<DateTime, Dictionary<string, MultiFileChild>> dicMultiFileChildList =
                device.MultiFile.DicMultiFileChildList;
            // Produces one entry per date key and does not remove duplicates the way the
            // placeholder list does. Two keys in the same hour therefore yield two entries.
            foreach (DateTime date in dicMultiFileChildList.Keys)
            {
                if (_IsStopMultiFilePreviousSearchDiskmap)
                {
                    break;
                }

                Dictionary<string, MultiFileChild> dicDevice = dicMultiFileChildList[date];
                // Keys outside the range, which is already widened by the caller, are skipped, and
                // so are keys whose child map is null.
                if (date < startTime || date > endTime || dicDevice == null)
                {
                    continue;
                }

                DateTime startDateTime = DateTime.MinValue;
                DateTime endDateTime = DateTime.MinValue;
                if (dwScaleType == DiskmapScale.YEAR)
                {
                    startDateTime = new DateTime(date.Year, 1, 1);
                    endDateTime = new DateTime(date.Year + 1, 1, 1).AddSeconds(-1);
                }
                else if (dwScaleType == DiskmapScale.MONTH)
                {
                    startDateTime = new DateTime(date.Year, date.Month, 1);
                    endDateTime = new DateTime(date.Year, date.Month, 1).AddMonths(1).AddSeconds(-1);
                }
                else if (dwScaleType == DiskmapScale.DAY)
                {
                    startDateTime = date.Date;
                    endDateTime = date.Date.AddDays(1).AddSeconds(-1);
                }
                else if (dwScaleType == DiskmapScale.HOUR)
                {
                    startDateTime = date.Date.AddHours(date.Hour);
                    endDateTime = date.Date.AddHours(date.Hour + 1).AddSeconds(-1);
                }

                // Clamps the bucket to the requested range, so an entry never reaches past the
                // range the caller asked for.
                if (startTime > startDateTime)
                {
                    startDateTime = startTime;
                }
                if (endTime < endDateTime)
                {
                    endDateTime = endTime;
                }

                DISKMAP_T_P2 diskmap = new DISKMAP_T_P2();
                // The status starts at 0 and stays 0 unless a child reports event, motion or
                // filler.
                diskmap.uiRecordStatus = 0;
                diskmap.nScaleType = (int)dwScaleType;
                diskmap.nStartTime = Share.ConvertToTimeStamp(startDateTime);
                diskmap.nEndTime = Share.ConvertToTimeStamp(endDateTime);

                foreach (string deviceKey in dicDevice.Keys)
                {
                    if (_IsStopMultiFilePreviousSearchDiskmap)
                    {
                        break;
                    }
                    if (_FailedDeviceList.Contains(deviceKey)) { continue; }

                    Device deviceTemp = Share.CreateLocalFileDevice(deviceKey);
                    // The recursive call passes no callback, so the child takes the single-source
                    // path and is closed again at the end of that call.
                    List<DISKMAP_T_P2> dayDiskmapList = OpenDeviceSearchDiskmap(deviceTemp, startDateTime, endDateTime, dwScaleType, null, 1, 0);

                    int count = dayDiskmapList.Count;
                    // Walks the child's entries backwards. Event or motion overwrites the status
                    // and the scan continues, while filler overwrites it and stops. Trace for
                    // [MOTION, FILLER, EVENT]: EVENT is set, then FILLER is set and the scan
                    // breaks, so the result is FILLER. For [EVENT, MOTION] the result is EVENT.
                    // Any other status leaves the value unchanged.
                    for (int i = count - 1; i >= 0; i--)
                    {
                        if (_IsStopMultiFilePreviousSearchDiskmap)
                        {
                            break;
                        }

                        var diskmapTemp = dayDiskmapList[i];
                        if (diskmapTemp.uiRecordStatus == (uint) RECORD_STATUS_T_P2.RECORD_STATUS_EVENT ||
                            diskmapTemp.uiRecordStatus == (uint) RECORD_STATUS_T_P2.RECORD_STATUS_MOTION)
                        {
                            diskmap.uiRecordStatus = diskmapTemp.uiRecordStatus;
                        }
                        else if (diskmapTemp.uiRecordStatus == (uint) RECORD_STATUS_T_P2.RECORD_STATUS_FILLER)
                        {
                            diskmap.uiRecordStatus = diskmapTemp.uiRecordStatus;
                            break;
                        }
                    }

                    // Filler is final for this bucket, so the remaining child files are not
                    // searched.
                    if (diskmap.uiRecordStatus == (uint)RECORD_STATUS_T_P2.RECORD_STATUS_FILLER)
                    {
                        break;
                    }
                }
                
                // The entry is added even when a stop interrupted the child loop. In that case the
                // callback below is skipped, so it never reaches the caller.
                diskmapList.Add(diskmap);
            }

            // After a 500 ms pause, results are delivered only if no newer run has asked this one
            // to stop. Clearing the running flag releases any run waiting at the hand-off.
            Thread.Sleep(500);
            if (!_IsStopMultiFilePreviousSearchDiskmap && async != null)
            {
                async(startTime, false, diskmapList);
            }
            _IsStartMultiFileSearchDiskmap = false;
        }

        /// <summary>
        /// Looks the handle up in the same dictionary the open path used and asks the SDK to stop.
        /// It then flags the handle for the diskmap copy loop. It returns false only for an invalid
        /// device or an unknown key, and true even when the native stop fails.
        /// </summary>
        internal static bool StopDeviceSearchDiskmap(Device device)
        {
            if (!IsDeviceValid(device))
            {
                return false;
            }

            IntPtr hPtr;
            if (device.Type == DeviceType.DEVICE_DVR)
            {
                if (!_DicSearchDevicePtr.ContainsKey(device.Type) || !_DicSearchDevicePtr[device.Type].ContainsKey(device.Key))
                {
                    return false;
                }
                hPtr = _DicSearchDevicePtr[device.Type][device.Key];
            }
            else
            {
                if (!_DicSharedDevicePtr.ContainsKey(device.Type) || !_DicSharedDevicePtr[device.Type].ContainsKey(device.Key))
                {
                    return false;
                }
                hPtr = _DicSharedDevicePtr[device.Type][device.Key];
            }

            int ret = SdkShellStopSearchDiskmap(hPtr);
            if (ret < 0)
            {
                string debugMessage = string.Format("Return Failed Method: {0} Return: {1}",
                "<#:3288> StopDeviceSearchDiskmap() - SdkShellStopSearchDiskmap()", ret);
                if (_ErrorHandling != null)
                {
                    _ErrorHandling(debugMessage, new EventArgs());
                }
            }
            
            if (_ErrorHandling != null) { _ErrorHandling("Cancel searching diskmap source, device type:" + device.Type, new EventArgs()); }
            
            // The flag is added once and removed only by a copy loop that sees it. A stop issued
            // when no copy is running therefore ends the next diskmap copy on that handle at its
            // first item.
            if (!_StopSearchDiskmapDevicePtrList.Contains(hPtr))
            {
                _StopSearchDiskmapDevicePtrList.Add(hPtr);
            }

            return true;
        }

        /// <summary>
        /// Non-DVR sources are left alone and reported as closed. For a DVR, the cached handle
        /// entry is dropped, and the type map too once it is empty. The next search then opens a
        /// source again or takes it from `_DicCurrentDevicePtr`.
        /// </summary>
        internal static bool CloseDeviceSearchDiskmap(Device device)
        {
            if (!IsDeviceValid(device))
            {
                return false;
            }

            if (device.Type != DeviceType.DEVICE_DVR)
            {
                return true;
            }
            else
            {
                if (!_DicSearchDevicePtr.ContainsKey(device.Type) || !_DicSearchDevicePtr[device.Type].ContainsKey(device.Key))
                {
                    return false;
                }

                _DicSearchDevicePtr[device.Type].Remove(device.Key);
                if (_DicSearchDevicePtr[device.Type].Count <= 0)
                {
                    _DicSearchDevicePtr.Remove(device.Type);
                }
            }
            if (_ErrorHandling != null) { _ErrorHandling("Close searching diskmap source, device type:" + device.Type, new EventArgs()); }
            
            return true;
        }

        /// <summary>
        /// Same open-or-reuse pattern as the diskmap search, with DVR handles in
        /// `_DicGpsDevicePtr`. Multi-file devices always get an empty list. Points are copied out
        /// in batches.
        /// </summary>
        internal static List<GPS_T_P2> OpenDeviceSearchGps(Device device, DateTime startTime, DateTime endTime, uint fragId)
        {
            List<GPS_T_P2> gpsList = new List<GPS_T_P2>();
            if (!IsDeviceValid(device))
            {
                return gpsList;
            }

            Dictionary<string, IntPtr> dicDevicePtr;
            if (device.Type == DeviceType.DEVICE_DVR)
            {
                if (_DicGpsDevicePtr.ContainsKey(device.Type))
                {
                    dicDevicePtr = _DicGpsDevicePtr[device.Type];
                }
                else
                {
                    dicDevicePtr = new Dictionary<string, IntPtr>();
                    _DicGpsDevicePtr.Add(device.Type, dicDevicePtr);
                }
            }
            else if (device.Type == DeviceType.DEVICE_MULTI_FILE)
            {
                return gpsList;
            }
            else
            {
                if (!_DicSharedDevicePtr.ContainsKey(device.Type))
                {
                    _DicSharedDevicePtr.Add(device.Type, new Dictionary<string, IntPtr>());
                }
                dicDevicePtr = _DicSharedDevicePtr[device.Type];
            }

            IntPtr hPtr = IntPtr.Zero;
            if (dicDevicePtr.ContainsKey(device.Key))
            {
                hPtr = dicDevicePtr[device.Key];
            }
            else
            {
                dicDevicePtr.Add(device.Key, IntPtr.Zero);
            }

            int ret = 0;
            if (hPtr == IntPtr.Zero)
            {
                InitShell();
                OPEN_DEVICE_PARAM_T openParam = CreateDeviceParam(device);
                // An init failure here is only logged, and the open step still runs.
                ret = SdkShellInitialSource(ref hPtr, device.Type, openParam.dwModal, 0);
                if (ret < 0)
                {
                    string debugMessage = string.Format("Return Failed Method: {0} Return: {1}",
                        "<#:3404> OpenDeviceSearchGps() - SdkShellInitialSource()", ret);
                    if (_ErrorHandling != null)
                    {
                        _ErrorHandling(debugMessage, new EventArgs());
                    }
                }

                if (_ErrorHandling != null) { _ErrorHandling("OpenDeviceSearchGps() - SdkShellOpenSource() start", new EventArgs()); }
                AddCurrentOpenSource(device, openParam.dwModal, hPtr);
                ret = SdkShellOpenSource(hPtr, ref openParam, ViewType.SEARCH, 0);
                if (_ErrorHandling != null) { _ErrorHandling("OpenDeviceSearchGps() - SdkShellOpenSource() end", new EventArgs()); }
                if (ret < 0)
                {
                    string debugMessage = string.Format("Return Failed Method: {0} Return: {1}",
                        "<#:3429> OpenDeviceSearchGps() - SdkShellOpenSource()", ret);
                    if (_ErrorHandling != null)
                    {
                        _ErrorHandling(debugMessage, new EventArgs());
                    }
                    return gpsList;
                }
                // As with the diskmap search, the handle is cached only after a successful open.
                // On failure the key keeps its zero placeholder.
                dicDevicePtr[device.Key] = hPtr;
            }

            if (ret >= 0)
            {
                int beginTime = Share.ConvertToTimeStamp(startTime);
                int finishTime = Share.ConvertToTimeStamp(endTime);

                ret = SdkShellSearchGps(hPtr, beginTime, finishTime, fragId);
                if (ret < 0)
                {
                    string debugMessage = string.Format("Return Failed Method: {0} Return: {1}",
                        "<#:3463> OpenDeviceSearchGps() - SdkShellSearchGps()", ret);
                    if (_ErrorHandling != null)
                    {
                        _ErrorHandling(debugMessage, new EventArgs());
                    }
                }

                // Waits 200 ms before asking the SDK how many GPS points the search produced.
                Thread.Sleep(200);
                int gpsListCount = SdkShellGetGpsCount(hPtr);
                if (gpsListCount > 0)
                {
                    int itemCount = 0;
                    int step = 0;
                    int resultSize = Marshal.SizeOf(typeof(GPS_T_P2));
                    int start = 0;

                    // Copies the points in batches of at most 1000, asking for the inclusive index
                    // range `start..start+step-1`. Example: 2500 points give requests 0–999,
                    // 1000–1999 and 2000–2499. Each step moves forward by the `itemCount` actually
                    // returned, not by the requested step.
                    while (gpsListCount > 0)
                    {
                        step = gpsListCount > 1000 ? 1000 : gpsListCount;
                        // A stop request is checked once per batch, not once per point. It is
                        // consumed the same way as in the diskmap loop.
                        if (_StopSearchGpsDevicePtrList.Contains(hPtr))
                        {
                            _StopSearchGpsDevicePtrList.Remove(hPtr);
                            break;
                        }
                        
                        IntPtr resultType = IntPtr.Zero;
                        // The buffer holds `step` structs laid out back to back. Point `j` is read
                        // at byte offset `resultSize * j`.
                        IntPtr resultItemPointer = Marshal.AllocHGlobal(resultSize * step);
                        SdkShellGetGpsItem(hPtr, start, start + step - 1, out itemCount, ref resultType, resultItemPointer);
                        for (int j = 0; j < itemCount; j++)
                        {
                            GPS_T_P2 gps = (GPS_T_P2)Marshal.PtrToStructure(new IntPtr(resultItemPointer.ToInt64() + (long)resultSize * j), typeof(GPS_T_P2));
                            gpsList.Add(gps);
                        }
                        Marshal.FreeHGlobal(resultItemPointer);
                        gpsListCount -= itemCount;
                        start += itemCount;
                    }
                }
            }
            return gpsList;           
        }

        /// <summary>
        /// Looks the handle up the same way as `OpenDeviceSearchGps`, calls the native stop and
        /// flags the handle for the GPS batch loop. It returns true whenever a cached entry exists,
        /// whatever the native call returns.
        /// </summary>
        internal static bool StopDeviceSearchGps(Device device)
        {
            if (!IsDeviceValid(device))
            {
                return false;
            }

            IntPtr hPtr;
            if (device.Type == DeviceType.DEVICE_DVR)
            {
                if (!_DicGpsDevicePtr.ContainsKey(device.Type) || !_DicGpsDevicePtr[device.Type].ContainsKey(device.Key))
                {
                    return false;
                }
                hPtr = _DicGpsDevicePtr[device.Type][device.Key];
            }
            else
            {
                if (!_DicSharedDevicePtr.ContainsKey(device.Type) || !_DicSharedDevicePtr[device.Type].ContainsKey(device.Key))
                {
                    return false;
                }
                hPtr = _DicSharedDevicePtr[device.Type][device.Key];
            }

            int ret = SdkShellStopSearchDiskmap(hPtr);
            if (ret < 0)
            {
                string debugMessage = string.Format("Return Failed Method: {0} Return: {1}",
                   "<#:3567> StopDeviceSearchGps() - SdkShellStopSearchDiskmap()", ret);
                if (_ErrorHandling != null)
                {
                    _ErrorHandling(debugMessage, new EventArgs());
                }
            }
            if (!_StopSearchGpsDevicePtrList.Contains(hPtr))
            {
                _StopSearchGpsDevicePtrList.Add(hPtr);
            }

            return true;
        }

        /// <summary>
        /// Non-DVR sources stay open in the shared cache and are reported as closed. For a DVR, the
        /// GPS handle is removed from its dictionary and then closed with the device's modal.
        /// </summary>
        internal static bool CloseDeviceSearchGps(Device device)
        {
            if (!IsDeviceValid(device))
            {
                return false;
            }

            if (device.Type != DeviceType.DEVICE_DVR)
            {
                return true;
            }
            else
            {
                if (!_DicGpsDevicePtr.ContainsKey(device.Type) || !_DicGpsDevicePtr[device.Type].ContainsKey(device.Key))
                {
                    return false;
                }

                IntPtr hPtr = _DicGpsDevicePtr[device.Type][device.Key];
                _DicGpsDevicePtr[device.Type].Remove(device.Key);
                if (_DicGpsDevicePtr[device.Type].Count <= 0)
                {
                    _DicGpsDevicePtr.Remove(device.Type);
                }
                CloseShellSource(hPtr, GetDeviceModal(device));
            }
            if (_ErrorHandling != null) { _ErrorHandling("Close searching gps source at: " + DateTime.Now + ", device type:" + device.Type, new EventArgs()); }

            return true;
        }

        /// <summary>
        /// Convenience overload that passes a default-initialised `META_SEARCH_T`, so callers
        /// without metadata criteria can search events.
        /// </summary>
        internal static List<EVENT_T_P2> OpenDeviceSearchEvent(Device device, int startSeconds, int endSeconds, uint eventMask,
            int totalOfStep, int indexOfStep)
        {
            return OpenDeviceSearchEvent(device, startSeconds, endSeconds, eventMask, new META_SEARCH_T(), totalOfStep, indexOfStep);
        }

        internal static List<DISKMAP_T_P2> OpenDeviceSearchDiskmap(Device device, DateTime startTime, DateTime endTime, DiskmapScale dwScaleType,
            int totalOfStep, int indexOfStep)
        {
            // Searches without an async callback: the statuses come back in the returned list only.
            return OpenDeviceSearchDiskmap(device, startTime, endTime, dwScaleType, null, totalOfStep, indexOfStep);
        }
        #endregion
    }
}
