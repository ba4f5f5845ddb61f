/*
 * Manages per-device view state for the SDK shell. It closes a device's render window and source,
 * sends stream-control, play-time and audio settings to the native SDK, and derives channel
 * bitmasks. State lives in static nested dictionaries keyed by device type, view type, device key
 * and channel. _DicViewDeviceCHRenderPtr holds per-channel render pointers, DVR devices keep one
 * source handle per view in _DicViewDevicePtr, other types share one handle per key in
 * _DicSharedDevicePtr, and GetDeviceHandle picks between the two. ResetViewInfoMap and PauseStream
 * act only after ViewInfoControl has stored a stream control and speed for the same type, view and
 * key. SDK failures are mostly reported as text through the optional _ErrorHandling delegate
 * rather than thrown, and the bool methods return true only when the last SDK result they kept is
 * zero or more.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using Ui.Data;


namespace Ui.SDK
{
    public partial class SDKShell
    {
        #region Methods

        /// <summary>
        /// Close device view.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="dwViewMode">The view mode.</param>
        /// <returns>The operation result.</returns>
        internal static bool CloseDeviceView(Device device, ViewType dwViewMode)
        {
            // Rejects an invalid device, or a view type whose numeric value is zero, before any
            // dictionary is read.
            if (!IsDeviceValid(device) || 0 == (uint)dwViewMode)
            {
                return false;
            }

            // Int32.MinValue means no SDK result yet. Each SDK call below overwrites it, and only
            // the value after the release call decides a true result.
            int ret = Int32.MinValue;

            // Walks _DicViewDeviceCHRenderPtr one level at a time: device type, then view type,
            // then device key, then channel. A missing level leaves the later variables null, and
            // the method then ends with false.
            Dictionary<ViewType, Dictionary<string, Dictionary<int, IntPtr>>> dic1 = null;
            if (_DicViewDeviceCHRenderPtr.ContainsKey(device.Type))
            {
                dic1 = _DicViewDeviceCHRenderPtr[device.Type];
            }

            Dictionary<string, Dictionary<int, IntPtr>> dic2 = null;
            if ((null != dic1) && dic1.ContainsKey(dwViewMode))
            {
                dic2 = dic1[dwViewMode];
            }

            Dictionary<int, IntPtr> dic3 = null;
            if ((null != dic2) && dic2.ContainsKey(device.Key))
            {
                dic3 = dic2[device.Key];
            }

            if ((null != dic3) && dic3.ContainsKey((int)device.CurrentChannel))
            {
                // Only the window for the device's current channel is removed. Other channels of
                // the same device key keep their render pointers.
                IntPtr phRender = dic3[(int)device.CurrentChannel];
                try
                {
                    // A negative result or an exception is only reported through _ErrorHandling.
                    // In either case the bookkeeping below still removes the channel entry.
                    ret = SdkShellRemoveVideoWindow(phRender);
                    if (ret < 0)
                    {
                        string debugMsg = string.Format("Return Failed Method: {0} Return: {1}", "<#:4400> CloseDeviceView() - SdkShellRemoveVideoWindow()", ret);
                        // _ErrorHandling is optional and serves as a text log, so every report
                        // first checks it for null.
                        if (null != _ErrorHandling)
                        {
                            _ErrorHandling(debugMsg, new EventArgs());
                        }
                    }
                }
                catch (Exception ex)
                {
                    string debugMsg = string.Format("Exception Method: {0} ExMsg: {1}", "<#:4408> CloseDeviceView() - SdkShellRemoveVideoWindow()", ex.Message);
                    if (null != _ErrorHandling)
                    {
                        _ErrorHandling(debugMsg, new EventArgs());
                    }
                }

                // The channel entry is removed first so that the emptiness checks below can tell
                // whether this was the last open channel for the device key.
                dic3.Remove((int)device.CurrentChannel);

                // The source is torn down only when the last channel of this device key in this
                // view is closed. Otherwise everything below is skipped and the method returns
                // false. Example: with channels 0 and 2 open, closing 2 leaves one entry, so the
                // source stays open.
                if (0 >= dic3.Count)
                {
                    // Empty inner dictionaries are pruned upward (key, then view, then type), so
                    // ContainsKey checks elsewhere, and the count test that fires the video-time
                    // callback, see no stale empty levels.
                    dic2.Remove(device.Key);

                    if (0 >= dic2.Count)
                    {
                        dic1.Remove(dwViewMode);

                        if (0 >= dic1.Count)
                        {
                            _DicViewDeviceCHRenderPtr.Remove(device.Type);
                        }
                    }

                    // Drops the stored stream control for this key and view. ResetViewInfoMap and
                    // PauseStream require it, so after this they do nothing for the closed view.
                    if (_DicViewDeviceStreamCtrl.ContainsKey(device.Type) &&
                        _DicViewDeviceStreamCtrl[device.Type].ContainsKey(dwViewMode) &&
                        _DicViewDeviceStreamCtrl[device.Type][dwViewMode].ContainsKey(device.Key))
                    {
                        _DicViewDeviceStreamCtrl[device.Type][dwViewMode].Remove(device.Key);

                        if (0 >= _DicViewDeviceStreamCtrl[device.Type][dwViewMode].Count)
                        {
                            _DicViewDeviceStreamCtrl[device.Type].Remove(dwViewMode);

                            if (0 >= _DicViewDeviceStreamCtrl[device.Type].Count)
                            {
                                _DicViewDeviceStreamCtrl.Remove(device.Type);
                            }
                        }
                    }

                    // The stored speed is pruned the same way. The control and speed dictionaries
                    // are cleaned separately, each only if its own entry exists.
                    if (_DicViewDeviceSpeed.ContainsKey(device.Type) &&
                        _DicViewDeviceSpeed[device.Type].ContainsKey(dwViewMode) &&
                        _DicViewDeviceSpeed[device.Type][dwViewMode].ContainsKey(device.Key))
                    {
                        _DicViewDeviceSpeed[device.Type][dwViewMode].Remove(device.Key);

                        if (0 >= _DicViewDeviceSpeed[device.Type][dwViewMode].Count)
                        {
                            _DicViewDeviceSpeed[device.Type].Remove(dwViewMode);

                            if (0 >= _DicViewDeviceSpeed[device.Type].Count)
                            {
                                _DicViewDeviceSpeed.Remove(device.Type);
                            }
                        }
                    }

                    // DVR sources are opened per view, so their handle is looked up under this
                    // view. Other device types share one handle per key across all views.
                    if (DeviceType.DEVICE_DVR == device.Type)
                    {
                        if (_DicViewDevicePtr.ContainsKey(device.Type) &&
                        _DicViewDevicePtr[device.Type].ContainsKey(dwViewMode) &&
                        _DicViewDevicePtr[device.Type][dwViewMode].ContainsKey(device.Key))
                        {
                            IntPtr hDevice = _DicViewDevicePtr[device.Type][dwViewMode][device.Key];

                                // The handle entry is removed before SdkShellCloseSource runs, so
                                // GetDeviceHandle already returns IntPtr.Zero for this view during
                                // the close.
                                _DicViewDevicePtr[device.Type][dwViewMode].Remove(device.Key);

                            if (0 >= _DicViewDevicePtr[device.Type][dwViewMode].Count)
                            {
                                _DicViewDevicePtr[device.Type].Remove(dwViewMode);

                                if (0 >= _DicViewDevicePtr[device.Type].Count)
                                {
                                    _DicViewDevicePtr.Remove(device.Type);
                                }
                            }

                            // The start and end messages around the close call show in the log
                            // whether the native call returned.
                            if (null != _ErrorHandling)
                            {
                                string debugMsg = "CloseDeviceView() - SdkShellCloseSource() start";
                                _ErrorHandling(debugMsg, new EventArgs());
                            }

                            // Closes the source, then releases it further down. A negative close
                            // result is only logged, because ret is overwritten by the release
                            // call.
                            ret = SdkShellCloseSource(hDevice, GetDeviceModal(device));

                            if (null != _ErrorHandling)
                            {
                                string debugMsg = "CloseDeviceView() - SdkShellCloseSource() end";
                                _ErrorHandling(debugMsg, new EventArgs());
                            }

                            if (ret < 0)
                            {
                                string debugMsg = string.Format("Return Failed Method: {0} Return: {1}", "<#:4487> CloseDeviceView() - SdkShellCloseSource()", ret);
                                if (null != _ErrorHandling)
                                {
                                    _ErrorHandling(debugMsg, new EventArgs());
                                }
                            }

                            // Device info is keyed by device key, but metadata is keyed by the
                            // native handle, which is why the handle read above is needed here.
                            if (_DicDeviceInfo.ContainsKey(device.Type) && _DicDeviceInfo[device.Type].ContainsKey(device.Key))
                            {
                                _DicDeviceInfo[device.Type].Remove(device.Key);

                                if (0 >= _DicDeviceInfo[device.Type].Count)
                                {
                                    _DicDeviceInfo.Remove(device.Type);
                                }
                            }

                            if (_DicDeviceMetadata.ContainsKey(device.Type) &&
                                _DicDeviceMetadata[device.Type].ContainsKey(hDevice))
                            {
                                _DicDeviceMetadata[device.Type].Remove(hDevice);

                                if (0 >= _DicDeviceMetadata[device.Type].Count)
                                {
                                    _DicDeviceMetadata.Remove(device.Type);
                                }
                            }

                            // When no render pointers remain for any device type, the video-time
                            // status callback is invoked with a zero handle.
                            if (0 >= _DicViewDeviceCHRenderPtr.Count)
                            {
                                InvokeCallback(IntPtr.Zero, CallbackType.STATUS_VIDEO_TIME);
                            }

                            // The handle is dropped from _ResetMetadataDevicePtrList only when the
                            // play view is closed.
                            if (ViewType.PLAY_VIEW == dwViewMode && _ResetMetadataDevicePtrList.Contains(hDevice))
                            {
                                _ResetMetadataDevicePtrList.Remove(hDevice);
                            }

                            // Clears the whole current-device map, not just this device's entry.
                            _DicCurrentDevicePtr.Clear();

                            try
                            {
                                // Release follows close on the same handle. The result of this
                                // call alone becomes the method's return value.
                                ret = SdkShellReleaseSource(hDevice);

                                if (ret < 0)
                                {
                                    string debugMsg = string.Format("Return Failed Method: {0} Return: {1}", "<#:4537> CloseDeviceView() - SdkShellReleaseSource()", ret);
                                    if (null != _ErrorHandling)
                                    {
                                        _ErrorHandling(debugMsg, new EventArgs());
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                string debugMsg = string.Format("Exception Method: {0} ExMsg: {1}", "<#:4545> CloseDeviceView() - SdkShellReleaseSource()", ex.Message);
                                if (null != _ErrorHandling)
                                {
                                    _ErrorHandling(debugMsg, new EventArgs());
                                }
                            }

                            if (null != _ErrorHandling)
                            {
                                string debugMsg = "Close " + dwViewMode + " source, device type:" + device.Type;
                                _ErrorHandling(debugMsg, new EventArgs());
                            }

                            // True when the release call returned zero or more, whatever the close
                            // call returned.
                            return (0 <= ret);
                        }
                    }
                    else
                    {
                        // Non-DVR devices use the handle shared by every view of this key. Its
                        // entry is removed only after SdkShellCloseSource has returned.
                        if (_DicSharedDevicePtr.ContainsKey(device.Type) &&
                            _DicSharedDevicePtr[device.Type].ContainsKey(device.Key))
                        {
                            IntPtr hDevice = _DicSharedDevicePtr[device.Type][device.Key];

                            if (null != _ErrorHandling)
                            {
                                string debugMsg = "CloseDeviceView() - SdkShellCloseSource() start";
                                _ErrorHandling(debugMsg, new EventArgs());
                            }

                            ret = SdkShellCloseSource(hDevice, GetDeviceModal(device));

                            if (null != _ErrorHandling)
                            {
                                string debugMsg = "CloseDeviceView() - SdkShellCloseSource() end";
                                _ErrorHandling(debugMsg, new EventArgs());
                            }

                            if (ret < 0)
                            {
                                string debugMsg = string.Format("Return Failed Method: {0} Return: {1}", "<#:4585> CloseDeviceView() - SdkShellCloseSource()", ret);
                                if (null != _ErrorHandling)
                                {
                                    _ErrorHandling(debugMsg, new EventArgs());
                                }
                            }

                            _DicSharedDevicePtr[device.Type].Remove(device.Key);

                            if (0 >= _DicSharedDevicePtr[device.Type].Count)
                            {
                                _DicSharedDevicePtr.Remove(device.Type);
                            }

                            // Also forgets this key under the LUKE_HDD modal in the open-source
                            // map. That modal's inner dictionary stays in place even if it becomes
                            // empty.
                            if (_DicCurrentOpenSourcePtr.ContainsKey(ModalType.LUKE_HDD) &&
                                _DicCurrentOpenSourcePtr[ModalType.LUKE_HDD].ContainsKey(device.Key))
                            {
                                _DicCurrentOpenSourcePtr[ModalType.LUKE_HDD].Remove(device.Key);
                            }

                            if (_DicDeviceInfo.ContainsKey(device.Type) && _DicDeviceInfo[device.Type].ContainsKey(device.Key))
                            {
                                _DicDeviceInfo[device.Type].Remove(device.Key);

                                if (0 >= _DicDeviceInfo[device.Type].Count)
                                {
                                    _DicDeviceInfo.Remove(device.Type);
                                }
                            }

                            if (_DicDeviceMetadata.ContainsKey(device.Type) &&
                                _DicDeviceMetadata[device.Type].ContainsKey(hDevice))
                            {
                                _DicDeviceMetadata[device.Type].Remove(hDevice);

                                if (0 >= _DicDeviceMetadata[device.Type].Count)
                                {
                                    _DicDeviceMetadata.Remove(device.Type);
                                }
                            }

                            if (0 >= _DicViewDeviceCHRenderPtr.Count)
                            {
                                InvokeCallback(IntPtr.Zero, CallbackType.STATUS_VIDEO_TIME);
                            }

                            if (ViewType.PLAY_VIEW == dwViewMode && _ResetMetadataDevicePtrList.Contains(hDevice))
                            {
                                _ResetMetadataDevicePtrList.Remove(hDevice);
                            }

                            _DicCurrentDevicePtr.Clear();

                            if (null != _ErrorHandling)
                            {
                                string debugMsg = "CloseDeviceView() - SdkShellReleaseSource() start";
                                _ErrorHandling(debugMsg, new EventArgs());
                            }

                            // As on the DVR path, the release result alone decides the return
                            // value.
                            ret = SdkShellReleaseSource(hDevice);

                            if (null != _ErrorHandling)
                            {
                                string debugMsg = "CloseDeviceView() - SdkShellReleaseSource() end";
                                _ErrorHandling(debugMsg, new EventArgs());
                            }

                            if (ret < 0)
                            {
                                string debugMsg = string.Format("Return Failed Method: {0} Return: {1}", "<#:4651> CloseDeviceView() - SdkShellReleaseSource()", ret);
                                if (null != _ErrorHandling)
                                {
                                    _ErrorHandling(debugMsg, new EventArgs());
                                }
                            }
                            if (null != _ErrorHandling)
                            {
                                string debugMsg = "Close " + dwViewMode + " source, device type:" + device.Type;
                                _ErrorHandling(debugMsg, new EventArgs());
                            }

                            return (0 <= ret);
                        }
                    }
                }
            }

            // Reached when there is no render pointer for the current channel, when other channels
            // of the key are still open, or when no source handle is stored for the device.
            return false;
        }

        /// <summary>
        /// Returns the native source handle. DVR devices look it up per view type, while other
        /// types ignore the view and use the shared per-key handle. IntPtr.Zero means none is
        /// stored, and each caller in this file treats that as failure.
        /// </summary>
        private static IntPtr GetDeviceHandle(Device device, ViewType dwViewMode)
        {
            if (DeviceType.DEVICE_DVR == device.Type)
            {
                if (_DicViewDevicePtr.ContainsKey(device.Type) &&
                    _DicViewDevicePtr[device.Type].ContainsKey(dwViewMode) &&
                    _DicViewDevicePtr[device.Type][dwViewMode].ContainsKey(device.Key))
                {
                    return _DicViewDevicePtr[device.Type][dwViewMode][device.Key];
                }
            }
            else
            {
                if (_DicSharedDevicePtr.ContainsKey(device.Type) &&
                    _DicSharedDevicePtr[device.Type].ContainsKey(device.Key))
                {
                    return _DicSharedDevicePtr[device.Type][device.Key];
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// View information control.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="dwViewMode">The view mode.</param>
        /// <param name="dwStreamCtrl">The view information type.</param>
        /// <param name="speed">Playback speed.</param>
        /// <returns></returns>
        internal static bool ViewInfoControl(Device device, ViewType dwViewMode, ViewInfoType dwStreamCtrl, Speed speed)
        {
            // Uses the same validity test as CloseDeviceView. A device with no stored handle also
            // fails here, before any state is recorded.
            if (!IsDeviceValid(device) || 0 == (uint)dwViewMode)
            {
                return false;
            }

            IntPtr hDevice = GetDeviceHandle(device, dwViewMode);
            if (hDevice == IntPtr.Zero)
            {
                return false;
            }

            // Each map is a channel bitmask with bit n for channel n. The meta and dual maps stay
            // 0 except in live view.
            UInt32 dwVideoMap = 0;
            UInt32 dwAudioMap = 0;
            UInt32 dwMetaMap = 0;
            // Must start at 0, because GetDvrVideoInfoMap adds bits into its ref argument instead
            // of assigning it.
            UInt32 dwDualMap = 0;

            if (ViewInfoType.FORWARD_PLAY == dwStreamCtrl)
            {
                // For forward play, video and audio both start from the channels that have render
                // windows. Example: windows on channels 0 and 2 give 5.
                dwVideoMap = GetViewInfoMap(device, dwViewMode);
                dwAudioMap = dwVideoMap;
                // Forward play also fires the I-frame metadata callback for this handle and clears
                // the device's ResetAVMask flag before the maps are sent.
                InvokeCallback(hDevice, CallbackType.IFRAME_META_DATA);
                device.ResetAVMask = false;

                // To avoid SDK ignoring normal status,
                // be sure send the enabled channels mask when normal speed.
                if (ViewType.LIVE_VIEW == dwViewMode)
                {
                    // Audio uses AudioVideoMap when it is nonzero. GetDvrVideoInfoMap fills
                    // dwDualMap with the enabled-channel mask and returns the dual-codec mask,
                    // which is sent as the meta map. Video is the render map limited to enabled
                    // channels: windows on 0, 1 and 3 (11) with channels 0 to 2 enabled (7) give
                    // 3.
                    dwAudioMap = AudioVideoMap > 0 ? AudioVideoMap : GetViewInfoMap(device, dwViewMode);
                    dwMetaMap = GetDvrVideoInfoMap(device, ref dwDualMap);
                    dwVideoMap = GetViewInfoMap(device, dwViewMode);
                    dwVideoMap &= dwDualMap;
                }
            }
            else
            {
                // For controls other than forward play, a nonzero AudioVideoMap replaces the
                // render map for both video and audio. Live view then recomputes video as the
                // render map limited to enabled channels.
                dwVideoMap = AudioVideoMap > 0 ? AudioVideoMap : GetViewInfoMap(device, dwViewMode);
                dwAudioMap = AudioVideoMap > 0 ? AudioVideoMap : GetViewInfoMap(device, dwViewMode);


                if (ViewType.LIVE_VIEW == dwViewMode)
                {
                    dwMetaMap = GetDvrVideoInfoMap(device, ref dwDualMap);
                    dwVideoMap = GetViewInfoMap(device, dwViewMode);
                    dwVideoMap &= dwDualMap;
                }
            }

            // The requested control and speed are stored per device type, view and key.
            // ResetViewInfoMap and PauseStream need both entries, and CloseDeviceView removes
            // them.
            Dictionary<ViewType, Dictionary<string, ViewInfoType>> dic1;
            if (_DicViewDeviceSpeed.ContainsKey(device.Type))
            {
                dic1 = _DicViewDeviceStreamCtrl[device.Type];
            }
            else
            {
                dic1 = new Dictionary<ViewType, Dictionary<string, ViewInfoType>>();
                _DicViewDeviceStreamCtrl.Add(device.Type, dic1);
            }

            Dictionary<string, ViewInfoType> dic2;
            if (dic1.ContainsKey(dwViewMode))
            {
                dic2 = dic1[dwViewMode];
            }
            else
            {
                dic2 = new Dictionary<string, ViewInfoType>();
                dic1.Add(dwViewMode, dic2);
            }

            // Overwrites any earlier control for this key, so only the latest request is kept and
            // later replayed by ResetViewInfoMap.
            if (dic2.ContainsKey(device.Key))
            {
                dic2[device.Key] = dwStreamCtrl;
            }
            else
            {
                dic2.Add(device.Key, dwStreamCtrl);
            }

            // Speed is stored the same way, and missing levels of _DicViewDeviceSpeed are created
            // as needed.
            Dictionary<ViewType, Dictionary<string, Speed>> dic3;
            if (_DicViewDeviceSpeed.ContainsKey(device.Type))
            {
                dic3 = _DicViewDeviceSpeed[device.Type];
            }
            else
            {
                dic3 = new Dictionary<ViewType, Dictionary<string, Speed>>();
                _DicViewDeviceSpeed.Add(device.Type, dic3);
            }

            Dictionary<string, Speed> dic4;
            if (dic3.ContainsKey(dwViewMode))
            {
                dic4 = dic3[dwViewMode];
            }
            else
            {
                dic4 = new Dictionary<string, Speed>();
                dic3.Add(dwViewMode, dic4);
            }

            if (dic4.ContainsKey(device.Key))
            {
                dic4[device.Key] = speed;
            }
            else
            {
                dic4.Add(device.Key, speed);
            }

            Int32 ret = Int32.MinValue;

            if (null != _ErrorHandling)
            {
                string debugMsg = "ViewInfoControl() - SdkShellSetStreamInfo() start";
                _ErrorHandling(debugMsg, new EventArgs());
            }

            // State is recorded before this call, so it stays stored even if the call fails. The
            // fourth argument is 1 here, as it is in ResetViewInfoMap and PauseStream.
            ret = SdkShellSetStreamInfo(hDevice, dwVideoMap, dwAudioMap, 1, dwMetaMap, (uint)dwStreamCtrl, speed);

            if (null != _ErrorHandling)
            {
                string debugMsg = "ViewInfoControl() - SdkShellSetStreamInfo() end";
                _ErrorHandling(debugMsg, new EventArgs());
            }

            if (ret < 0)
            {
                string debugMsg = string.Format("Return Failed Method: {0} Return: {1}", "<#:4808> SdkShellSetStreamInfo()", ret);
                if (null != _ErrorHandling)
                {
                    _ErrorHandling(debugMsg, new EventArgs());
                }
            }

            if (null != _ErrorHandling)
            {
                string debugMsg = "Set SdkShellSetStreamInfo" + dwViewMode + " source view info, device type:" + device.Type + ", viewType:" + dwStreamCtrl + ", AV map:" + dwVideoMap + ", speed:" + speed;
                _ErrorHandling(debugMsg, new EventArgs());
            }

            return (0 <= ret);
        }

        /// <summary>
        /// update current date source for multi file.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="dwViewMode">The view mode.</param>
        /// <param name="day">playback time.</param>
        /// <returns></returns>
        internal static bool UpdateMultiFileCurrentDaySource(Device device, ViewType dwViewMode, DateTime day)
        {
            // Only a multi-file device in the play view can have its day source updated. Anything
            // else returns false without an SDK call.
            if (!IsDeviceValid(device) || DeviceType.DEVICE_MULTI_FILE != device.Type || dwViewMode != ViewType.PLAY_VIEW)
            {
                return false;
            }

            IntPtr hDevice = GetDeviceHandle(device, dwViewMode);
            if (hDevice == IntPtr.Zero)
            {
                return false;
            }

            // The parameter array is built for the given day and passed with its own length, so
            // the SDK gets exactly the entries CreateMultiFileDeviceParam returned.
            OPEN_MULTI_FILE_PARAM_T[] stOpenMultiFileParamArray = CreateMultiFileDeviceParam(device, day);

            Int32 ret = Int32.MinValue;

            if (null != _ErrorHandling)
            {
                string debugMsg = "UpdateMultiFileCurrentDaySource() - SdkShellUpdateVehicleSource() start";
                _ErrorHandling(debugMsg, new EventArgs());
            }

            ret = SdkShellUpdateVehicleSource(hDevice, stOpenMultiFileParamArray.Length, stOpenMultiFileParamArray);

            if (null != _ErrorHandling)
            {
                string debugMsg = "UpdateMultiFileCurrentDaySource() - SdkShellUpdateVehicleSource() end";
                _ErrorHandling(debugMsg, new EventArgs());
            }

            if (ret < 0)
            {
                string debugMsg = string.Format("Return Failed Method: {0} Return: {1}", "<#:4869> UpdateMultiFileCurrentDaySource() - SdkShellUpdateVehicleSource()", ret);
                if (null != _ErrorHandling)
                {
                    _ErrorHandling(debugMsg, new EventArgs());
                }
            }

            if (null != _ErrorHandling)
            {
                // Only the date part of day is logged.
                string debugMsg = "Update multiFile source list, current day:" + day.Date;
                _ErrorHandling(debugMsg, new EventArgs());
            }

            return (0 <= ret);
        }

        /// <summary>
        /// Get the device video information mask.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="dwEnableVideoMap">The map of enabled channels.</param>
        /// <returns>The map of dual codec channels.</returns>
        internal static UInt32 GetDvrVideoInfoMap(Device device, ref UInt32 dwEnableVideoMap)
        {
            // Returns 0 and leaves the ref map untouched when the device has no Dvr data.
            UInt32 dwDualVideoMap = 0;

            if (null == device.Dvr)
            {
                return dwDualVideoMap;
            }

            // ChannelBandwidth holds two bits per channel, with channel 0 in the lowest pair. It
            // is written as binary padded to at least 16 digits, and only the last 16 digits are
            // read, so at most 8 channels are decoded.
            Int32 chBand = device.Dvr.ChannelBandwidth;
            string cbStr = Convert.ToString(chBand, 2).PadLeft(16, '0');
            for (Int32 index = 0; index < 8; index++)
            {
                // Reads the pair for this index as a value from 0 to 3. Any nonzero value sets the
                // channel's enabled bit, and exactly 2 also sets its dual bit. Example: bandwidth
                // 38 is 0000000000100110, whose pairs from the right are 2, 1, 2 and 0, giving
                // enabled 7 and dual 5.
                Int32 ch = Convert.ToInt32(cbStr.Substring(cbStr.Length - (2 + index * 2), 2), 2);
                // Once the signal is normal, add it. Can used to check channel enable/disable.
                dwEnableVideoMap += (UInt32)((ch > 0 ? 1 : 0) << index);
                // Bits are added to the ref map rather than assigned, so callers pass it in as 0.
                dwDualVideoMap += (UInt32)(2 == ch ? 1 : 0) << index;
            }

            return dwDualVideoMap;
        }

        internal static List<int> GetDvrEnabledCHList(Device device)
        {
            // Returns an empty list when the device has no Dvr data.
            List<int> _ret = new List<int>();

            if (null != device.Dvr)
            {
                UInt32 dwEnableVideoMap = 0;
                GetDvrVideoInfoMap(device, ref dwEnableVideoMap);

                // Keeps only the bits for channels the device has. With ChannelNum of 8 or more,
                // all 8 decoded bits stay. Example: ChannelNum 4 masks with 15.
                dwEnableVideoMap = device.ChannelNum >= 8 ? dwEnableVideoMap :
                    dwEnableVideoMap = dwEnableVideoMap & ((1u << device.ChannelNum) - 1u);


                // Walks from the highest channel down and subtracts each power of two that still
                // fits, which tests that bit because all lower bits sum to less than it. Map 11
                // (1011) with 4 channels yields channels 3, 1, 0, in that descending order.
                for (int i = device.ChannelNum - 1; i >= 0; --i)
                {
                    int pwr = 1 << i;
                    if ((int)dwEnableVideoMap - pwr >= 0)
                    {
                        dwEnableVideoMap -= (uint)pwr;
                        _ret.Add(i);
                    }
                }
            }

            return _ret;
        }

        /// <summary>
        /// Force reset all video map.
        /// </summary>
        internal static bool IsForceResetAllVideoMap
        {
            // ResetViewInfoMap reads this flag. When it is true and the stored control is PAUSE,
            // an extra SdkShellSetStreamInfo call with control value 1 and SPEED_0X runs before
            // the stored control is replayed.
            get { return _IsForceResetAllVideoMap; }
            set { _IsForceResetAllVideoMap = value; }
        }

        /// <summary>
        /// Video map.
        /// </summary>
        internal static UInt32 AudioVideoMap
        {
            // ViewInfoControl uses a nonzero value in place of the render-derived map: for audio
            // in every case except forward play outside live view, and for video outside forward
            // play until live view recomputes it. 0 means derive the map from the render windows.
            get { return _AudioVideoMap; }
            set { _AudioVideoMap = value; }
        }

        /// <summary>
        /// Get view information map.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="dwViewMode">The view mode.</param>
        /// <returns>The task will return the map of view information.</returns>
        private static UInt32 GetViewInfoMap(Device device, ViewType dwViewMode)
        {
            // Sums 2^channel over the channel keys that have render windows for this device, view
            // and key. Example: channels 0 and 3 give 9. The result is 0 for an invalid device or
            // when no windows exist.
            UInt32 dwAVMap = 0;

            if (IsDeviceValid(device))
            {
                if (_DicViewDeviceCHRenderPtr.ContainsKey(device.Type) &&
                    _DicViewDeviceCHRenderPtr[device.Type].ContainsKey(dwViewMode) &&
                    _DicViewDeviceCHRenderPtr[device.Type][dwViewMode].ContainsKey(device.Key))
                {
                    Dictionary<int, IntPtr> dic = _DicViewDeviceCHRenderPtr[device.Type][dwViewMode][device.Key];
                    {
                        foreach (Int32 channel in dic.Keys)
                        {
                            dwAVMap += (UInt32)(Math.Pow(2, channel));
                        }
                    }
                }
            }

            return dwAVMap;
        }

        /// <summary>
        /// Reset view information.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="dwViewMode">The view mode.</param>
        /// <param name="dwAVMap">The AV map.</param>
        /// <returns>The operation result.</returns>
        internal static bool ResetViewInfoMap(Device device, ViewType dwViewMode, UInt32 dwAVMap)
        {
            if (!IsDeviceValid(device) || 0 == (uint)dwViewMode)
            {
                return false;
            }

            // Proceeds only when ViewInfoControl has stored both a control and a speed for this
            // type, view and key. Otherwise it returns false without any SDK call.
            if (_DicViewDeviceStreamCtrl.ContainsKey(device.Type) &&
                _DicViewDeviceStreamCtrl[device.Type].ContainsKey(dwViewMode) &&
                _DicViewDeviceStreamCtrl[device.Type][dwViewMode].ContainsKey(device.Key) &&
                _DicViewDeviceSpeed.ContainsKey(device.Type) &&
                _DicViewDeviceSpeed[device.Type].ContainsKey(dwViewMode) &&
                _DicViewDeviceSpeed[device.Type][dwViewMode].ContainsKey(device.Key))
            {
                IntPtr hDevice = GetDeviceHandle(device, dwViewMode);
                if (hDevice == IntPtr.Zero)
                {
                    return false;
                }

                ViewInfoType dwStreamCtrl = _DicViewDeviceStreamCtrl[device.Type][dwViewMode][device.Key];
                Speed speed = _DicViewDeviceSpeed[device.Type][dwViewMode][device.Key];

                // A dwAVMap of 0, the only value this unsigned test can match, means use the
                // channels that currently have render windows.
                if (0 >= dwAVMap)
                {
                    dwAVMap = GetViewInfoMap(device, dwViewMode);
                }

                // The metadata map is always 0 here, unlike in ViewInfoControl's live-view path.
                UInt32 dwMetaMap = 0;
                Int32 ret = Int32.MinValue;

                // The result of this extra call is ignored. Only the replayed stored control
                // decides the return value.
                if (IsForceResetAllVideoMap && dwStreamCtrl == ViewInfoType.PAUSE)
                {
                    SdkShellSetStreamInfo(hDevice, dwAVMap, dwAVMap, 1, dwMetaMap, 1, Speed.SPEED_0X);
                }

                // Replays the stored control and speed, using the chosen map for both video and
                // audio.
                ret = SdkShellSetStreamInfo(hDevice, dwAVMap, dwAVMap, 1, dwMetaMap, (uint)dwStreamCtrl, speed);
                if (ret < 0)
                {
                    string debugMsg = string.Format("Return Failed Method: {0} Return: {1}", "<#:5006> SdkShellSetStreamInfo()", ret);
                    if (null != _ErrorHandling)
                    {
                        _ErrorHandling(debugMsg, new EventArgs());
                    }
                }

                if (null != _ErrorHandling)
                {
                    string debugMsg = "Reset SdkShellSetStreamInfo" + dwViewMode + " source view info, device type:" + device.Type + ", viewType:" + dwStreamCtrl + ", AV map:" + dwAVMap + ", speed:" + speed;
                    _ErrorHandling(debugMsg, new EventArgs());
                }

                return (0 <= ret);
            }

            return false;
        }


        public static void PauseStream(Device device, ViewType dwViewMode)
        {
            // Makes no device validity check. Like ResetViewInfoMap it needs the stored control
            // and speed, and it returns silently when they or the handle are missing.
            if (_DicViewDeviceStreamCtrl.ContainsKey(device.Type) &&
                _DicViewDeviceStreamCtrl[device.Type].ContainsKey(dwViewMode) &&
                _DicViewDeviceStreamCtrl[device.Type][dwViewMode].ContainsKey(device.Key) &&
                _DicViewDeviceSpeed.ContainsKey(device.Type) &&
                _DicViewDeviceSpeed[device.Type].ContainsKey(dwViewMode) &&
                _DicViewDeviceSpeed[device.Type][dwViewMode].ContainsKey(device.Key))
            {
                IntPtr hDevice = GetDeviceHandle(device, dwViewMode);
                if (hDevice == IntPtr.Zero)
                {
                    return;
                }

                UInt32 dwAVMap = GetViewInfoMap(device, dwViewMode);

                // Sends PAUSE at SPEED_0X for the render map without changing the stored control
                // or speed, so a later ResetViewInfoMap replays the earlier stored control. The
                // SDK result is ignored.
                SdkShellSetStreamInfo(hDevice, dwAVMap, dwAVMap, 1, 0, (uint)ViewInfoType.PAUSE, Speed.SPEED_0X);
            }
        }

        public static void ResetBufferTime()
        {
            // Does nothing until a status callback object exists. Otherwise both buffer bounds are
            // set to null.
            if (null == _StatusCallback)
            {
                return;
            }

            _StatusCallback.BufferStartTime = null;
            _StatusCallback.BufferEndTime = null;
        }

        /// <summary>
        /// Get device view handle.
        /// </summary>
        /// <param name="viewType">The type of view.</param>
        /// <param name="device">The device.</param>
        /// <returns></returns>
        private static IntPtr GetDeviceViewHandle(ViewType viewType, Device device, int ch)
        {
            // Returns the per-channel render pointer from _DicViewDeviceCHRenderPtr, not the
            // source handle that GetDeviceHandle gives. The result is IntPtr.Zero when any level
            // is missing.
            IntPtr hDevice = IntPtr.Zero;
            if (_DicViewDeviceCHRenderPtr.ContainsKey(device.Type) &&
                _DicViewDeviceCHRenderPtr[device.Type].ContainsKey(viewType) &&
                _DicViewDeviceCHRenderPtr[device.Type][viewType].ContainsKey(device.Key) &&
                _DicViewDeviceCHRenderPtr[device.Type][viewType][device.Key].ContainsKey(ch))
            {
                hDevice = _DicViewDeviceCHRenderPtr[device.Type][viewType][device.Key][ch];
            }

            return hDevice;
        }

        /// <summary>
        /// PlayTime control.
        /// </summary>
        /// <param name="device">Device.</param>
        /// <param name="dwViewMode">View type.</param>
        /// <param name="dwPlayMode">Play mode.</param>
        /// <param name="playTime">Play time</param>
        /// <param name="uiFragID">Fragment ID</param>
        /// <param name="isMute">Mute the sound</param>
        /// <returns></returns>
        internal static bool PlayTimeControl(Device device, ViewType dwViewMode, PlayTimeMode dwPlayMode, int playTime, UInt32 uiFragID, bool isMute)
        {
            // Play-time changes are accepted only for the play view.
            if (!IsDeviceValid(device) || ViewType.PLAY_VIEW != dwViewMode)
            {
                return false;
            }

            IntPtr hDevice = GetDeviceHandle(device, dwViewMode);
            if (hDevice == IntPtr.Zero)
            {
                return false;
            }

            Int32 ret = Int32.MinValue;

            if (null != _ErrorHandling)
            {
                string debugMsg = "PlayTimeControl() - SdkShellSetPlayTime() start";
                _ErrorHandling(debugMsg, new EventArgs());
            }

            // The fragment ID is stored in _FragId, and a graph redraw is requested only when a
            // graph is being drawn; both happen before the SDK call.
            _FragId = uiFragID;
            _MetadataCallback.IsNeedUpdateDrawingGraph = _MetadataCallback.IsDrawingGraph; // Re-draw the graph.

            // Mute the sound?
            if (isMute)
            {
                SdkShellSetPlayTime(hDevice, (uint)dwPlayMode, playTime, uiFragID);
            }
            else
            {
                ret = SdkShellSetPlayTime(hDevice, (uint)dwPlayMode, playTime, uiFragID);
            }

            if (null != _ErrorHandling)
            {
                string debugMsg = "PlayTimeControl() - SdkShellSetPlayTime() end";
                _ErrorHandling(debugMsg, new EventArgs());
            }

            if (ret < 0)
            {
                string debugMsg = string.Format("Return Failed Method: {0} Return: {1}", "<#:5063> SdkShellSetPlayTime()", ret);
                if (null != _ErrorHandling)
                {
                    _ErrorHandling(debugMsg, new EventArgs());
                }
            }

            if (null != _ErrorHandling)
            {
                // playTime is logged after conversion by Share.ConvertToDateTime.
                string debugMsg = "Change source Play time " + ", time parameter:" + Share.ConvertToDateTime(playTime)
                    + ", Play mode:" + dwPlayMode + ", device type:" + device.Type;
                _ErrorHandling(debugMsg, new EventArgs());
            }

            return (0 <= ret);
        }

        /// <summary>
        /// Play audio control.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="dwViewMode">The view mode.</param>
        /// <param name="leftCH">Left channel.</param>
        /// <param name="rightCH">Right channel.</param>
        /// <returns>The operation result.</returns>
        internal static bool PlayAudioControl(Device device, ViewType dwViewMode, Int32 leftCH, Int32 rightCH)
        {
            // Uses the same validity and handle checks as the other control methods.
            if (!IsDeviceValid(device) || (uint)dwViewMode == 0)
            {
                return false;
            }

            IntPtr hDevice = GetDeviceHandle(device, dwViewMode);
            if (hDevice == IntPtr.Zero)
            {
                return false;
            }

            Int32 ret = Int32.MinValue;

            if (null != _ErrorHandling)
            {
                string debugMsg = "PlayAudioControl() - SdkShellSetAudioCH() start";
                _ErrorHandling(debugMsg, new EventArgs());
            }

            // Both audio sides come from the same source handle, with leftCH and rightCH choosing
            // the channel for each side.
            ret = SdkShellSetAudioCH(hDevice, leftCH, hDevice, rightCH);

            if (null != _ErrorHandling)
            {
                string debugMsg = "PlayAudioControl() - SdkShellSetAudioCH() end";
                _ErrorHandling(debugMsg, new EventArgs());
            }

            if (ret < 0)
            {
                string debugMsg = string.Format("Return Failed Method: {0} Return: {1}", "<#:5116> SdkShellSetAudioCH()", ret);
                if (null != _ErrorHandling)
                {
                    _ErrorHandling(debugMsg, new EventArgs());
                }
            }

            return (0 <= ret);
        }

        /// <summary>
        /// No device or handle is involved, and the SDK return value is not checked.
        /// </summary>
        internal static void MuteAudioControl(bool isMute)
        {
            if (isMute)
            {
                // Mute is sent as -1 for both sides. Unmute restores both to 100, not to any
                // earlier level.
                SdkShellSetAudioVolume(-1, -1);
            }
            else
            {
                SdkShellSetAudioVolume(100, 100);
            }
        }

        #endregion Methods
    }
}
