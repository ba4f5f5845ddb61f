using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.ComponentModel;
using Ui.Data;

namespace Ui.SDK
{
    /// <summary>
    /// Members the other SDKShell pieces use: the shell's events and their backing fields, the
    /// open-source bookkeeping and the device information queries.
    /// </summary>
    public partial class SDKShell
    {
        #region Events

        /// <summary>
        /// Backing field of OpenSourceResultStatus: raised with a failing SDK result code (or a
        /// ResultType) as sender when a source cannot be opened or searched.
        /// </summary>
        private static EventHandler _OpenSourceResultStatus;

        /// <summary>
        /// Backing field of ErrorHandling: raised with a log message (string) or a
        /// StatusCallbackType as sender.
        /// </summary>
        private static EventHandler _ErrorHandling;

        public static event EventHandler OpenSourceResultStatus
        {
            add { _OpenSourceResultStatus += value; }
            remove { _OpenSourceResultStatus -= value; }
        }

        public static event EventHandler ErrorHandling
        {
            add { _ErrorHandling += value; }
            remove { _ErrorHandling -= value; }
        }

        /// <summary>
        /// The name SDKShell.Archive.cs gives ErrorHandling's handlers.
        /// </summary>
        private static EventHandler ShellMessage
        {
            get { return _ErrorHandling; }
        }

        /// <summary>
        /// The name SDKShell.Archive.cs gives OpenSourceResultStatus's handlers.
        /// </summary>
        private static EventHandler ShellSourceInvalid
        {
            get { return _OpenSourceResultStatus; }
        }

        /// <summary>
        /// The name the status callback gives ErrorHandling's handlers.
        /// </summary>
        private static EventHandler DebugLogEvent
        {
            get { return _ErrorHandling; }
        }

        #endregion Events

        #region Open Source

        /// <summary>
        /// Records an opened source handle under its modal and device key, so ReleaseShell can
        /// close the HDD sources still open (CloseCurrentOpenSource).
        /// </summary>
        private static void AddCurrentOpenSource(Device device, ModalType dwModal, IntPtr hDevice)
        {
            if (device == null || device.Key == null)
            {
                return;
            }

            if (!_DicCurrentOpenSourcePtr.ContainsKey(dwModal))
            {
                _DicCurrentOpenSourcePtr.Add(dwModal, new Dictionary<string, IntPtr>());
            }

            _DicCurrentOpenSourcePtr[dwModal][device.Key] = hDevice;
        }

        /// <summary>
        /// False once a source failed to open (OpenSourceResultStatus was raised), until
        /// ResetSDKShellParam.
        /// </summary>
        internal static bool IsDeviceSourceValid()
        {
            return _IsDeviceSourceValid;
        }

        /// <summary>
        /// Called before a new source is opened: a new failure may be reported again, and the
        /// multi-file state and its failed files are forgotten.
        /// </summary>
        internal static void ResetSDKShellParam()
        {
            _IsDeviceSourceValid = true;
            _IsMultiFileSource = false;
            _FailedDeviceList.Clear();
        }

        #endregion Open Source

        #region Device Info

        /// <summary>
        /// Reads the channel and audio counts, company, vehicle and input names of the source and
        /// returns them in a copy of the device (device is replaced by the copy), so the source
        /// lists keep the old values until the caller takes the new ones. A source with no open
        /// handle is opened for search first, as GetDiskTime does. False when the device is
        /// invalid or the SDK fails.
        /// </summary>
        internal static bool GetDeviceInfo(ref Device device)
        {
            if (!IsDeviceValid(device))
            {
                return false;
            }

            try
            {
                IntPtr hDevice = IntPtr.Zero;
                if (_DicCurrentDevicePtr.ContainsKey(device.Key))
                {
                    hDevice = _DicCurrentDevicePtr[device.Key];
                }

                if (hDevice == IntPtr.Zero)
                {
                    InitShell();
                    OPEN_DEVICE_PARAM_T deviceParam = CreateDeviceParam(device);
                    DeviceType sourceType = device.Type == DeviceType.DEVICE_MULTI_FILE ? DeviceType.DEVICE_FILE : device.Type;
                    int result = SdkShellInitialSource(ref hDevice, sourceType, GetDeviceModal(device), 0);
                    if (result < 0)
                    {
                        if (_ErrorHandling != null) { _ErrorHandling(string.Format("Return Failed Method: {0} Return: {1}", "GetDeviceInfo() - SdkShellInitialSource()", result), new EventArgs()); }
                        return false;
                    }

                    AddCurrentOpenSource(device, deviceParam.dwModal, hDevice);
                    if (device.Type == DeviceType.DEVICE_MULTI_FILE)
                    {
                        OPEN_MULTI_FILE_PARAM_T[] files = CreateMultiFileDeviceParam(device, DateTime.MinValue);
                        result = SdkShellOpenVehicleSource(hDevice, files.Length, files, 0);
                    }
                    else
                    {
                        result = SdkShellOpenSource(hDevice, ref deviceParam, ViewType.SEARCH, 0);
                    }

                    if (result < 0)
                    {
                        if (_ErrorHandling != null) { _ErrorHandling(string.Format("Return Failed Method: {0} Return: {1}", "GetDeviceInfo() - SdkShellOpenSource()", result), new EventArgs()); }
                        if (_IsDeviceSourceValid)
                        {
                            _IsDeviceSourceValid = false;
                            if (_OpenSourceResultStatus != null) { _OpenSourceResultStatus(result, new EventArgs()); }
                        }
                        return false;
                    }

                    _DicCurrentDevicePtr[device.Key] = hDevice;
                }

                Device info = device.Clone();
                IntPtr resultType = IntPtr.Zero;
                object deviceInfo;
                if (device.Type == DeviceType.DEVICE_DVR)
                {
                    DVR_INFO dvrInfo = ReadDeviceInfo<DVR_INFO>(hDevice, ref resultType);
                    info.ChannelNum = dvrInfo.ChannelNum;
                    info.AudioNum = dvrInfo.AudioNum;
                    info.Dvr.CompanyName = dvrInfo.company_name;
                    info.Dvr.VehicleID = dvrInfo.vehicle_id;
                    info.Dvr.UniqueID = string.Format("{0}_{1}", info.Dvr.CompanyName, info.Dvr.VehicleID);
                    SetInputNameList(dvrInfo.input_description);
                    deviceInfo = dvrInfo;
                }
                else
                {
                    HDD_INFO hddInfo = ReadDeviceInfo<HDD_INFO>(hDevice, ref resultType);
                    info.ChannelNum = (ushort)hddInfo.local_channels;
                    info.AudioNum = CountBits(hddInfo.audio_map);
                    if (info.Hdd != null)
                    {
                        info.Hdd.CompanyName = hddInfo.company_name;
                        info.Hdd.VehicleID = hddInfo.vehicle_id;
                    }
                    else if (info.LocalFile != null)
                    {
                        info.LocalFile.CompanyName = hddInfo.company_name;
                        info.LocalFile.VehicleID = hddInfo.vehicle_id;
                    }

                    SetInputNameList(hddInfo.input_description);
                    deviceInfo = hddInfo;
                }

                if (!_DicDeviceInfo.ContainsKey(info.Type))
                {
                    _DicDeviceInfo.Add(info.Type, new Dictionary<string, object>());
                }

                _DicDeviceInfo[info.Type][info.Key] = deviceInfo;
                device = info;
                return true;
            }
            catch (Exception ex)
            {
                if (_ErrorHandling != null) { _ErrorHandling("GetDeviceInfo() Exception: " + ex.Message, new EventArgs()); }
                return false;
            }
        }

