/*
 * Wraps the native SdkShell.dll library through P/Invoke. It handles one-time initialization and
 * release, builds open parameters from Device entities, and routes native status and metadata
 * notifications through two shared static CallbackClass objects. InitShell and ReleaseShell toggle
 * _IsInit, and release first closes every open HDD source. A caller first prepares a callback
 * object with CreateCallback and then attaches it to a device handle with InvokeCallback. That
 * handle is looked up in the per-type handle dictionaries, and the native registration happens
 * once per callback object. FragId changes, PauseCallback and ResetDrawingGraph adjust the same
 * shared callback objects, so all callers see one common state.
 */
using System;
using System.Security;
using System.Xml.Serialization;
using System.IO;
using DataLayer.Entities;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Management;
using System.Windows;
using System.Linq;

namespace Ui.SDK
{
    public partial class SDKShell
    {
        private const bool DVR_BUFFER = false;
        /// <summary>
        /// Mask with the low 16 bits set.
        /// </summary>
        public const int CHANNEL_MAP = 0x0000FFFF;
        /// <summary>
        /// Mask with the low seven bits set (0x7F). PANIC_ALARM_MAP's bit 0x10 lies inside this
        /// mask.
        /// </summary>
        public const int ALARM_MAP = 0x00000007F;
        public const int PANIC_ALARM_MAP = 0x10;
        /// <summary>
        /// Only bit 0 is set.
        /// </summary>
        private const int META_MAP = 0x00000001;
        /// <summary>
        /// Covers bits 8 through 23. That includes every flag from SEARCH_META_GPS (0x100) up to
        /// SEARCH_META_LOG (0x10000). It excludes SEARCH_META_MOTION (0x80, bit 7), so motion has
        /// to be OR'd in separately.
        /// </summary>
        public const uint SEARCH_META_ALL = 0x00ffff00;

        /// <summary>
        /// Each SEARCH_META_* flag below is a distinct single bit, so several can be combined with
        /// bitwise OR into one search mask.
        /// </summary>
        public const uint SEARCH_META_MOTION = 0x00000080;
        public const uint SEARCH_META_GPS = 0x00000100;
        public const uint SEARCH_META_G_SENSOR = 0x00000200;
        public const uint SEARCH_META_SPEED = 0x00000400;
        public const uint SEARCH_META_TEXTA = 0x00000800;
        public const uint SEARCH_META_TEXTB = 0x00001000;
        public const uint SEARCH_META_INPUT = 0x00002000;
        public const uint SEARCH_META_IGN = 0x00004000;
        public const uint SEARCH_META_PERIOD = 0x00008000;
        public const uint SEARCH_META_LOG = 0x00010000;

        /// <summary>
        /// Bit 29, outside the range of SEARCH_META_ALL, so combining it with the metadata flags
        /// never collides with them.
        /// </summary>
        public const uint SEARCH_SEGMENT = 0x20000000;
        #region var

        /// <summary>
        /// Passed to SdkShellInitial as the channel capacity during InitShell.
        /// </summary>
        private const int MAX_CH = 50;
        private const int MAX_PROGRESS = 100;
        /// <summary>
        /// Inclusive upper bound checked in IsDeviceValid. HDD disk IDs 0 through 16 pass, which is
        /// 17 accepted values.
        /// </summary>
        private const int MAX_SCAN_HDD = 16;
        /// <summary>
        /// Default step count and step index used by the two-argument InvokeCallback. Together they
        /// describe a single step at index 0.
        /// </summary>
        private const int DEFAUT_TOTAL = 1;
        private const int DEFAUT_INDEX = 0;

        private const ushort DALBEDEX_MD1 = 16;
        private const uint DALBEDEX_MARKER = 0x45664D64;
        private const uint DALBEDEX_META_MARKER = 0x45664574;
        private const uint METADATA_GPS_DEGREE_MULTIPLE = 1000000;
        private const uint METADATA_GPS_MINUTE_MULTIPLE = 10000;
        private const double METADATA_GPS_UNIT = 60.0;
        private const int MAX_TICK_COUNT = 5;
        /// <summary>
        /// Invoked with the callback type at the start of every call to the four-argument
        /// InvokeCallback, before any callback object is touched. It is skipped when no handler is
        /// assigned.
        /// </summary>
        public static StartInvokeCallbackMethod StartInvokeCallback;

        private static EventHandler LogExceptionStatusChangeHandler;
        /// <summary>
        /// Receives every log message built in this class, passed as the sender string. When it is
        /// null, those messages are dropped.
        /// </summary>
        private static EventHandler LogStatusChangeHandler;
        private static bool _IsArchiveToBwv;
        #endregion

        /// <summary>
        /// Fragment identifier shared by playback and search calls. SetFragId routes through this
        /// setter.
        /// </summary>
        public static uint FragId
        {
            get
            {
                return _FragId;
            }
            set
            {
                // A redraw of the metadata graph is requested only when the value actually changes
                // and a metadata callback object already exists. Setting the same value twice
                // leaves the flag untouched.
                if (_FragId != value && _MetadataCallback != null)
                {
                    _MetadataCallback.IsNeedUpdateDrawingGraph = true;
                   
                }
                // The new value is stored in every case, even when no metadata callback exists
                // yet.
                _FragId = value;
            }
        }

