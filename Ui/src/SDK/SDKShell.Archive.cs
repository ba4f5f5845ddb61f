/*
 * Drives a native video SDK to export recorded footage, take snapshots, record live DVR video, set
 * blur regions and read a DVR's recorded time span, keeping native source handles in static
 * dictionaries shared across SDKShell. OpenDeviceArchive opens or reuses a source handle, archives
 * a time range to a file, then finds the .bwv files produced and converts each to per-channel
 * media files and optional XML, reporting progress through InvokeCallback. StopDeviceArchive
 * cancels native work and flags the handle in _StopArchiveDevicePtrList, which the conversion loop
 * checks before each channel. CloseDeviceArchive forgets the handle and closes it unless it is the
 * DVR handle that GetDiskTime stored in _DicCurrentDevicePtr. Failures of the archive, cancel,
 * record, snapshot and close calls are logged as text through ShellMessage. CallbackClass carries
 * status texts, progress counters and video time, and raises PropertyChanged for some of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.IO;
using System.Threading;

using Ui.Data;
using System.Windows.Interop;
using System.Runtime.CompilerServices;

/*BugID(No.5136)
<Shell SDK Error Handling>
圖資交換層發生錯誤回傳時紀錄訊息
(1)SDKShellInitialSource()
(2)SdkShellOpenSource()
*/