        /// <summary>
        /// SdkShellGetDeviceInfo writes the source's information structure into the buffer.
        /// </summary>
        private static T ReadDeviceInfo<T>(IntPtr hDevice, ref IntPtr resultType)
        {
            IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(T)));
            try
            {
                int result = SdkShellGetDeviceInfo(hDevice, ref resultType, buffer);
                if (result < 0)
                {
                    throw new InvalidOperationException(string.Format("SdkShellGetDeviceInfo() Return: {0}", result));
                }

                return (T)Marshal.PtrToStructure(buffer, typeof(T));
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// The recorder names its eight alarm inputs in 16-byte slots of input_description; an
        /// unnamed input gets an empty entry.
        /// </summary>
        private static void SetInputNameList(byte[] inputDescription)
        {
            List<string> names = new List<string>();
            if (inputDescription != null)
            {
                for (int index = 0; index + 16 <= inputDescription.Length; index += 16)
                {
                    byte[] slot = new byte[16];
                    Array.Copy(inputDescription, index, slot, 0, 16);
                    names.Add(Share.GetStringFromBytes(slot));
                }
            }

            _InputNameList = names;
        }

        private static int CountBits(uint map)
        {
            int count = 0;
            for (; map != 0; map >>= 1)
            {
                count += (int)(map & 1u);
            }

            return count;
        }

        /// <summary>
        /// Starts a scan of the attached recorder hard drives. The result comes through the
        /// STATUS_SCANN_HDD callback (CreateCallback), which hands the found drives as a
        /// List&lt;Device&gt; to its AsyncCallback when the scan finishes.
        /// </summary>
        internal static void ScanHddDevice()
        {
            InitShell();
            InvokeCallback(IntPtr.Zero, CallbackType.STATUS_SCANN_HDD);
            int result = SdkShellScanHDD(ModalType.LUKE_HDD);
            if (result < 0 && _ErrorHandling != null)
            {
                _ErrorHandling(string.Format("Return Failed Method: {0} Return: {1}", "ScanHddDevice() - SdkShellScanHDD()", result), new EventArgs());
            }
        }

        /// <summary>
        /// Points the video-time or metadata callback at the device's handle of the view, after
        /// another window of the view took it over.
        /// </summary>
        internal static void ChangeCallbackDeviceHandle(Device device, ViewType dwViewMode, CallbackType callbackType)
        {
            if (!IsDeviceValid(device))
            {
                return;
            }

            IntPtr hDevice = GetDeviceHandle(device, dwViewMode);
            if (hDevice == IntPtr.Zero)
            {
                return;
            }

            InvokeCallback(hDevice, callbackType);
        }

        #endregion Device Info

        internal partial class CallbackClass
        {
            #region Event Fields

            // Backing fields of the events declared in SDKShell.StatusCallback.cs.
            private EventHandler _VideoTimeJumped;
            private EventHandler _HddReadSectorError;
            private EventHandler _DvrDisconnectEvent;
            private PlaybackErrorHandler _PlayBackError;
            private BufferEventHandler _BufferStatusEvent;
            private DecodedEventHandler _DecodedStatusChanged;
            private MultiFileEventHandler _MultiFileSourceUpdated;
            private PropertyChangedEventHandler _VideoTimePropertyChanged;

            #endregion Event Fields
        }
    }
}