        #region SdkShell

        #region dll EntryPoint
        /// <summary>
        /// Each registration call receives the CallbackClass instance and a delegate owned by that
        /// instance, so native code can report back to the right managed object.
        /// </summary>
        [DllImport("SdkShell.dll")]
        static extern int SdkShellSetFrameCallback(IntPtr hDevice, CallbackClass hParant, DeviceFrameCallback deviceFrameCallback);
        [DllImport("SdkShell.dll")]
        static extern int SdkShellSetStatusCallback(IntPtr hDevice, CallbackClass hParant, DeviceStatusCallback deviceStatusCallback);
        [DllImport("SdkShell.dll")]
        static extern int SdkShellSetMetadataCallback(IntPtr hDevice, CallbackClass hParant, DeviceMetadataCallback deviceMetadataCallback);
        [DllImport("SdkShell.dll")]
        static extern int SdkShellSetDetectUSB(CallbackClass hParant, DeviceStatusCallback deviceStatusCallback);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellInitial")]
        static extern int SdkShellInitial(int nMaxCh);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellRelease")]
        static extern int SdkShellRelease();

        /// <summary>
        /// The native side returns the new device handle through the ref parameter. The caller
        /// passes a variable that will receive it.
        /// </summary>
        [DllImport("SdkShell.dll", EntryPoint = "SdkShellInitialSource")]
        static extern int SdkShellInitialSource(ref IntPtr hDevice, DeviceType dwDeviceType, ModalType dwModal, uint dwVersion);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellOpenSource")]
        static extern int SdkShellOpenSource(IntPtr hDevice, ref OPEN_DEVICE_PARAM_T stOpenParam, ViewType dwViewMode, int lParameter1);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellOpenVehicleSource")]
        static extern int SdkShellOpenVehicleSource(IntPtr hDevice, int lFileCount, [In, Out] OPEN_MULTI_FILE_PARAM_T[] stMultiFileParamArray, int lParameter1);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellUpdateVehicleSource")]
        static extern int SdkShellUpdateVehicleSource(IntPtr hDevice, int lFileCount, [In, Out] OPEN_MULTI_FILE_PARAM_T[] stMultiFileParamArray);

        /// <summary>
        /// The result type is written back through the ref parameter, and pResult must point to a
        /// caller-allocated buffer large enough for that result.
        /// </summary>
        [DllImport("SdkShell.dll", EntryPoint = "SdkShellGetDeviceInfo")]
        static extern int SdkShellGetDeviceInfo(IntPtr hDevice, ref IntPtr lResultType, IntPtr pResult);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellGetDiskTimeInfo")]
        static extern int SdkShellGetDiskTimeInfo(IntPtr phRender, IntPtr pResult);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellCloseSource")]
        static extern int SdkShellCloseSource(IntPtr hDevice, ModalType dwModal);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellReleaseSource")]
        static extern int SdkShellReleaseSource(IntPtr hDevice);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellScanHDD")]
        static extern int SdkShellScanHDD(ModalType dwModal);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellCreateVideoWindow")]
        static extern int SdkShellCreateVideoWindow(ref IntPtr phRender, IntPtr hDevice, byte nCh, IntPtr hWnd);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellUpdateWindow")]
        static extern int SdkShellUpdateWindow(int isForceRedraw);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellRemoveVideoWindow")]
        static extern int SdkShellRemoveVideoWindow(IntPtr phRender);

        /// <summary>
        /// The file name is marshaled as an ANSI string (LPStr), so characters outside the system
        /// code page cannot be represented.
        /// </summary>
        [DllImport("SdkShell.dll", EntryPoint = "SdkShellSnapshot")]
        [return:MarshalAs(UnmanagedType.I4)]
        static extern int SdkShellSnapshot(IntPtr phRender, [MarshalAs(UnmanagedType.LPStr)]string pFileName,SNAPSHOT_INFO snapshot_info);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellSetStreamInfo")]
        static extern int SdkShellSetStreamInfo(IntPtr hDevice, uint dwVideoMap, uint dwAudioMap, uint dwMetaMap, uint dwDualMap, uint dwStreamCtrl, Speed speed);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellSetPlayTime")]
        static extern int SdkShellSetPlayTime(IntPtr hDevice, uint dwPlayMode, int lPlayTime, uint uiFragID);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellSetAudioCH")]
        static extern int SdkShellSetAudioCH(IntPtr hLeftDevice, int lLeftCH, IntPtr hRightDevice, int lRightCH);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellSetAudioVolume")]
        static extern int SdkShellSetAudioVolume(int lLeftVolume, int lRightVolume);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellSetVideoSmooth")]
        static extern int SdkShellSetVideoSmooth(IntPtr hDevice, int lType);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellSetTempPath")]
        static extern int SdkShellSetTempPath([MarshalAs(UnmanagedType.LPStr)]string pTempPath);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellStartLiveRec")]
        static extern int SdkShellStartLiveRec(IntPtr hDevice, int dwChannelMap, [MarshalAs(UnmanagedType.LPStr)]string pFileName);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellStopLiveRec")]
        static extern int SdkShellStopLiveRec(IntPtr hDevice);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellArchive")]
        static extern int SdkShellArchive(IntPtr hDevice, uint dwChannelMap, int lStartTime, int lEndTime, [MarshalAs(UnmanagedType.LPStr)]string pFileName, uint dwMaxFileSize);