namespace Ui.SDK
{
    public partial class SDKShell
    {
        /// <summary>
        /// Returns false when the device is invalid, when the source cannot be opened, or when a
        /// non-DVR archive produced no .bwv file. Otherwise the result follows the last native call
        /// that ran. The call is synchronous: for DVR devices it waits for the raw archive flag to
        /// clear, then runs every conversion on the calling thread.
        /// </summary>
        internal static bool OpenDeviceArchive(Device device, DateTime startTime, DateTime endTime, string dvrFileName, Dictionary<byte, string> dicCHConvertFileName, string xmlFileName)
        {
            if (!IsDeviceValid(device))
            {
                return false;
            }

            // Two-level map from Device, then device.Key, to the archive source handle. Creating
            // the inner map and an IntPtr.Zero placeholder here means the indexer writes further
            // down cannot throw. A Zero handle marks a source that is not opened yet.
            Dictionary<string, IntPtr> dicDevicePtr;
            if (_DicArchiveDevicePtr.ContainsKey(device))
            {
                dicDevicePtr = _DicArchiveDevicePtr[device];
            }
            else
            {
                dicDevicePtr = new Dictionary<string, IntPtr>();
                _DicArchiveDevicePtr.Add(device, dicDevicePtr);
            }

            IntPtr devicePtr = IntPtr.Zero;
            if (dicDevicePtr.ContainsKey(device.Key))
            {
                devicePtr = dicDevicePtr[device.Key];
            }
            else
            {
                dicDevicePtr.Add(device.Key, IntPtr.Zero);
            }

            // A DVR whose key already has a handle from GetDiskTime reuses that handle and records
            // it as the archive handle, so no new source is opened. CloseDeviceArchive later sees
            // it is shared and leaves it open.
            if (device.Type == DeviceType.DEVICE_DVR && _DicCurrentDevicePtr.ContainsKey(device.Key))
            {
                devicePtr = _DicCurrentDevicePtr[device.Key];
                dicDevicePtr[device.Key] = devicePtr;
            }

            int result = 0;
            // A new source is initialised and opened in ARCHIVE view only when no handle was
            // found. A reused handle goes straight to archiving.
            if (devicePtr == IntPtr.Zero)
            {
                InitShell();
                OPEN_DEVICE_PARAM_T deviceParam = CreateDeviceParam(device);
                // Multi-file devices are initialised with the single-file source type. The
                // multi-file case is handled later by calling SdkShellArchiveMultiFiles instead of
                // SdkShellArchive.
                DeviceType sourceType = device.Type == DeviceType.DEVICE_MULTI_FILE ? DeviceType.DEVICE_FILE : device.Type;
                ModalType modal = GetDeviceModal(device);
                result = SdkShellInitialSource(ref devicePtr, sourceType, modal, 0);
                // A failed initialisation is only logged here. Execution continues to the open
                // call with whatever handle came back, and the open call's result decides whether
                // the method returns early.
                if (result < 0)
                {
                    string message = string.Format("Return Failed Method: {0} Return: {1}", "<#:5217> OpenDeviceArchive() - SdkShellInitialSource()", result);
                    if (ShellMessage != null)
                    {
                        ShellMessage(message, new EventArgs());
                    }
                }

                if (ShellMessage != null)
                {
                    ShellMessage("OpenDeviceArchive() - SdkShellOpenSource() start", new EventArgs());
                }
                // The handle is registered with its modal before SdkShellOpenSource runs.
                AddCurrentOpenSource(device, deviceParam.dwModal, devicePtr);
                result = SdkShellOpenSource(devicePtr, ref deviceParam, ViewType.ARCHIVE, 0);
                if (ShellMessage != null)
                {
                    ShellMessage("OpenDeviceArchive() - SdkShellOpenSource() end", new EventArgs());
                }

                if (result < 0)
                {
                    string message = string.Format("Return Failed Method: {0} Return: {1}", "<#:5242> OpenDeviceArchive() - SdkShellOpenSource()", result);
                    if (ShellMessage != null)
                    {
                        ShellMessage(message, new EventArgs());
                    }
                    // _IsDeviceSourceValid acts as a latch. ShellSourceInvalid is raised only when
                    // the flag goes from true to false, so repeated open failures raise it once
                    // until the flag is set true again.
                    if (_IsDeviceSourceValid)
                    {
                        _IsDeviceSourceValid = false;
                        if (ShellSourceInvalid != null)
                        {
                            ShellSourceInvalid(49, new EventArgs());
                        }
                    }
                    return false;
                }

                if (ShellMessage != null)
                {
                    ShellMessage("Open source to archive, device type:" + device.Type, new EventArgs());
                }
                // Storing the opened handle lets a later call for the same device find it in the
                // lookup above and skip initialising and opening.
                dicDevicePtr[device.Key] = devicePtr;
            }

            if (result < 0)
            {
                return false;
            }

            // AVI is the default. When channel files are given, it is replaced by the type that
            // matches the first channel file's extension.
            ConvertType convertType = ConvertType.AVI;
            int convertCount = dicCHConvertFileName == null ? 0 : dicCHConvertFileName.Count;
            bool hasXml = !string.IsNullOrEmpty(xmlFileName);
            // Step count before the output files are known: one raw archive step, one step per
            // requested channel, and one XML step, minus one when there are both channels and XML.
            // Example: 2 channels with XML gives 1 + 2 + 1 = 4, reduced to 3. 2 channels without
            // XML gives 3, and XML alone gives 2.
            int totalOfStep = 1 + convertCount + (hasXml ? 1 : 0);
            if (convertCount > 0 && hasXml)
            {
                totalOfStep--;
            }

            // Step 0 of totalOfStep reports the start of the raw archive. The conversion steps
            // later report from 1 onward.
            InvokeCallback(devicePtr, CallbackType.STATUS_ARCHIVE, totalOfStep, 0);
            // The same stamps bound the archive and every later channel and XML conversion.
            int startStamp = Share.ConvertToTimeStamp(startTime);
            int endStamp = Share.ConvertToTimeStamp(endTime);
            if (ShellMessage != null)
            {
                ShellMessage("SdkShellArchive() start", new EventArgs());
            }
            // Set whenever any channel or XML step follows the raw archive, which is exactly when
            // totalOfStep exceeds 1. The DVR wait below polls this flag.
            _IsArchiveToBwv = totalOfStep > 1;

            if (device.Type == DeviceType.DEVICE_MULTI_FILE)
            {
                List<OPEN_MULTI_FILE_PARAM_T> fileParams = new List<OPEN_MULTI_FILE_PARAM_T>(CreateMultiFileDeviceParam(device, startTime));
                List<string> fileNames = new List<string>();
                foreach (OPEN_MULTI_FILE_PARAM_T fileParam in fileParams)
                {
                    int fileStart = fileParam.nStartTime;
                    int fileEnd = fileParam.nEndTime;
                    // Keeps a file when its span overlaps the request. Example: a file spanning
                    // 100–200 is kept for a request of 150–300 (start inside), 50–150 (end inside)
                    // or 50–300 (file inside). A request of 120–180 matches the first test. A file
                    // spanning 300–400 is skipped for a request of 100–200.
                    if ((startStamp >= fileStart && startStamp <= fileEnd)
                        || (endStamp >= fileStart && endStamp <= fileEnd)
                        || (fileStart >= startStamp && fileEnd <= endStamp))
                    {
                        fileNames.Add(fileParam.szFileName);
                    }
                }
                // Only the overlapping file names are passed, in the order
                // CreateMultiFileDeviceParam returned them. The list is empty when no file
                // overlaps the range.
                result = SdkShellArchiveMultiFiles(devicePtr, 65535u, startStamp, endStamp, dvrFileName, (uint)fileNames.Count, fileNames.ToArray());
            }
            else
            {
                result = SdkShellArchive(devicePtr, 65535u, startStamp, endStamp, dvrFileName, 0u);
            }

            if (device.Type == DeviceType.DEVICE_DVR)
            {
                // Blocks the calling thread, polling once a second, until _IsArchiveToBwv becomes
                // false. Nothing in this method clears the flag, so the wait ends only when
                // another thread resets it. When no conversion follows, the flag is already false
                // and the loop is skipped.
                while (_IsArchiveToBwv)
                {
                    Thread.Sleep(1000);
                }
            }

            if (ShellMessage != null)
            {
                ShellMessage("SdkShellArchive() end", new EventArgs());
            }
            // An archive failure is logged, but the method still looks for output files. The
            // conversions below are skipped because result stays negative.
            if (result < 0)
            {
                string message = string.Format("Return Failed Method: {0} Return: {1}", "<#:5299> OpenDeviceArchive() - SdkShellArchive()", result);
                if (ShellMessage != null)
                {
                    ShellMessage(message, new EventArgs());
                }
            }

            // The archive may leave several .bwv files that start with the target's base name.
            // Example: dvrFileName C:\out\case.dvr gives the pattern case*.bwv searched in C:\out,
            // which matches case.bwv and case_1.bwv alike.
            string directory = Path.GetDirectoryName(dvrFileName);
            string searchPattern = string.Format("{0}*.bwv", Path.GetFileNameWithoutExtension(dvrFileName));
            Dictionary<string, Dictionary<byte, string>> dicFileConvertName = new Dictionary<string, Dictionary<byte, string>>();
            string[] bwvFiles = Directory.GetFiles(directory, searchPattern);
            // For non-DVR sources, finding no file means nothing was archived: the archive status
            // text is forced to 100% and the method fails. A DVR carries on even with no files,
            // and its conversion loops then run zero times.
            if (device.Type != DeviceType.DEVICE_DVR && bwvFiles.Length == 0)
            {
                _StatusCallback.ArchiveStatusText = "100%";
                return false;
            }

            if (dicCHConvertFileName != null)
            {
                // Only the first enumerated channel's extension is read, and every channel is
                // converted to that one type.
                foreach (byte channel in dicCHConvertFileName.Keys)
                {
                    convertType = Share.GetConvertType(Path.GetExtension(dicCHConvertFileName[channel]).ToLower());
                    break;
                }
                string convertExtension = Share.GetConvertExtension(convertType);
                // For each .bwv file, builds the output name of every requested channel, using
                // one-based two-digit channel numbers. Example: file case_1.bwv with channel key 0
                // gives case_1_CH01 plus the convert extension, in the same directory.
                foreach (string bwvFile in bwvFiles)
                {
                    Dictionary<byte, string> dicChannelFileName = new Dictionary<byte, string>();
                    foreach (byte channel in dicCHConvertFileName.Keys)
                    {
                        string bwvName = Path.GetFileNameWithoutExtension(bwvFile);
                        dicChannelFileName.Add(channel, Path.Combine(directory, string.Format("{0}_CH{1:D2}{2}", bwvName, channel + 1, convertExtension)));
                    }
                    // Keyed by file name only. The directory is joined back on when
                    // SdkShellFileTrans is called.
                    dicFileConvertName.Add(Path.GetFileName(bwvFile), dicChannelFileName);
                }
                // Rescales the counts now that the file count is known. Example: 2 channels with
                // XML start at 3 steps. With 3 .bwv files this adds 2 × 2 = 4 to make 7 and
                // convertCount becomes 6, then the XML branch adds 3 − 1 = 2, for 9 steps in
                // total.
                totalOfStep += convertCount * (bwvFiles.Length - 1);
                convertCount *= bwvFiles.Length;
            }

            if (hasXml)
            {
                totalOfStep += bwvFiles.Length - 1;
            }

            // A stop request recorded while the raw archive ran is discarded here. Only a
            // StopDeviceArchive call made during conversion halts the channel loop.
            if (_StopArchiveDevicePtrList.Contains(devicePtr))
            {
                _StopArchiveDevicePtrList.Remove(devicePtr);
            }

            // Conversions run only after a successful archive and when there is channel or XML
            // output to produce. Otherwise result stays the archive's return.
            if (result >= 0 && (convertCount > 0 || hasXml))
            {
                if (dicCHConvertFileName != null)
                {
                    MediaType mediaType = Share.GetMediaType(convertType);
                    // indexOfStep counts channel conversions across all files, so progress reports
                    // steps 1, 2, 3 and so on after the raw archive's step 0.
                    int indexOfStep = 0;
                    bool isStopped = false;
                    foreach (string bwvName in dicFileConvertName.Keys)
                    {
                        foreach (byte channel in dicFileConvertName[bwvName].Keys)
                        {
                            // Checked before each channel. The entry is removed as it is acted on,
                            // so it cannot stop the next archive, and isStopped carries the break
                            // out of the file loop as well.
                            if (_StopArchiveDevicePtrList.Contains(devicePtr))
                            {
                                _StopArchiveDevicePtrList.Remove(devicePtr);
                                isStopped = true;
                                break;
                            }
                            InvokeCallback(devicePtr, CallbackType.STATUS_ARCHIVE, totalOfStep, 1 + indexOfStep);
                            string convertFileName = dicFileConvertName[bwvName][channel];
                            // One bit per channel: channel key 0 gives mask 1, and key 3 gives 2^3
                            // = 8.
                            int channelMask = (int)Math.Pow(2, channel);
                            if (ShellMessage != null)
                            {
                                ShellMessage(string.Format("SdkShellFileTrans() convert CH:{0}{1} start", channel + 1, Share.GetConvertExtension(convertType)), new EventArgs());
                            }
                            result = SdkShellFileTrans(Path.Combine(directory, bwvName), 4, convertFileName, (int)mediaType, channelMask, startStamp, endStamp, 0u);
                            if (ShellMessage != null)
                            {
                                ShellMessage(string.Format("SdkShellFileTrans() convert CH:{0}{1} end", channel + 1, Share.GetConvertExtension(convertType)), new EventArgs());
                            }
                            // A failed channel is logged and the loop moves on to the next one.
                            // result keeps the return of the latest conversion.
                            if (result < 0)
                            {
                                string message = string.Format("Return Failed Method: {0} Return: {1}", "<#:5610> OpenDeviceArchive() - SdkShellFileTrans()", result);
                                if (ShellMessage != null)
                                {
                                    ShellMessage(message, new EventArgs());
                                }
                            }
                            indexOfStep++;
                        }
                        if (isStopped)
                        {
                            break;
                        }
                    }
                }

                if (hasXml)
                {
                    // The XML counter starts again from zero, separate from the channel counter.
                    // Each .bwv gets an XML file beside it with only the extension changed.
                    int xmlIndexOfStep = 0;
                    foreach (string bwvFile in bwvFiles)
                    {
                        InvokeCallback(devicePtr, CallbackType.STATUS_ARCHIVE, totalOfStep, 1 + xmlIndexOfStep);
                        if (ShellMessage != null)
                        {
                            ShellMessage("SdkShellFileTrans() convert XML start", new EventArgs());
                        }
                        string xmlFile = Path.ChangeExtension(bwvFile, Share.GetConvertExtension(ConvertType.XML));
                        result = SdkShellFileTrans(bwvFile, 4, xmlFile, 272, 0, startStamp, endStamp, 0u);
                        if (ShellMessage != null)
                        {
                            ShellMessage("SdkShellFileTrans() convert XML end", new EventArgs());
                        }
                        xmlIndexOfStep++;
                    }
                }
            }

            // Success follows the last native call that ran: the last XML or channel conversion
            // when any ran, otherwise the archive call.
            return result >= 0;
        }