        /// <summary>
        /// pFileList is marshaled as an array of ANSI string pointers, and lFileNum gives its
        /// element count.
        /// </summary>
        [DllImport("SdkShell.dll", EntryPoint = "SdkShellArchiveMultiFiles")]
        static extern int SdkShellArchiveMultiFiles(IntPtr hDevice, uint dwChannelMap, int lStartTime, int lEndTime, [MarshalAs(UnmanagedType.LPStr)]string pFileName, uint lFileNum, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr), In]string[] pFileList);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellCancelArchive")]
        static extern int SdkShellCancelArchive(IntPtr hDevice);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellArchiveToAVI")]
        static extern int SdkShellArchiveToAVI(IntPtr hDevice, uint dwChannelMap, int lStartTime, int lEndTime, [MarshalAs(UnmanagedType.LPStr)]string pFileName);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellArchiveSyslog")]
        static extern int SdkShellArchiveSyslog(IntPtr hDevice, [MarshalAs(UnmanagedType.LPStr)]string pFileName);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellFileTrans")]
        static extern int SdkShellFileTrans([MarshalAs(UnmanagedType.LPStr)]string pInputFile, int lInputType, [MarshalAs(UnmanagedType.LPStr)]string pOutputFile, int lOutputType, int lChannel, int lStartTime, int lEndTime, uint uiFragID);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellCancelTrans")]
        static extern int SdkShellCancelTrans();

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellSearchEventList")]
        static extern int SdkShellSearchEventList(IntPtr hDevice, uint dwChannelMap, int lStartTime, int lEndTime, uint dwEventType, META_SEARCH_T meta_search,uint uiFragID);

        /// <summary>
        /// Items in the index range are copied into pResult, and the number actually copied comes
        /// back in lItemCount.
        /// </summary>
        [DllImport("SdkShell.dll", EntryPoint = "SdkShellGetSearchEventItem")]
        static extern int SdkShellGetSearchEventItem(IntPtr hDevice, int nStartIndex, int nEndIndex, out int lItemCount, ref IntPtr lResultType, IntPtr pResult);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellStopSearchEvent")]
        static extern int SdkShellStopSearchEvent(IntPtr hDevice);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellGetSearchEventCount")]
        static extern int SdkShellGetSearchEventCount(IntPtr hDevice);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellSearchDiskmap")]
        static extern int SdkShellSearchDiskmap(IntPtr hDevice, int startTime, int endTime, DiskmapScale dwScaleType);

        /// <summary>
        /// This entry point returns a bool, which the default marshaling reads as a 4-byte Win32
        /// BOOL. The other calls return an int status code.
        /// </summary>
        [DllImport("SdkShell.dll", EntryPoint = "SdkShellGetDiskmapItem")]
        static extern bool SdkShellGetDiskmapItem(IntPtr hDevice, int nIndex, ref IntPtr lResultType, IntPtr pResult);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellStopSearchDiskmap")]
        static extern int SdkShellStopSearchDiskmap(IntPtr hDevice);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellGetDiskmapCount")]
        static extern int SdkShellGetDiskmapCount(IntPtr hDevice);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellSearchGps")]
        static extern int SdkShellSearchGps(IntPtr hDevice, int startTime, int endTime,uint uiFragID);

        /// <summary>
        /// Same paging pattern as SdkShellGetSearchEventItem: an index range in, an item count and
        /// result type out.
        /// </summary>
        [DllImport("SdkShell.dll", EntryPoint = "SdkShellGetGpsItem")]
        static extern int SdkShellGetGpsItem(IntPtr hDevice, int nStartIndex, int nEndIndex, out int lItemCount, ref IntPtr lResultType, IntPtr pResult);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellStopSearchGps")]
        static extern int SdkShellStopSearchGps(IntPtr hDevice);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellGetGpsCount")]
        static extern int SdkShellGetGpsCount(IntPtr hDevice);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellSearchMetadata")]
        static extern int SdkShellSearchMetadata(IntPtr hDevice, int startTime, int endTime, long uiFragID);

        /// <summary>
        /// Fills pResult with the metadata found by the preceding SdkShellSearchMetadata and
        /// reports the item count in lItemCount.
        /// </summary>
        [DllImport("SdkShell.dll", EntryPoint = "SdkShellGetMetadata")]
        static extern int SdkShellGetMetadata(IntPtr hDevice, out int lItemCount, ref IntPtr lResultType, IntPtr pResult);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellSetBlurMode")]
        static extern int SdkShellSetBlurMode(IntPtr phRender,int action,bool isRedraw);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellSetBlurLevel")]
        static extern int SdkShellSetBlurLevel(IntPtr phRender,int blurLevel,bool isRedraw);

        /// <summary>
        /// rectNo selects which blur rectangle the action applies to. isRedraw asks the renderer to
        /// repaint immediately.
        /// </summary>
        [DllImport("SdkShell.dll", EntryPoint = "SdkShellBlurAction")]
        static extern int SdkShellBlurAction(IntPtr phRender,int action,int rectNo,RECT rect,bool isRedraw);

        [DllImport("SdkShell.dll", EntryPoint = "SdkShellSetSaveMode")]
        static extern int SdkShellSetSaveMode(IntPtr hRender, RESOURCE_SAVE_T resource_save);

        #endregion
        #region InitShell
        /// <summary>
        /// Initializes the native library at most once per init/release cycle, then points it at
        /// the shared temp path.
        /// </summary>
        private static void InitShell()
        {
            if (_IsInit)
            {
                return;
            }

            try
            {
                // A negative return is treated as failure. It is only logged, and execution
                // continues to set the temp path.
                int value = SdkShellInitial(MAX_CH);

                if (value < 0)
                {
                    string status = String.Format(
                        "Return Failed Method: {0} Return: {1}",
                        "<#:1671> SdkShellInitial()",
                        value);

                    if (LogStatusChangeHandler != null)
                    {
                        LogStatusChangeHandler(status, new EventArgs());
                    }
                }

                // Runs only when SdkShellInitial did not throw. An exception skips it and goes
                // straight to the catch block.
                SdkShellSetTempPath(Share.GetTempPath());
            }
            catch (Exception ex)
            {
                string status = String.Format(
                    "Exception Method: {0} ExMsg: {1}",
                    "<#:1679> SdkShellInitial()",
                    ex.Message);

                if (LogStatusChangeHandler != null)
                {
                    LogStatusChangeHandler(status, new EventArgs());
                }
            }

            // Set even after a failed return or an exception, so later calls return early instead
            // of retrying initialization.
            _IsInit = true;
        }
        #endregion
        #region ReleaseShell
        /// <summary>
        /// Counterpart of InitShell. It does nothing unless initialization has run.
        /// </summary>
        internal static void ReleaseShell()
        {
            if (!_IsInit)
            {
                return;
            }

            try
            {
                // Open HDD sources are closed and released before the library itself is released.
                CloseCurrentOpenSource();

                if (LogStatusChangeHandler != null)
                {
                    LogStatusChangeHandler("SdkShellRelease() start", new EventArgs());
                }

                int value = SdkShellRelease();

                if (LogStatusChangeHandler != null)
                {
                    // Both outcomes log an "end" message. The failure variant carries the tag but
                    // not the returned value.
                    if (value >= 0)
                    {
                        LogStatusChangeHandler("SdkShellRelease() end", new EventArgs());
                    }
                    else
                    {
                        LogStatusChangeHandler("<#:1706> SdkShellRelease() end", new EventArgs());
                    }
                }
            }
            catch (Exception ex)
            {
                string status = String.Format(
                    "Exception Method: {0} ExMsg: {1}",
                    "<#:1711> SdkShellRelease()", 
                    ex.Message);

                if (LogStatusChangeHandler != null)
                {
                    LogStatusChangeHandler(status, new EventArgs());
                }
            }

            // Cleared even when an exception was caught, which allows a later InitShell call to
            // run the native initialization again.
            _IsInit = false;
        }
        #endregion
        #region SetFragId
        internal static void SetFragId(uint fragId)
        {
            FragId = fragId;
        }
        #endregion
        #region CloseCurrentOpenSource
        /// <summary>
        /// Closes and releases every handle recorded under LUKE_HDD. Handles of other modal types
        /// are left open.
        /// </summary>
        private static void CloseCurrentOpenSource()
        {
            try
            {
                if (_DicCurrentOpenSourcePtr.ContainsKey(ModalType.LUKE_HDD))
                {
                    if (LogStatusChangeHandler != null)
                    {
                        LogStatusChangeHandler("CloseCurrentOpenSource() start", new EventArgs());
                    }

                    IntPtr value = IntPtr.Zero;

                    // Each handle is first closed through CloseShellSource and then released. An
                    // exception partway through stops the remaining handles, skips the wait, and
                    // is only logged.
                    foreach (string key in _DicCurrentOpenSourcePtr[ModalType.LUKE_HDD].Keys)
                    {
                        value = _DicCurrentOpenSourcePtr[ModalType.LUKE_HDD][key];

                        CloseShellSource(value, ModalType.LUKE_HDD);

                        SdkShellReleaseSource(value);
                    }

                    if (LogStatusChangeHandler != null)
                    {
                        LogStatusChangeHandler("CloseCurrentOpenSource() end", new EventArgs());
                    }

                    // Waits 100 milliseconds after closing the sources, and only when HDD sources
                    // existed.
                    System.Threading.Thread.Sleep(100);
                }
            }
            catch (Exception ex)
            {
                if (LogStatusChangeHandler != null)
                {
                    LogStatusChangeHandler("<#:1711> CloseCurrentOpenSource() " + ex.Message, new EventArgs());
                }
            }
        }
        #endregion

        #region IsDeviceValid
        /// <summary>
        /// Checks that a device carries the sub-object its type needs, with usable values. Any
        /// unknown type is rejected.
        /// </summary>
        private static bool IsDeviceValid(Device device)
        {
            if (device == null)
            {
                return false;
            }

            switch (device.Type)
            {
                case DeviceType.DEVICE_DVR:
                    if (device.Dvr == null ||
                        Uri.CheckHostName(device.Dvr.IP) != UriHostNameType.IPv4)
                    {
                        return false;
                    }

                    break;
                case DeviceType.DEVICE_HDD:
                    // DiskID must lie in 0..MAX_SCAN_HDD inclusive, so 16 passes and 17 or -1
                    // fail.
                    if (device.Hdd == null ||
                        (device.Hdd.DiskID < 0 || device.Hdd.DiskID > MAX_SCAN_HDD))
                    {
                        return false;
                    }

                    break;
                case DeviceType.DEVICE_FILE:
                    // Only presence is checked here. Whether the path exists is not tested.
                    if (device.LocalFile == null || string.IsNullOrEmpty(device.LocalFile.Path))
                    {
                        return false;
                    }

                    break;
                case DeviceType.DEVICE_MULTI_FILE:
                    if (device.MultiFile == null || string.IsNullOrEmpty(device.MultiFile.Name))
                    {
                        return false;
                    }

                    break;
                default:
                    return false;
            }

            return true;
        }
        #endregion

        #region GetModal
        /// <summary>
        /// Casts the index straight to the FPS enum. Any index that matches none of the listed
        /// members yields 0.0, and fractional rates such as FPS_3_75 come back as 3.75.
        /// </summary>
        internal static double GetFpsByIndex(int index)
        {
            switch ((FPS)index)
            {
                case FPS.FPS_1:
                    return 1;
                case FPS.FPS_2:
                    return 2;
                case FPS.FPS_3:
                    return 3;
                case FPS.FPS_3_75:
                    return 3.75;
                case FPS.FPS_5:
                    return 5;
                case FPS.FPS_6:
                    return 6;
                case FPS.FPS_7_5:
                    return 7.5;
                case FPS.FPS_10:
                    return 10;
                case FPS.FPS_15:
                    return 15;
                case FPS.FPS_20:
                    return 20;
                case FPS.FPS_25:
                    return 25;
                case FPS.FPS_30:
                    return 30;
                default:
                    return 0.0;
            }
        }

        /// <summary>
        /// A null device or a DVR maps to LUKE_DVR, which is also the fallback for any other
        /// type. Both single-file and multi-file devices use LUKE_IMAGE.
        /// </summary>
        private static ModalType GetDeviceModal(Device device)
        {
            // Starting with LUKE_DVR is what makes DVR, null and unrecognized types share the same
            // result.
            ModalType modal = ModalType.LUKE_DVR;

            if (device == null)
            {
                return modal;
            }

            switch (device.Type)
            {
                case DeviceType.DEVICE_HDD:
                    modal = ModalType.LUKE_HDD;
                    break;
                case DeviceType.DEVICE_FILE:
                    modal = ModalType.LUKE_IMAGE;
                    break;
                case DeviceType.DEVICE_MULTI_FILE:
                    modal = ModalType.LUKE_IMAGE;
                    break;
            }

            return modal;
        }
        #endregion
        #region CreateDeviceParam
        /// <summary>
        /// Builds the single-source open parameters. For a null device the default-initialized
        /// struct is returned unchanged.
        /// </summary>
        private static OPEN_DEVICE_PARAM_T CreateDeviceParam(Device device)
        {
            OPEN_DEVICE_PARAM_T result = new OPEN_DEVICE_PARAM_T();

            if (device == null)
            {
                return result;
            }

            // For DEVICE_MULTI_FILE and any other type, only the device type is filled in and the
            // modal keeps its default. Multi-file sources get their parameters from
            // CreateMultiFileDeviceParam.
            result.dwDeviceType = device.Type;

            if (device.Type == DeviceType.DEVICE_HDD)
            {
                result.dwModal = ModalType.LUKE_HDD;

                // An HDD device without Hdd details keeps the struct's default disk ID.
                if (device.Hdd != null)
                {
                    result.dwDiskID = device.Hdd.DiskID;
                }
            }
            else if (device.Type == DeviceType.DEVICE_DVR)
            {
                result.dwModal = ModalType.LUKE_DVR;
                // The connect parameters are attached even when Dvr is null. In that case the
                // nested device structure is left unset.
                CONNECT_PARAM_T value = new CONNECT_PARAM_T();
                value.dwModal = ModalType.LUKE_DVR;

                if (device.Dvr != null)
                {
                    value.device = new DEVICE();
                    value.device.p2 = new P2();
                    value.device.p2.szUrl = device.Dvr.IP;
                    // The port is capped at the ushort maximum (65535) before the cast; for
                    // example, 70000 becomes 65535 instead of wrapping around to 4464.
                    value.device.p2.usWebPort = (ushort)Math.Min(ushort.MaxValue, device.Dvr.Port);
                    // Credentials and URL are copied as-is. No format check happens here beyond
                    // the IPv4 test in IsDeviceValid.
                    value.device.p2.szUID = device.Dvr.Username;
                    value.device.p2.szPWD = device.Dvr.Password;
                }

                result.mDvrParam = value;
            }
            else if (device.Type == DeviceType.DEVICE_FILE)
            {
                result.dwModal = ModalType.LUKE_IMAGE;

                if (device.LocalFile != null)
                {
                    // A file device without LocalFile leaves szFileName at its default.
                    result.szFileName = device.LocalFile.Path;
                }
            }

            return result;
        }

        /// <summary>
        /// Collects the child files of a multi-file device whose day key falls on a single calendar
        /// day, and turns them into native open parameters.
        /// </summary>
        private static OPEN_MULTI_FILE_PARAM_T[] CreateMultiFileDeviceParam(Device device, DateTime day)
        {
            List<OPEN_MULTI_FILE_PARAM_T> list = new List<OPEN_MULTI_FILE_PARAM_T>();

            if (device != null && device.Type == DeviceType.DEVICE_MULTI_FILE &&
                device.MultiFile != null && device.MultiFile.DicMultiFileChildList != null)
            {
                // DateTime.MinValue acts as "no day given". The device's PlayBackTime is then
                // converted and used to pick the day.
                if (day == DateTime.MinValue)
                {
                    day = Share.ConvertToDateTime(device.PlayBackTime);
                }

                DateTime startTime = day.Date;
                // The window runs from midnight to 23:59:59 of the same day. A key at midnight of
                // the following day is therefore excluded, while a key at 00:00:00 of the chosen
                // day is included.
                DateTime endTime = day.Date.AddDays(1).AddSeconds(-1);
                SortedDictionary<DateTime, Dictionary<string, MultiFileChild>> dicMultiFileChildList = device.MultiFile.DicMultiFileChildList;
                
                // The outer SortedDictionary yields day keys in ascending order, so the result is
                // ordered by day. Within one day the order follows the inner Dictionary's
                // enumeration.
                foreach (DateTime dayTime in dicMultiFileChildList.Keys)
                {
                    Dictionary<string, MultiFileChild> dicChild = dicMultiFileChildList[dayTime];

                    if (dayTime > endTime || dayTime < startTime || dicChild == null)
                    {
                        continue;
                    }

                    foreach (string file in dicChild.Keys)
                    {
                        // Files recorded in _FailedDeviceList are left out, so a file that failed
                        // earlier is not handed to the native open again.
                        if (_FailedDeviceList.Contains(file))
                        {
                            continue;
                        }

                        MultiFileChild child = dicChild[file];

                        // A child with either time unset cannot produce a valid time range and is
                        // skipped.
                        if (child == null || child.StartTime == DateTime.MinValue || child.EndTime == DateTime.MinValue)
                        {
                            continue;
                        }

                        OPEN_MULTI_FILE_PARAM_T item = new OPEN_MULTI_FILE_PARAM_T();
                        // Start and end times are converted to native timestamps with
                        // Share.ConvertToTimeStamp.
                        item.nStartTime = Share.ConvertToTimeStamp(child.StartTime);
                        item.nEndTime = Share.ConvertToTimeStamp(child.EndTime);
                        item.szFileName = file;
                        list.Add(item);
                    }
                }
            }

            // When nothing qualifies, or the device is not a usable multi-file device, the result
            // is an empty array rather than null.
            OPEN_MULTI_FILE_PARAM_T[] array = new OPEN_MULTI_FILE_PARAM_T[list.Count];
            list.CopyTo(array);
            return array;
        }
        #endregion

        #region InvokeCallback
        /// <summary>
        /// Convenience overload that passes no async callback.
        /// </summary>
        internal static CallbackClass CreateCallback(CallbackType callbackType)
        {
            return CreateCallback(callbackType, null);
        }

        /// <summary>
        /// Returns one of the two shared callback objects, prepared for the given type. Types
        /// outside both groups get null.
        /// </summary>
        internal static CallbackClass CreateCallback(CallbackType callbackType, AsyncCallback asyncCallback)
        {
            CallbackClass callback = null;

            // All six status types share the single _StatusCallback. Preparing it for one type
            // resets the VideoTime, status text and metadata parse state seen by the others.
            if (callbackType == CallbackType.STATUS_EVENT ||
                callbackType == CallbackType.STATUS_DISKMAP ||
                callbackType == CallbackType.STATUS_GPS ||
                callbackType == CallbackType.STATUS_ARCHIVE ||
                callbackType == CallbackType.STATUS_VIDEO_TIME ||
                callbackType == CallbackType.STATUS_SCANN_HDD)
            {
                if (_StatusCallback == null)
                {
                    _StatusCallback = new CallbackClass();
                    // The delegate is stored on the object that the static field keeps alive, so
                    // it stays reachable for as long as native code may call it.
                    _StatusCallback.StatusCallback = new DeviceStatusCallback(_StatusCallback.StatusCallbackMethod);
                }

                _StatusCallback.VideoTime = null;
                _StatusCallback.StatusText = "LOADING";

                // The archive status text is reset only when an archive job is being prepared, so
                // archive progress survives the preparation of other status types.
                if (callbackType == CallbackType.STATUS_ARCHIVE)
                {
                    _StatusCallback.ArchiveStatusText = "LOADING";
                }
                
                if (_StatusCallback.MetadataParse != null)
                {
                    _StatusCallback.MetadataParse.ClearMetadataParse();
                }

                // Records the async callback against this callback type on the shared object.
                _StatusCallback.SetAsyncCallback(callbackType, asyncCallback);
                callback = _StatusCallback;
            }
            else if (callbackType == CallbackType.IFRAME_META_DATA)
            {
                // The metadata callback object is created lazily on first request and reused
                // afterwards, just like the status one.
                if (_MetadataCallback == null)
                {
                    _MetadataCallback = new CallbackClass();
                    _MetadataCallback.MetadataCallback = new DeviceMetadataCallback(_MetadataCallback.MetadataCallbackMethod);
                }

                _MetadataCallback.VideoTime = null;
                _MetadataCallback.StatusText = "LOADING";

                if (_MetadataCallback.MetadataParse != null)
                {
                    _MetadataCallback.MetadataParse.ClearMetadataParse();
                }

                _MetadataCallback.SetAsyncCallback(callbackType, asyncCallback);
                callback = _MetadataCallback;
            }

            return callback;
        }

        /// <summary>
        /// Finds the native handle for the device and callback type and attaches the matching
        /// callback. An invalid device returns before StartInvokeCallback is raised.
        /// </summary>
        private static void InvokeCallback(Device device, ViewType dwViewMode, CallbackType callbackType)
        {
            if (!IsDeviceValid(device))
            {
                return;
            }

            IntPtr ptr = IntPtr.Zero;

            if (callbackType == CallbackType.STATUS_EVENT ||
                callbackType == CallbackType.STATUS_DISKMAP)
            {
                // Event and diskmap searches on a DVR use a dedicated search handle. HDD and file
                // devices reuse their shared handle.
                if (device.Type == DeviceType.DEVICE_DVR)
                {
                    if (_DicSearchDevicePtr.ContainsKey(device.Type) &&
                        _DicSearchDevicePtr[device.Type].ContainsKey(device.Key))
                    {
                        ptr = _DicSearchDevicePtr[device.Type][device.Key];
                    }
                }
                else
                {
                    if (_DicSharedDevicePtr.ContainsKey(device.Type) &&
                        _DicSharedDevicePtr[device.Type].ContainsKey(device.Key))
                    {
                        ptr = _DicSharedDevicePtr[device.Type][device.Key];
                    }
                }
            }
            else if (callbackType == CallbackType.STATUS_GPS)
            {
                // GPS searches on a DVR have their own handle dictionary. Other device types again
                // use the shared handle.
                if (device.Type == DeviceType.DEVICE_DVR)
                {
                    if (_DicGpsDevicePtr.ContainsKey(device.Type) &&
                        _DicGpsDevicePtr[device.Type].ContainsKey(device.Key))
                    {
                        ptr = _DicGpsDevicePtr[device.Type][device.Key];
                    }
                }
                else
                {
                    if (_DicSharedDevicePtr.ContainsKey(device.Type) &&
                        _DicSharedDevicePtr[device.Type].ContainsKey(device.Key))
                    {
                        ptr = _DicSharedDevicePtr[device.Type][device.Key];
                    }
                }
            }
            else if (callbackType == CallbackType.STATUS_ARCHIVE ||
                callbackType == CallbackType.STATUS_VIDEO_TIME || 
                callbackType == CallbackType.IFRAME_META_DATA )
            {
                // Archive, video-time and metadata callbacks attach to the handle returned by
                // GetDeviceHandle for the current view mode.
                ptr = GetDeviceHandle(device, dwViewMode);
            }

            // When no handle was found, or the type has no branch above (STATUS_SCANN_HDD, for
            // example), ptr is still IntPtr.Zero and is passed on as is.
            InvokeCallback(ptr, callbackType);
        }

        /// <summary>
        /// Passes the default single-step progress values.
        /// </summary>
        private static void InvokeCallback(IntPtr ptr, CallbackType callbackType)
        {
            InvokeCallback(ptr, callbackType, DEFAUT_TOTAL, DEFAUT_INDEX);
        }

        /// <summary>
        /// Updates the shared callback object with the handle and progress step, and registers it
        /// with the native library the first time.
        /// </summary>
        private static void InvokeCallback(IntPtr ptr, CallbackType callbackType, int totalOfStep, int indexOfStep)
        {
            if (StartInvokeCallback != null)
            {
                StartInvokeCallback(callbackType);
            }

            if (callbackType == CallbackType.STATUS_EVENT ||
                callbackType == CallbackType.STATUS_DISKMAP ||
                callbackType == CallbackType.STATUS_GPS ||
                callbackType == CallbackType.STATUS_ARCHIVE ||
                callbackType == CallbackType.STATUS_VIDEO_TIME ||
                callbackType == CallbackType.STATUS_SCANN_HDD)
            {
                // Nothing happens for status types when CreateCallback has not yet created the
                // status object.
                if (_StatusCallback != null)
                {
                    _StatusCallback.PausedCallback = false;
                    _StatusCallback.TotalOfStep = totalOfStep;
                    _StatusCallback.IndexOfStep = indexOfStep;

                    // Video time occupies the primary DeviceHandle and CallbackType slots. Other
                    // status jobs use the Ext slots, so a video-time stream and one other status
                    // job can be tracked side by side.
                    if (callbackType == CallbackType.STATUS_VIDEO_TIME)
                    {
                        // VideoTime is cleared only when both the handle and the type differ. A
                        // new handle with the same type keeps the previous value.
                        if (_StatusCallback.DeviceHandle != ptr && _StatusCallback.CallbackType != callbackType)
                        {
                            _StatusCallback.VideoTime = null;
                        }

                        _StatusCallback.CallbackType = callbackType;
                        _StatusCallback.DeviceHandle = ptr;
                        _StatusCallback.ExtCallbackType = CallbackType.NONE_TYPE;
                        _StatusCallback.ExtHandle = IntPtr.Zero;
                    }
                    else
                    {
                        _StatusCallback.ExtCallbackType = callbackType;
                        _StatusCallback.ExtHandle = ptr;

                        // Only archive jobs copy the step values into the separate archive
                        // progress fields, which keeps archive progress apart from other steps.
                        if (callbackType == CallbackType.STATUS_ARCHIVE)
                        {
                            _StatusCallback.TotalArchiveOfStep = totalOfStep;
                            _StatusCallback.IndexArchiveOfStep = indexOfStep;
                        }
                    }

                    // Native registration happens once per callback object. Inital is set before
                    // the call, so a failed registration is not retried, and later calls with a
                    // different handle only update the managed fields.
                    if (!_StatusCallback.Inital)
                    {
                        _StatusCallback.Inital = true;
                        int value = SdkShellSetStatusCallback(ptr, _StatusCallback, _StatusCallback.StatusCallback);

                        if (value < 0)
                        {
                            string status = String.Format(
                                "Return Failed Method: {0} Return: {1}",
                                "<#:2094> SdkShellSetStatusCallback()", value);

                            if (LogStatusChangeHandler != null)
                            {
                                LogStatusChangeHandler(status, new EventArgs());
                            }
                        }
                    }
                }
            }
            else if (callbackType == CallbackType.IFRAME_META_DATA)
            {
                // Like the status path, the metadata path does nothing until CreateCallback has
                // created its object.
                if (_MetadataCallback != null)
                {
                    _MetadataCallback.PausedCallback = false;
                    _MetadataCallback.DeviceHandle = ptr;
                    _MetadataCallback.CallbackType = callbackType;

                    if (!_MetadataCallback.Inital)
                    {
                        _MetadataCallback.Inital = true;
                        // Registers against whichever handle is passed on the first call. Later
                        // handles are stored in DeviceHandle only.
                        int value = SdkShellSetMetadataCallback(ptr, _MetadataCallback, _MetadataCallback.MetadataCallback);

                        if (value < 0)
                        {
                            string status = String.Format(
                                "Return Failed Method: {0} Return: {1}",
                                "<#:2125> SdkShellSetMetadataCallback()", value);

                            if (LogStatusChangeHandler != null)
                            {
                                LogStatusChangeHandler(status, new EventArgs());
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #region ClearCallback

        internal static void ClearCallback(CallbackType callbackType)
        {
            
        }
        #endregion
        #region PauseCallback
        /// <summary>
        /// Sets the pause flag on the shared object for the given type. STATUS_SCANN_HDD is not in
        /// this list, so it falls through and nothing is changed.
        /// </summary>
        public static void PauseCallback(CallbackType callbackType, bool isPaused)
        {
            CallbackClass callback = null;

            if (callbackType == CallbackType.STATUS_EVENT ||
                callbackType == CallbackType.STATUS_DISKMAP ||
                callbackType == CallbackType.STATUS_GPS ||
                callbackType == CallbackType.STATUS_ARCHIVE ||
                callbackType == CallbackType.STATUS_VIDEO_TIME)
            {
                callback = _StatusCallback;
            }
            else if (callbackType == CallbackType.IFRAME_META_DATA)
            {
                callback = _MetadataCallback;
            }

            // A type whose callback object has not been created yet is ignored without error.
            if (callback != null)
            {
                callback.PausedCallback = isPaused;
            }
        }
        #endregion
        #region ResetDrawingGraph
        /// <summary>
        /// Reads _MetadataCallback without a null check, so CreateCallback(IFRAME_META_DATA) must
        /// have run first.
        /// </summary>
        public static void ResetDrawingGraph(bool isGraph)
        {
            _MetadataCallback.IsDrawingGraph = isGraph;
            // Clears the pending-redraw flag that the FragId setter raises, so the graph state
            // just chosen is treated as current.
            _MetadataCallback.IsNeedUpdateDrawingGraph = false;
        }
        #endregion

        #endregion


    }


}