        /// <summary>
        /// Cancels the archive and any file conversion for the device's archive handle, and flags
        /// that handle so OpenDeviceArchive's channel loop stops before its next channel. Returns
        /// false only when the device is invalid or has no archive handle. Cancel failures are
        /// logged and the method still returns true.
        /// </summary>
        internal static bool StopDeviceArchive(Device device)
        {
            if (!IsDeviceValid(device))
            {
                return false;
            }
            if (!_DicArchiveDevicePtr.ContainsKey(device) || !_DicArchiveDevicePtr[device].ContainsKey(device.Key))
            {
                return false;
            }

            IntPtr devicePtr = _DicArchiveDevicePtr[device][device.Key];
            if (ShellMessage != null)
            {
                ShellMessage("SdkShellCancelArchive() start", new EventArgs());
            }
            int result = SdkShellCancelArchive(devicePtr);
            if (ShellMessage != null)
            {
                ShellMessage("SdkShellCancelArchive() end", new EventArgs());
            }
            if (result < 0)
            {
                string message = string.Format("Return Failed Method: {0} Return: {1}", "<#:5421> SdkShellCancelArchive()", result);
                if (ShellMessage != null)
                {
                    ShellMessage(message, new EventArgs());
                }
            }

            if (ShellMessage != null)
            {
                ShellMessage("SdkShellCancelTrans() start", new EventArgs());
            }
            // SdkShellCancelTrans takes no handle, so it is called whether or not a conversion is
            // running for this device.
            result = SdkShellCancelTrans();
            if (ShellMessage != null)
            {
                ShellMessage("SdkShellCancelTrans() end", new EventArgs());
            }
            if (result < 0)
            {
                string message = string.Format("Return Failed Method: {0} Return: {1}", "<#:5446> SdkShellCancelTrans()", result);
                if (ShellMessage != null)
                {
                    ShellMessage(message, new EventArgs());
                }
            }

            if (ShellMessage != null)
            {
                ShellMessage("Cancel archiving source, device type:" + device.Type, new EventArgs());
            }
            // The handle is added only once. OpenDeviceArchive removes the entry when it reaches
            // the conversion stage and when it acts on the entry.
            if (!_StopArchiveDevicePtrList.Contains(devicePtr))
            {
                _StopArchiveDevicePtrList.Add(devicePtr);
            }
            return true;
        }

        /// <summary>
        /// Removes the device's archive handle from _DicArchiveDevicePtr and closes the native
        /// source, unless it is the DVR handle still held in _DicCurrentDevicePtr. Returns false
        /// only for an invalid device or a missing handle.
        /// </summary>
        internal static bool CloseDeviceArchive(Device device)
        {
            if (!IsDeviceValid(device))
            {
                return false;
            }
            if (!_DicArchiveDevicePtr.ContainsKey(device) || !_DicArchiveDevicePtr[device].ContainsKey(device.Key))
            {
                return false;
            }

            IntPtr devicePtr = _DicArchiveDevicePtr[device][device.Key];
            bool isSharedPtr = false;
            if (device.Type == DeviceType.DEVICE_DVR
                && _DicCurrentDevicePtr.ContainsKey(device.Key))
            {
                // A DVR archive that reused GetDiskTime's handle shares it. Closing it here would
                // leave a closed handle in _DicCurrentDevicePtr.
                isSharedPtr = devicePtr == _DicCurrentDevicePtr[device.Key];
            }

            // The map entries are removed before closing, so a close failure still leaves the
            // device unregistered. An inner map that becomes empty also drops the Device entry.
            _DicArchiveDevicePtr[device].Remove(device.Key);
            if (_DicArchiveDevicePtr[device].Count <= 0)
            {
                _DicArchiveDevicePtr.Remove(device);
            }

            if (!isSharedPtr)
            {
                CloseShellSource(devicePtr, GetDeviceModal(device));
            }

            if (ShellMessage != null)
            {
                ShellMessage("Close archiving source, device type:" + device.Type, new EventArgs());
            }
            return true;
        }

        /// <summary>
        /// Finds the render handle by device type, view mode, device key and current channel, then
        /// writes a snapshot through it. Returns false only for an invalid device or a zero view
        /// mode. A missing handle at any level means no snapshot is taken, and a failed snapshot is
        /// only logged, yet both cases return true.
        /// </summary>
        internal static bool DeviceSnapshoted(Device device, ViewType dwViewMode, string fileName, SNAPSHOT_INFO snapshot_info)
        {
            if (!IsDeviceValid(device) || dwViewMode == 0)
            {
                return false;
            }

            // Any level may be missing, so every lookup is guarded and a null carries down to the
            // final check.
            Dictionary<ViewType, Dictionary<string, Dictionary<int, IntPtr>>> dicViewRenderPtr = null;
            if (_DicViewDeviceCHRenderPtr.ContainsKey(device.Type))
            {
                dicViewRenderPtr = _DicViewDeviceCHRenderPtr[device.Type];
            }

            Dictionary<string, Dictionary<int, IntPtr>> dicDeviceRenderPtr = null;
            if (dicViewRenderPtr != null && dicViewRenderPtr.ContainsKey(dwViewMode))
            {
                dicDeviceRenderPtr = dicViewRenderPtr[dwViewMode];
            }

            Dictionary<int, IntPtr> dicChannelRenderPtr = null;
            if (dicDeviceRenderPtr != null && dicDeviceRenderPtr.ContainsKey(device.Key))
            {
                dicChannelRenderPtr = dicDeviceRenderPtr[device.Key];
            }

            // The snapshot is taken only when the device's current channel, cast to int, has its
            // own render handle.
            if (dicChannelRenderPtr != null && dicChannelRenderPtr.ContainsKey((int)device.CurrentChannel))
            {
                IntPtr renderPtr = dicChannelRenderPtr[(int)device.CurrentChannel];
                int result = SdkShellSnapshot(renderPtr, fileName, snapshot_info);
                if (result < 0)
                {
                    string message = string.Format("Return Failed Method: {0} Return: {1}", "<#:5545> SdkShellSnapshot()", result);
                    if (ShellMessage != null)
                    {
                        ShellMessage(message, new EventArgs());
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Starts live recording of the CHANNEL_MAP channels into fileName on the DVR's live-view
        /// handle. Non-DVR devices and devices with no live-view handle return false without
        /// calling the SDK. Otherwise the result is the start call's return.
        /// </summary>
        internal static bool OpenDeviceRecord(Device device, string fileName)
        {
            if (!IsDeviceValid(device) || device.Type != DeviceType.DEVICE_DVR)
            {
                return false;
            }

            IntPtr devicePtr = GetDeviceHandle(device, ViewType.LIVE_VIEW);
            if (devicePtr == IntPtr.Zero)
            {
                return false;
            }

            if (ShellMessage != null)
            {
                ShellMessage("OpenDeviceRecord() - SdkShellStartLiveRec() start", new EventArgs());
            }
            int result = SdkShellStartLiveRec(devicePtr, CHANNEL_MAP, fileName);
            if (ShellMessage != null)
            {
                ShellMessage("vOpenDeviceRecord() - SdkShellStartLiveRec() end" + device.Type, new EventArgs());
            }
            if (result < 0)
            {
                string message = string.Format("Return Failed Method: {0} Return: {1}", "<#:5595> SdkShellStartLiveRec()", result);
                if (ShellMessage != null)
                {
                    ShellMessage(message, new EventArgs());
                }
            }
            return result >= 0;
        }

        /// <summary>
        /// Stops live recording on the DVR's live-view handle. Once the handle checks pass, it
        /// returns true even when the stop call fails, which is only logged.
        /// </summary>
        internal static bool StopDeviceRecord(Device device)
        {
            if (!IsDeviceValid(device) || device.Type != DeviceType.DEVICE_DVR)
            {
                return false;
            }

            IntPtr devicePtr = GetDeviceHandle(device, ViewType.LIVE_VIEW);
            if (devicePtr == IntPtr.Zero)
            {
                return false;
            }

            if (ShellMessage != null)
            {
                ShellMessage("vOpenDeviceRecord() - SdkShellStopLiveRec() start" + device.Type, new EventArgs());
            }
            int result = SdkShellStopLiveRec(devicePtr);
            if (ShellMessage != null)
            {
                ShellMessage("vOpenDeviceRecord() - SdkShellStopLiveRec() end" + device.Type, new EventArgs());
            }
            if (result < 0)
            {
                string message = string.Format("Return Failed Method: {0} Return: {1}", "<#:5644> SdkShellStopLiveRec()", result);
                if (ShellMessage != null)
                {
                    ShellMessage(message, new EventArgs());
                }
            }

            if (ShellMessage != null)
            {
                ShellMessage("Live view stop recording, device type:" + device.Type, new EventArgs());
            }
            return true;
        }

        /// <summary>
        /// Closes the native source with its modal, then releases the handle.
        /// </summary>
        private static bool CloseShellSource(IntPtr ptr, ModalType dwModal)
        {
            if (ShellMessage != null)
            {
                ShellMessage("CloseShellSource() - SdkShellCloseSource() start", new EventArgs());
            }
            int result = SdkShellCloseSource(ptr, dwModal);
            if (ShellMessage != null)
            {
                ShellMessage("CloseShellSource() - SdkShellCloseSource() end", new EventArgs());
            }
            if (ShellMessage != null)
            {
                ShellMessage("Close source to get device info star, device type:" + dwModal, new EventArgs());
            }
            if (result < 0)
            {
                string message = string.Format("Return Failed Method: {0} Return: {1}", "<#:5697> SdkShellCloseSource()", result);
                if (ShellMessage != null)
                {
                    ShellMessage(message, new EventArgs());
                }
            }

            if (ShellMessage != null)
            {
                ShellMessage("CloseDeviceView() - SdkShellReleaseSource() start, device type:" + dwModal, new EventArgs());
            }
            // The release is attempted whatever the close returned. result is overwritten, so a
            // close failure shows only in the log and the return value reflects the release alone.
            result = SdkShellReleaseSource(ptr);
            if (ShellMessage != null)
            {
                ShellMessage("CloseDeviceView() - SdkShellReleaseSource() end, device type:" + dwModal, new EventArgs());
            }
            if (result < 0)
            {
                string message = string.Format("Return Failed Method: {0} Return: {1}", "<#:5734> SdkShellReleaseSource()", result);
                if (ShellMessage != null)
                {
                    ShellMessage(message, new EventArgs());
                }
            }
            return result >= 0;
        }

        /// <summary>
        /// Resolves the view handle for the view type, device and channel, then forwards the action
        /// to the SDK. A non-negative return counts as success, and failures are not logged.
        /// </summary>
        internal static bool SetBlurMode(ViewType viewType, Device device, int ch, int action, bool isRedraw)
        {
            IntPtr viewPtr = GetDeviceViewHandle(viewType, device, ch);
            int result = SdkShellSetBlurMode(viewPtr, action, isRedraw);
            return result >= 0;
        }

        /// <summary>
        /// Same pattern as SetBlurMode, passing a blur level instead of an action.
        /// </summary>
        internal static bool SetBlurLevel(ViewType viewType, Device device, int ch, int level, bool isRedraw)
        {
            IntPtr viewPtr = GetDeviceViewHandle(viewType, device, ch);
            int result = SdkShellSetBlurLevel(viewPtr, level, isRedraw);
            return result >= 0;
        }

        internal static bool BlurAction(ViewType viewType, Device device, int ch, int rectNo, Rect rect, int action, bool isRedraw)
        {
            IntPtr viewPtr = GetDeviceViewHandle(viewType, device, ch);
            // WPF Rect holds doubles, and each edge is truncated toward zero. Example: Rect(10.7,
            // 20.2, 30, 40) has Right 40.7 and Bottom 60.2, which gives left 10, top 20, right 40,
            // bottom 60.
            RECT blurRect;
            blurRect.left = (int)rect.Left;
            blurRect.top = (int)rect.Top;
            blurRect.right = (int)rect.Right;
            blurRect.bottom = (int)rect.Bottom;
            int result = SdkShellBlurAction(viewPtr, action, rectNo, blurRect, isRedraw);
            return result >= 0;
        }

        /// <summary>
        /// Opens a new DVR source in SEARCH view, reads the recorded start and end times into the
        /// ref arguments, and keeps that source open by storing its handle in _DicCurrentDevicePtr,
        /// where OpenDeviceArchive and CloseDeviceArchive look for it. Non-DVR devices return false
        /// at once. When a native call fails, the ref values keep their input.
        /// </summary>
        internal static bool GetDiskTime(Device device, ref uint startTime, ref uint endTime)
        {
            // Starts negative, so any path that skips the SDK calls reports failure.
            int result = int.MinValue;
            if (device.Type != DeviceType.DEVICE_DVR)
            {
                return false;
            }

            try
            {
                InitShell();
                IntPtr devicePtr = IntPtr.Zero;
                OPEN_DEVICE_PARAM_T deviceParam = CreateDeviceParam(device);
                result = SdkShellInitialSource(ref devicePtr, device.Type, deviceParam.dwModal, 0);
                if (result < 0)
                {
                    return false;
                }
                result = SdkShellOpenSource(devicePtr, ref deviceParam, ViewType.SEARCH, 0);
                if (result < 0)
                {
                    // The source was initialised and opened, so it must be closed and released
                    // before returning. After an initialisation failure above there is nothing to
                    // close.
                    CloseShellSource(devicePtr, deviceParam.dwModal);
                    return false;
                }

                // Unmanaged buffer sized for DISK_TIME_INFO. It is freed on the read-failure path
                // and after the struct has been copied out.
                IntPtr infoPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DISK_TIME_INFO)));
                result = SdkShellGetDiskTimeInfo(devicePtr, infoPtr);
                if (result < 0)
                {
                    Marshal.FreeHGlobal(infoPtr);
                    CloseShellSource(devicePtr, deviceParam.dwModal);
                    return false;
                }
                DISK_TIME_INFO diskTimeInfo = (DISK_TIME_INFO)Marshal.PtrToStructure(infoPtr, typeof(DISK_TIME_INFO));
                startTime = diskTimeInfo.rec_start_time;
                endTime = diskTimeInfo.rec_end_time;
                Marshal.FreeHGlobal(infoPtr);

                // Adds or replaces the entry for the key. The handle stays open so later DVR
                // archives can reuse it.
                if (!_DicCurrentDevicePtr.ContainsKey(device.Key))
                {
                    _DicCurrentDevicePtr.Add(device.Key, devicePtr);
                }
                else
                {
                    _DicCurrentDevicePtr[device.Key] = devicePtr;
                }
            }
            catch (Exception ex)
            {
                if (ShellMessage != null)
                {
                    ShellMessage("***** GetDiskTime Exception + " + ex.Message, new EventArgs());
                }
                result = int.MinValue;
            }
            // Reflects the last SDK call made; an exception is logged and returns false.
            return result >= 0;
        }

        /// <summary>
        /// Splits the packed value by METADATA_GPS_DEGREE_MULTIPLE: the integer quotient gives
        /// whole degrees, and the remainder divided by 600000 is added as a fraction. A positive
        /// direction negates the result, while zero or a negative direction keeps it positive.
        /// </summary>
        internal static double ConvertLonLatValueToDouble(uint uiValue, int direction)
        {
            uint degree = uiValue / METADATA_GPS_DEGREE_MULTIPLE;
            uint minute = uiValue - degree * METADATA_GPS_DEGREE_MULTIPLE;
            double value = degree + minute / 600000d;
            if (direction > 0)
            {
                value *= -1d;
            }
            return value;
        }

        /// <summary>
        /// Returns null when no status callback exists yet. Otherwise returns the latest VideoTime,
        /// which may itself be null.
        /// </summary>
        internal static DateTime? GetCurrentDeviceVideoTime()
        {
            if (_StatusCallback == null)
            {
                return null;
            }
            return _StatusCallback.VideoTime;
        }

        private static Dictionary<DeviceType, Dictionary<string, IntPtr>> _DicSharedDevicePtr = new Dictionary<DeviceType, Dictionary<string, IntPtr>>();
        private static Dictionary<DeviceType, Dictionary<string, object>> _DicDeviceInfo = new Dictionary<DeviceType, Dictionary<string, object>>();
        private static Dictionary<DeviceType, Dictionary<string, IntPtr>> _DicSearchDevicePtr = new Dictionary<DeviceType, Dictionary<string, IntPtr>>();
        private static Dictionary<DeviceType, Dictionary<string, IntPtr>> _DicGpsDevicePtr = new Dictionary<DeviceType, Dictionary<string, IntPtr>>();
        /// <summary>
        /// Archive handles by Device and then device.Key. OpenDeviceArchive writes them and
        /// CloseDeviceArchive removes them.
        /// </summary>
        private static Dictionary<Device, Dictionary<string, IntPtr>> _DicArchiveDevicePtr = new Dictionary<Device, Dictionary<string, IntPtr>>();
        /// <summary>
        /// Handles opened by GetDiskTime, by device key. A DVR archive reuses and shares them.
        /// </summary>
        private static Dictionary<string, IntPtr> _DicCurrentDevicePtr = new Dictionary<string, IntPtr>();
        private static Dictionary<ModalType, Dictionary<string, IntPtr>> _DicCurrentOpenSourcePtr = new Dictionary<ModalType, Dictionary<string, IntPtr>>();
        private static Dictionary<DeviceType, Dictionary<ViewType, Dictionary<string, IntPtr>>> _DicViewDevicePtr = new Dictionary<DeviceType, Dictionary<ViewType, Dictionary<string, IntPtr>>>();
        private static Dictionary<DeviceType, Dictionary<ViewType, Dictionary<string, ViewInfoType>>> _DicViewDeviceStreamCtrl = new Dictionary<DeviceType, Dictionary<ViewType, Dictionary<string, ViewInfoType>>>();
        private static Dictionary<DeviceType, Dictionary<ViewType, Dictionary<string, Speed>>> _DicViewDeviceSpeed = new Dictionary<DeviceType, Dictionary<ViewType, Dictionary<string, Speed>>>();
        /// <summary>
        /// Render handles by device type, view type, device key and channel number.
        /// DeviceSnapshoted reads from this map.
        /// </summary>
        private static Dictionary<DeviceType, Dictionary<ViewType, Dictionary<string, Dictionary<int, IntPtr>>>> _DicViewDeviceCHRenderPtr = new Dictionary<DeviceType, Dictionary<ViewType, Dictionary<string, Dictionary<int, IntPtr>>>>();
        private static List<IntPtr> _StopSearchDiskmapDevicePtrList = new List<IntPtr>();
        private static List<IntPtr> _StopSearchGpsDevicePtrList = new List<IntPtr>();
        private static List<IntPtr> _StopSearchEventDevicePtrList = new List<IntPtr>();
        /// <summary>
        /// Archive handles with a pending stop. StopDeviceArchive adds them and OpenDeviceArchive
        /// consumes them.
        /// </summary>
        private static List<IntPtr> _StopArchiveDevicePtrList = new List<IntPtr>();
        private static Dictionary<DeviceType, Dictionary<IntPtr, MetadataParse>> _DicDeviceMetadata = new Dictionary<DeviceType, Dictionary<IntPtr, MetadataParse>>();
        private static List<IntPtr> _ResetMetadataDevicePtrList = new List<IntPtr>();
        private static List<string> _FailedDeviceList = new List<string>();
        private static bool _IsInit = false;

        /// <summary>
        /// Property names passed to PropertyChanged by the CallbackClass setters, so subscribers
        /// can compare against these fields.
        /// </summary>
        public static string MetadataParseName = "MetadataParse";
        public static string StatusTextName = "StatusText";
        public static string ArchiveStatusTextName = "ArchiveStatusText";
        public static string VideoTimeName = "VideoTime";
        public static string BufferStartTimeName = "BufferStartTime";
        public static string BufferEndTimeName = "BufferEndTime";

        public static List<string> _InputNameList = new List<string>();

        private static uint _FragId = 0u;
        private static CallbackClass _StatusCallback = null;
        private static CallbackClass _MetadataCallback = null;
        /// <summary>
        /// Cleared when an archive source fails to open. ShellSourceInvalid is raised only on that
        /// change from true to false.
        /// </summary>
        private static bool _IsDeviceSourceValid = true;
        private static bool _IsMultiFileSource = false;
        private static bool _ResumeOtherSearch = false;
        private static bool _IsStartMultiFileSearchDiskmap = false;
        private static bool _IsStopMultiFilePreviousSearchDiskmap = false;
        private static bool _IsForceResetAllVideoMap = false;
        private static uint _AudioVideoMap = 0u;

        internal partial class CallbackClass : INotifyPropertyChanged
        {		
            /// <summary>
            /// Both status texts start as LOADING and both callback types as NONE_TYPE until a
            /// callback is configured.
            /// </summary>
            public CallbackClass()
            {
                _VideoTime = null;
                _StatusText = "LOADING";
                _ArchiveStatusText = "LOADING";
                _CallbackType = CallbackType.NONE_TYPE;
                _ExtCallbackType = CallbackType.NONE_TYPE;
            }

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// MetadataParse and VideoTime raise this through their setters. Inital, the handles
            /// and the callback types change without notification.
            /// </summary>
            protected void OnPropertyChanged(string name)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }

            public bool Inital
            {
                get { return _Inital; }
                set
                {
                    _Inital = value;
                }
            }

            public IntPtr DeviceHandle
            {
                get { return _DeviceHandle; }
                set { _DeviceHandle = value; }
            }

            public CallbackType CallbackType
            {
                get { return _CallbackType; }
                set { _CallbackType = value; }
            }

            public IntPtr ExtHandle
            {
                get
                {
                    return _ExtHandle;
                }

                set
                {
                    _ExtHandle = value;
                }
            }

            public CallbackType ExtCallbackType
            {
                get { return _ExtCallbackType; }
                set { _ExtCallbackType = value; }
            }

            /// <summary>
            /// Write-only: callers can set the pause flag but cannot read it back through this
            /// property.
            /// </summary>
            public bool PausedCallback
            {
                set
                {
                    _PausedCallback = value;
                }
            }

            /// <summary>
            /// Stores the async callback for any type, but resets the status text only for event,
            /// diskmap, archive and HDD-scan callbacks. Archive also resets the archive text. HDD
            /// scan starts with an empty device list, clearing the existing list when there is one.
            /// </summary>
            internal void SetAsyncCallback(CallbackType callbackType, AsyncCallback callback)
            {
                AsyncInvokeCallback = callback;
                if (callbackType == CallbackType.STATUS_EVENT
                    || callbackType == CallbackType.STATUS_DISKMAP
                    || callbackType == CallbackType.STATUS_ARCHIVE
                    || callbackType == CallbackType.STATUS_SCANN_HDD)            
                {
                    _StatusText = "LOADING";
                    if (callbackType == CallbackType.STATUS_ARCHIVE)
                    {
                        _ArchiveStatusText = "LOADING";
                    }
                    if (callbackType == CallbackType.STATUS_SCANN_HDD)
                    {
                        if (_HddDeviceList == null)
                        {
                            _HddDeviceList = new List<Device>();
                        }
                        else
                        {
                            _HddDeviceList.Clear();
                        }
                    }
                }
            }

            public MetadataParse MetadataParse
            {
                get { return _MetadataParse; }
                internal set
                {
                    _MetadataParse = value;
                    OnPropertyChanged(SDKShell.MetadataParseName);
                }
            }

            public DateTime? VideoTime
            {
                get { return _VideoTime; }
                set
                {
                    _VideoTime = value;
                    OnPropertyChanged(SDKShell.VideoTimeName);
                }
            }

            public event EventHandler BufferReday;
            public event EventHandler BufferClosed;
            public event EventHandler CalendarReday;
            public event PlaybackErrorHandler PlaybackError;
            public event BufferEventHandler BufferEventCompleted;
            public event DecodedEventHandler DecodedCompleted;
            public event MultiFileEventHandler MultiFileCompleted;

            private bool _Inital;
            private CallbackType _CallbackType;
            private CallbackType _ExtCallbackType;
            private bool _PausedCallback;
            private AsyncCallback AsyncInvokeCallback;
            private bool _IsBufferReday;
            private int _TotalOfStep;
            private int _IndexOfStep;
            private string _StatusText;
            private int _TotalArchiveOfStep;
            private int _IndexArchiveOfStep;
            private string _ArchiveStatusText;
            private bool _IsDrawingGraph;
            private bool _IsNeedUpdateDrawingGraph;
            private List<Device> _HddDeviceList;

            private IntPtr _DeviceHandle = IntPtr.Zero;

            private IntPtr _ExtHandle = IntPtr.Zero;

            /// <summary>
            /// Starts as an empty MetadataParse rather than null, so readers get an object before
            /// any metadata arrives.
            /// </summary>
            private MetadataParse _MetadataParse = new MetadataParse();

            private DateTime? _VideoTime = null;
            private DateTime? _BufferStartTime = null;
            private DateTime? _BufferEndTime = null;

            internal SDKShell.DeviceStatusCallback StatusCallback = null;
            internal SDKShell.DeviceMetadataCallback MetadataCallback = null;
            public event PropertyChangedEventHandler LoadedMetadataDataEvent = null;
        }
    }
}
