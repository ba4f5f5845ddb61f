/*
 * Turns status and metadata callbacks from a native device SDK into property changes, events and
 * progress text on CallbackClass. StatusCallbackMethod picks a branch from the integer status
 * code, the device handle and the configured callback types: _CallbackType with _DeviceHandle
 * covers playback, and _ExtCallbackType with _ExtHandle covers long-running extended operations.
 * It returns 0 on every path. Numeric payloads arrive in the pointer value of pData and are read
 * by formatting it as a decimal string and parsing it, while structured payloads are marshalled
 * from the memory pData points to. Resolution and metadata payloads go to ParseResolution and
 * ParseMetadata through asynchronous delegate calls, which update per-device MetadataParse objects
 * found by GetMetadataParse, and GetMetadata pulls stored metadata records for a time range
 * through the SDK search and fetch calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Ui.Data;
using DataLayer.Entities;
using System.Collections.Generic;

namespace Ui.SDK
{
    public partial class SDKShell
    {
        internal partial class CallbackClass : INotifyPropertyChanged
        {
            /// <summary>
            /// Set from buffer-start status code 513; the setter calls OnPropertyChanged with
            /// BufferStartTimeName so bound views refresh.
            /// </summary>
            public DateTime? BufferStartTime { get { 
                return _BufferStartTime; 
            } 
                    internal set 
                { 
                    _BufferStartTime = value; OnPropertyChanged(BufferStartTimeName); } 
            }
            /// <summary>
            /// Set from buffer-end status code 512, which raises no buffer event, so listeners see
            /// the change only through this property notification.
            /// </summary>
            public DateTime? BufferEndTime { get { return _BufferEndTime; } 
                    internal set { 
                    _BufferEndTime = value; OnPropertyChanged(BufferEndTimeName); } }
            /// <summary>
            /// Plain flag with no change notification, unlike the buffer times above.
            /// </summary>
            public bool IsBufferReady { get { return _IsBufferReday; } set { _IsBufferReday = value; } }
            /// <summary>
            /// Write-only step counters for multi-step extended operations. The percentage handler
            /// reads them on every progress code, so they must hold the current step before that
            /// step's progress arrives.
            /// </summary>
            public int TotalOfStep { set { _TotalOfStep = value; } }
            public int IndexOfStep { set { _IndexOfStep = value; } }
            /// <summary>
            /// Holds either a percentage string such as "40%" or a word such as CANCEL, ERROR, MAX
            /// CONNECT or DISK READ SECTOR ERROR, and announces each change under StatusTextName.
            /// </summary>
            public string StatusText 
            { 
                get { return _StatusText; } 
                internal set { _StatusText = value; OnPropertyChanged(StatusTextName); } 
            }
            /// <summary>
            /// Archive counterparts of the step counters, read by the handler for archive progress
            /// codes 64 and 80.
            /// </summary>
            public int TotalArchiveOfStep { set { _TotalArchiveOfStep = value; } }
            public int IndexArchiveOfStep { set { _IndexArchiveOfStep = value; } }
            /// <summary>
            /// Read back by the archive progress handler, which parses it so the shown percentage
            /// never goes backwards; the archive error case also checks it for ERROR so that the
            /// error is logged only once.
            /// </summary>
            public string ArchiveStatusText
            {
                get { return _ArchiveStatusText; }
                internal set { _ArchiveStatusText = value; OnPropertyChanged(ArchiveStatusTextName); }
            }
            internal bool IsDrawingGraph { get { return _IsDrawingGraph; } set { _IsDrawingGraph = value; } }
            public bool IsNeedUpdateDrawingGraph { get { return _IsNeedUpdateDrawingGraph; } set { _IsNeedUpdateDrawingGraph = value; } }
            /// <summary>
            /// raise when system time jumped
            /// </summary>
            public event EventHandler VideoTimeJumped
            {
                // Synchronized accessors lock on this instance, so subscriptions made from
                // different threads cannot lose a handler; the callback code reads the backing
                // delegate fields directly and checks them for null before invoking.
                [MethodImpl(MethodImplOptions.Synchronized)]
                add { _VideoTimeJumped += value; }
                [MethodImpl(MethodImplOptions.Synchronized)]
                remove { _VideoTimeJumped -= value; }
            }
            public event EventHandler HddReadSectorError
            {
                [MethodImpl(MethodImplOptions.Synchronized)]
                add { _HddReadSectorError += value; }
                [MethodImpl(MethodImplOptions.Synchronized)]
                remove { _HddReadSectorError -= value; }
            }
            public event EventHandler DvrDisconnectEvent
            {
                [MethodImpl(MethodImplOptions.Synchronized)]
                add { _DvrDisconnectEvent += value; }
                [MethodImpl(MethodImplOptions.Synchronized)]
                remove { _DvrDisconnectEvent -= value; }
            }
            public event PlaybackErrorHandler PlayBackError
            {
                [MethodImpl(MethodImplOptions.Synchronized)]
                add { _PlayBackError += value; }
                [MethodImpl(MethodImplOptions.Synchronized)]
                remove { _PlayBackError -= value; }
            }
            public event BufferEventHandler BufferStatusEvent
            {
                [MethodImpl(MethodImplOptions.Synchronized)]
                add { _BufferStatusEvent += value; }
                [MethodImpl(MethodImplOptions.Synchronized)]
                remove { _BufferStatusEvent -= value; }
            }
            public event DecodedEventHandler DecodedStatusChanged
            {
                [MethodImpl(MethodImplOptions.Synchronized)]
                add { _DecodedStatusChanged += value; }
                [MethodImpl(MethodImplOptions.Synchronized)]
                remove { _DecodedStatusChanged -= value; }
            }
            public event MultiFileEventHandler MultiFileSourceUpdated
            {
                [MethodImpl(MethodImplOptions.Synchronized)]
                add { _MultiFileSourceUpdated += value; }
                [MethodImpl(MethodImplOptions.Synchronized)]
                remove { _MultiFileSourceUpdated -= value; }
            }
            public event PropertyChangedEventHandler VideoTimePropertyChanged
            {
                [MethodImpl(MethodImplOptions.Synchronized)]
                add { _VideoTimePropertyChanged += value; }
                [MethodImpl(MethodImplOptions.Synchronized)]
                remove { _VideoTimePropertyChanged -= value; }
            }

            /// <summary>
            /// Entry point for native status callbacks. iType selects the status, hDevice
            /// identifies the source, and pData carries either a number in its pointer value or the
            /// address of a structure. Playback codes are matched against _DeviceHandle and
            /// extended codes against _ExtHandle, so those handles and callback types must be set
            /// before the SDK starts calling. hInstance is not read here.
            /// </summary>
            internal int StatusCallbackMethod(CallbackClass hInstance, IntPtr hDevice, int iType, ref IntPtr pData)
            {
                // Stays null unless a video-time code parses, so a failed parse publishes a null
                // VideoTime further down.
                DateTime? date = null;

                #region VideoTime
                //video time
                if (_CallbackType == CallbackType.STATUS_VIDEO_TIME && iType == 256)
                {
                    int result;
                    // IntPtr.ToString gives the pointer value in decimal; a value outside the int
                    // range fails the parse and leaves date null.
                    string strTime = pData.ToString();

                    if (int.TryParse(strTime, out result))
                    {
                        //set video time
                        date = Share.ConvertToDateTime(result);
                    }
                    // The metadata parser's clock is updated for whichever device reports time,
                    // including devices other than _DeviceHandle. Because this runs before the
                    // pause check, it also happens while callbacks are paused.
                    var metaParse = GetMetadataParse(hDevice);
                    if (metaParse != null)
                    {
                        if (date.HasValue)
                        {
                            metaParse.NowTime = date.Value;
                        }
                    }
                }

                // While paused, video-time reports stop here after the parser clock is updated, so
                // VideoTime and its event are left alone; all other codes carry on.
                if (_PausedCallback && iType == 256)
                {
                    return 0;
                }

                //pause video need set date
                if (_DeviceHandle == hDevice && _CallbackType == CallbackType.STATUS_VIDEO_TIME &&
                    iType == 256)
                {
                    // Only the playback device's time reaches VideoTime, and the change is
                    // announced through VideoTimePropertyChanged with VideoTimeName.
                    VideoTime = date;
                    if (_VideoTimePropertyChanged != null)
                    {
                        _VideoTimePropertyChanged(this, new PropertyChangedEventArgs(VideoTimeName));
                    }
                }
                else if (_DeviceHandle == hDevice && _CallbackType == CallbackType.STATUS_VIDEO_TIME &&
                    iType == 257)
                {
                    //not raise propertychanged event, raise video time jumped event
                    if (_VideoTimeJumped != null)
                    {
                        // Code 257 raises VideoTimeJumped with no time value and leaves VideoTime
                        // unchanged.
                        _VideoTimeJumped(this, new EventArgs());
                    }
                }
                else if (_DeviceHandle == hDevice && _CallbackType == CallbackType.STATUS_VIDEO_TIME &&
                    (iType == 144 || iType == 145))
                {
                    if (_MultiFileSourceUpdated != null)
                    {
                        // Codes 144 and 145 share one event; the flag passed to StatusEventArgs is
                        // true only for 145.
                        _MultiFileSourceUpdated(this, new StatusEventArgs(iType == 145));
                    }
                }
                else if (_DeviceHandle == hDevice && _CallbackType == CallbackType.STATUS_VIDEO_TIME &&
                    (iType == 128 ||
                    iType == 129))
                {
                    if (_DecodedStatusChanged!=null)
                    {
                        // Code 129 always reports SPEED_0X. Only 128 reads a speed from pData,
                        // where Enum.Parse maps the decimal pointer value to the Speed value with
                        // that number, and the flag passed along is true only for 128.
                        Speed speed = Speed.SPEED_0X;
                        if (iType == 128)
                        {
                            speed = (Speed) Enum.Parse(typeof (Speed), pData.ToString());
                        }
                        _DecodedStatusChanged(this, new StatusEventArgs(iType == 128, speed));
                    }
                }
                #endregion

                #region BUFFER
                // The buffer codes begin one else-if chain that runs through the resolution and
                // extended-status branches, so those later branches are tested only when no buffer
                // code matched here.
                if (_DeviceHandle == hDevice && _CallbackType == CallbackType.STATUS_VIDEO_TIME &&
                    iType == 513)
                {
                    int result;

                    //set video buffer start time
                    string strTime = pData.ToString();
                    if (int.TryParse(strTime, out result))
                    {
                        // The start time is stored before BUFFER_START is raised, so handlers can
                        // already read BufferStartTime.
                        BufferStartTime = Share.ConvertToDateTime(result);
                    }

                    //raise event
                    if (_BufferStatusEvent != null)
                    {
                        _BufferStatusEvent(this, new BufferEventArgs(BufferStatusType.BUFFER_START));
                    }
                }
                else if (_DeviceHandle == hDevice && _CallbackType == CallbackType.STATUS_VIDEO_TIME &&
                    iType == 512)
                {
                    int result;

                    //set video buffer end time
                    string strTime = pData.ToString();
                    if (int.TryParse(strTime, out result))
                    {
                        // Unlike 513, code 512 raises no BufferStatusEvent, and only the
                        // BufferEndTime property notification follows.
                        BufferEndTime = Share.ConvertToDateTime(result);
                    }
                }
                else if (_DeviceHandle == hDevice && _CallbackType == CallbackType.STATUS_VIDEO_TIME &&
                    iType == 517)
                {
                    //raise event
                    if (_BufferStatusEvent != null)
                    {
                        _BufferStatusEvent(this, new BufferEventArgs(BufferStatusType.BUFFER_PAUSE));
                    }
                }
                else if (_DeviceHandle == hDevice && _CallbackType == CallbackType.STATUS_VIDEO_TIME &&
                    iType == 518)
                {
                    //raise event
                    if (_BufferStatusEvent != null)
                    {
                        _BufferStatusEvent(this, new BufferEventArgs(BufferStatusType.BUFFER_RESTART));
                    }
                }
                else if (_DeviceHandle == hDevice && _CallbackType == CallbackType.STATUS_VIDEO_TIME &&
                    iType == 519)
                {
                    if (_BufferStatusEvent != null)
                    {
                        string progress = pData.ToString();
                        int percent;
                        // On a failed parse TryParse leaves percent at 0, so the progress event
                        // still fires, reporting 0.
                        int.TryParse(progress, out percent);
                        _BufferStatusEvent(this, new BufferEventArgs(BufferStatusType.BUFFER_PROGRESS, percent));
                    }
                }
                #endregion

                #region RESOLUTION CALLBACK
                else if (iType == 1024)
                {
                    // Code 1024 is handled for any device. PtrToStructure fills the existing
                    // RESOLUTION_INFO object, and that copy is parsed on another thread, so the
                    // native callback returns without taking the parser lock.
                    RESOLUTION_INFO resolution = new RESOLUTION_INFO();
                    Marshal.PtrToStructure(pData, resolution);
                    AysncParseResolution async = ParseResolution;
                    async.BeginInvoke(hDevice, resolution, null, null);
                }
                #endregion

                #region EXT STATUS
                else if (_ExtHandle == hDevice &&
                    (_ExtCallbackType == CallbackType.STATUS_DISKMAP && iType == 32 ||
                    _ExtCallbackType == CallbackType.STATUS_GPS && iType == 48 ||
                    _ExtCallbackType == CallbackType.STATUS_EVENT && iType == 16))
                {
                    // Progress for disk map, GPS and event operations. Unless this is the last
                    // step reporting completion, the device value is scaled into the current
                    // step's slice as index*MAX_PROGRESS/total + value/total, capped at
                    // MAX_PROGRESS. For example, step 1 of 4 with value 40 gives MAX_PROGRESS/4 +
                    // 10, which is 35% if MAX_PROGRESS were 100. With a total of 0, any value is
                    // shown as complete, which also keeps the formula from dividing by zero.
                    int iProgress;
                    string strProgress = pData.ToString();
                    if (int.TryParse(strProgress, out iProgress))
                    {
                        if (_IndexOfStep != _TotalOfStep - 1 || iProgress != MAX_PROGRESS)
                        {
                            if (_TotalOfStep == 0)
                            {
                                iProgress = MAX_PROGRESS;
                            }
                            else
                            {
                                iProgress = _IndexOfStep * MAX_PROGRESS / _TotalOfStep + iProgress / _TotalOfStep;
                                if (iProgress > MAX_PROGRESS)
                                {
                                    iProgress = MAX_PROGRESS;
                                }
                            }
                        }
                        StatusText = string.Format(@"{0}%", iProgress);
                        // Reaching MAX_PROGRESS, whether it was reported or computed, signals
                        // completion by calling AsyncInvokeCallback with no arguments.
                        if (iProgress == MAX_PROGRESS && AsyncInvokeCallback != null)
                        {
                            AsyncInvokeCallback.BeginInvoke(null, null, null);
                        }
                    }
                }
                else if (iType == 64 ||
                    iType == 80)
                {
                    // Archive progress codes 64 and 80 are accepted from any device, without
                    // checking _ExtHandle. The scaling matches the branch above but uses the
                    // archive step counters.
                    int iProgress;
                    string strProgress = pData.ToString();
                    if (int.TryParse(strProgress, out iProgress))
                    {
                        if (_IndexArchiveOfStep != _TotalArchiveOfStep - 1 || iProgress != MAX_PROGRESS)
                        {
                            // A first archive step that reports completion clears
                            // SDKShell._IsArchiveToBwv, a static flag shared by every instance.
                            if (_IndexArchiveOfStep == 0 && iProgress == MAX_PROGRESS)
                            {
                                SDKShell._IsArchiveToBwv = false;
                            }
                            if (_TotalArchiveOfStep == 0)
                            {
                                iProgress = MAX_PROGRESS;
                            }
                            else
                            {
                                iProgress = _IndexArchiveOfStep * MAX_PROGRESS / _TotalArchiveOfStep + iProgress / _TotalArchiveOfStep;
                                if (iProgress > MAX_PROGRESS)
                                {
                                    iProgress = MAX_PROGRESS;
                                }
                            }
                        }
                        int iStatusProgress;
                        // The shown percentage only rises. A new value is written only if it is
                        // larger than the current one, or if the current text is not a number,
                        // such as ERROR, which any archive progress then replaces.
                        bool bParsed = int.TryParse(ArchiveStatusText.Replace("%", ""), out iStatusProgress);
                        if (!bParsed || iProgress > iStatusProgress)
                        {
                            ArchiveStatusText = string.Format(@"{0}%", iProgress);
                        }
                        if (iProgress == MAX_PROGRESS && AsyncInvokeCallback != null)
                        {
                            AsyncInvokeCallback.BeginInvoke(null, null, null);
                        }
                    }
                }
                else if (_ExtHandle == hDevice &&
                    (_ExtCallbackType == CallbackType.STATUS_DISKMAP && iType == 33 ||
                    _ExtCallbackType == CallbackType.STATUS_GPS && iType == 49 ||
                    _ExtCallbackType == CallbackType.STATUS_EVENT && iType == 17 ||
                    _ExtCallbackType == CallbackType.STATUS_ARCHIVE && iType == 65) ||
                    iType == 81)
                {
                    // Cancel codes end the operation: CANCEL is shown and AsyncInvokeCallback
                    // fires without waiting for completion. Because of how the condition is
                    // grouped, code 81 matches for any device.
                    StatusText = "CANCEL";
                    if (AsyncInvokeCallback != null)
                    {
                        AsyncInvokeCallback.BeginInvoke(null, null, null);
                    }
                }
                else if (_ExtHandle == hDevice &&
                    (_ExtCallbackType == CallbackType.STATUS_DISKMAP && iType == 34 ||
                    _ExtCallbackType == CallbackType.STATUS_GPS && iType == 50 ||
                    _ExtCallbackType == CallbackType.STATUS_EVENT && iType == 18 ||
                    _ExtCallbackType == CallbackType.STATUS_ARCHIVE && iType == 68) ||
                    iType == 82)
                {
                    // Error codes show ERROR, signal completion, and pass the code itself as the
                    // sender to DebugLogEvent.
                    StatusText = "ERROR";
                    if (AsyncInvokeCallback != null)
                    {
                        AsyncInvokeCallback.BeginInvoke(null, null, null);
                    }

                    if (DebugLogEvent != null)
                    {
                        DebugLogEvent(iType, new EventArgs());
                    }
                }
                else if (_ExtHandle == hDevice && (_ExtCallbackType == CallbackType.STATUS_DISKMAP ||
                    _ExtCallbackType == CallbackType.STATUS_GPS ||
                    _ExtCallbackType == CallbackType.STATUS_EVENT ||
                    _ExtCallbackType == CallbackType.STATUS_ARCHIVE))
                {
                    // Remaining codes for an extended operation running on _ExtHandle; any code
                    // not listed falls through with no effect.
                    switch (iType)
                    {
                        case 770:
                        case 771:
                            // Both codes end the operation the same way as the error branch above.
                            StatusText = "ERROR";
                            if (AsyncInvokeCallback != null)
                            {
                                AsyncInvokeCallback.BeginInvoke(null, null, null);
                            }
                            break;
                        case 772:
                            StatusText = "MAX CONNECT";
                            if (AsyncInvokeCallback != null)
                            {
                                AsyncInvokeCallback.BeginInvoke(null, null, null);
                            }
                            break;
                        case 516:
                            if (_PlayBackError != null)
                            {
                                // The pointer value is read as a number. Only 256 is passed on as
                                // a PlaybackErrorType; any other value shows ERROR and raises the
                                // event with default arguments, and nothing at all happens without
                                // a subscriber.
                                int iPlayBackError = (int)pData;
                                if (iPlayBackError == 256)
                                {
                                    _PlayBackError(StatusCallbackType.STATUS_PLAYBACK_ERROR, new PlaybackErrorArgs((PlaybackErrorType)Enum.Parse(typeof(PlaybackErrorType), pData.ToString())));
                                }
                                else
                                {
                                    StatusText = "ERROR";
                                    _PlayBackError(StatusCallbackType.STATUS_PLAYBACK_ERROR, new PlaybackErrorArgs());
                                }
                            }
                            break;
                        case 112:
                            // Results -1 and -2 are logged when a logger is attached and always
                            // return early, so they are not treated as a real sector error.
                            if ((int)pData == -1 || (int)pData == -2)
                            {
                                if (DebugLogEvent != null)
                                {
                                    DebugLogEvent("<#:6820> STATUS_DISK_READ_SECTOR_ERROR return: " + pData.ToString(), new EventArgs());
                                }
                                return 0;
                            }
                            StatusText = "DISK READ SECTOR ERROR";
                            if (AsyncInvokeCallback != null)
                            {
                                AsyncInvokeCallback.BeginInvoke(null, null, null);
                            }
                            if (_HddReadSectorError != null)
                            {
                                _HddReadSectorError(this, new EventArgs());
                            }
                            break;
                        case 66:
                            // This check makes the log entry and the flag reset happen once per
                            // error, so later 66 codes do nothing while ERROR is shown; a later
                            // archive progress code replaces ERROR again.
                            if (ArchiveStatusText != "ERROR")
                            {
                                ArchiveStatusText = "ERROR";
                                SDKShell._IsArchiveToBwv = false;
                                if (DebugLogEvent != null)
                                {
                                    DebugLogEvent("<#:6721> StatusCallbackType.STATUS_ARCHIVE_ERROR", new EventArgs());
                                }
                            }
                            break;
                        default:
                            break;
                    }
                    // The code is logged after the switch, so every listed code is logged except
                    // 112 with -1 or -2, which returned earlier.
                    if ((iType == 770 || iType == 771 || iType == 772 || iType == 112 || iType == 516) &&
                        DebugLogEvent != null)
                    {
                        DebugLogEvent(iType, new EventArgs());
                    }
                }
                else if (_DeviceHandle == hDevice && (_ExtCallbackType == CallbackType.NONE_TYPE ||
                    _ExtCallbackType == CallbackType.STATUS_EVENT))
                {
                    {
                        // Reached for the playback device when no extended branch above took the
                        // code. If _ExtHandle is the same handle and an event operation is
                        // running, the branch above handles these codes first.
                        int iTypeEx = unchecked((int)iType);
                        switch (iTypeEx)
                        {
                            case 768:
                                if (_DvrDisconnectEvent!=null)
                                {
                                    // The sender is the StatusCallbackType value rather than this
                                    // instance, so handlers read the sender to tell a live
                                    // disconnect from a playback disconnect; the log entry is
                                    // written only when a handler is attached.
                                    _DvrDisconnectEvent(StatusCallbackType.STATUS_LIVE_DISCONNECT, new EventArgs());

                                    if (DebugLogEvent != null)
                                    {
                                        DebugLogEvent("<#:6748> CALL BACK: STATUS_LIVE_DISCONNECT", new EventArgs());
                                    }
                                }
                                break;
                            case 769:
                                if (_DvrDisconnectEvent != null)
                                {
                                    _DvrDisconnectEvent(StatusCallbackType.STATUS_PLAYBACK_DISCONNECT, new EventArgs());

                                    if (DebugLogEvent != null)
                                    {
                                        DebugLogEvent("<#:6758> CALL BACK: STATUS_PLAYBACK_DISCONNECT", new EventArgs());
                                    }
                                }
                                break;
                            case 516:
                                if (_PlayBackError!=null)
                                {
                                    // Follows the same 256 rule as the extended 516 case, but
                                    // StatusText is not changed here.
                                    int iPlayBackError = (int)(IntPtr)pData;
                                    if (iPlayBackError == 256)
                                    {
                                        _PlayBackError(StatusCallbackType.STATUS_PLAYBACK_ERROR, new PlaybackErrorArgs((PlaybackErrorType)Enum.Parse(typeof(PlaybackErrorType), pData.ToString())));
                                    }
                                    else
                                    {
                                        _PlayBackError(StatusCallbackType.STATUS_PLAYBACK_ERROR, new PlaybackErrorArgs());
                                    }
                                }
                                break;
                            default:
                                break;
                        
                        }
                    }
                }
                else if (_ExtHandle == hDevice && (_ExtCallbackType == CallbackType.STATUS_SCANN_HDD))
                {
                    switch (iType)
                    {
                        case 96:
                            // Code 96 delivers one HDD_DEVICE structure per scanned drive. Only
                            // drives whose drv_type equals SEARCH_META_SPEED are added to
                            // _HddDeviceList, but every report advances the progress.
                            HDD_DEVICE hdd = (HDD_DEVICE)Marshal.PtrToStructure(pData, typeof(HDD_DEVICE));
                            if (hdd.drv_type == SEARCH_META_SPEED)
                            {
                                Hdd dataHdd = new Hdd();
                                dataHdd.DiskID = (byte)hdd.drv_number;
                                dataHdd.VehicleID = hdd.product_info;
                                dataHdd.CompanyName = hdd.company_info;
                                dataHdd.Size_GB = hdd.drv_size_GB;
                                dataHdd.Type = hdd.drv_type;
                                dataHdd.AudioType = (byte)hdd.aud_type;   // EDIT: 2013.10.09 added for NOISE LEVEL            
                                _HddDeviceList.Add(new Device(dataHdd));
                            }
                            // Progress comes from the drive number capped at 16: drive 4 gives
                            // 4*MAX_PROGRESS/16, a quarter of the range, and drive 20 shows as
                            // complete.
                            int iProgress = (int)hdd.drv_number;
                            if (iProgress > 16)
                            {
                                iProgress = 16;
                            }
                            StatusText = string.Format(@"{0}%", iProgress * MAX_PROGRESS / 16);
                            break;
                        case 98:
                            // Code 98 ends the scan: progress is shown as full and the collected
                            // _HddDeviceList is passed to AsyncInvokeCallback.
                            StatusText = string.Format(@"{0}%", MAX_PROGRESS);
                            if (AsyncInvokeCallback != null)
                            {
                                AsyncInvokeCallback.BeginInvoke(_HddDeviceList, null, null);
                            }
                            break;
                        default:
                            break;
                    }
                }

                #endregion
                return 0;
            }

            /// <summary>
            /// Looks up the per-device parser across every group in _DicDeviceMetadata. The outer
            /// values are copied to an array first so the loop walks a snapshot; the first group
            /// holding the handle wins, and null means no group knows the device.
            /// </summary>
            private MetadataParse GetMetadataParse(IntPtr hDevice)
            {
                MetadataParse parse = null;
                Dictionary<IntPtr, MetadataParse>[] tempDataParse = _DicDeviceMetadata.Values.ToArray();
                foreach (Dictionary<IntPtr, MetadataParse> item in tempDataParse)
                {
                    if (item.ContainsKey(hDevice))
                    {
                        parse = item[hDevice];
                        break;
                    }
                }
                return parse;
            }

            /// <summary>
            /// Entry point for native metadata callbacks. Only type 1 records are read, and none
            /// while callbacks are paused.
            /// </summary>
            internal int MetadataCallbackMethod(CallbackClass hInstance, IntPtr hDevice, int iMetaType, ref IntPtr pMetadata)
            {
                if (_PausedCallback || iMetaType != 1)
                {
                    return 0;
                }
                // META_DATA_T is filled in place from native memory before the filter below checks
                // it.
                META_DATA_T data = new META_DATA_T();
                Marshal.PtrToStructure(pMetadata, data);

                // Records are dropped unless they carry DALBEDEX_MARKER and flag 16 or 4096.
                if (data.marker != DALBEDEX_MARKER || (data.flag != 16 && data.flag != 4096))
                {
                    return 0;
                }

                // Parsing runs on another thread. AsyncInvokeCallback of hInstance, the instance
                // passed in by the caller rather than this one, is signalled right after, without
                // waiting for the parse to finish.
                AsyncParseMetadata async = ParseMetadata;
                async.BeginInvoke(hDevice, data, null, null);

                if (hInstance.AsyncInvokeCallback != null)
                {
                    hInstance.AsyncInvokeCallback.BeginInvoke(null, null, null);
                }
                return 0;
            }

            /// <summary>
            /// Records the resolution text for one channel in the device's parser, and ignores
            /// devices that have no parser. Holding the parser's monitor keeps concurrent calls for
            /// the same device from overwriting each other, and a later report for a channel
            /// replaces the earlier text.
            /// </summary>
            private void ParseResolution(IntPtr ptr, RESOLUTION_INFO resolution)
            {
                var parse = GetMetadataParse(ptr);
                if (parse==null)
                {
                    return;
                }
                Monitor.Enter(parse);
                try
                {
                    Dictionary<uint, string>  dic=parse.DicResolution;
                    if (dic==null)
                    {
                        dic=new Dictionary<uint, string>();
                    }
                    uint channelIdx = resolution.uCh;
                    string resolutionTxt = Share.GetResolutionText(resolution.uResolution);
                    if (dic.ContainsKey(channelIdx))
                    {
                        dic[channelIdx] = resolutionTxt;
                    }
                    else
                    {
                        dic.Add(channelIdx, resolutionTxt);
                    }
                    // Assigned back because the dictionary may have been created above.
                    parse.DicResolution = dic;
                }
                finally
                {
                    Monitor.Exit(parse);
                }
            }

            /// <summary>
            /// Fetches the stored metadata records between startTime and endTime for one device,
            /// using SDKShell._FragId. The search call returns a record count that sizes an
            /// unmanaged buffer, and SdkShellGetMetadata then fills that buffer and reports in
            /// iCountData how many records it wrote. Negative results are logged through
            /// DebugLogEvent, and the method carries on.
            /// </summary>
            private List<META_DATA_EXT> GetMetadata(IntPtr ptr, int startTime, int endTime)
            {
                bool bAllocFlag = false;
                int iCountData = 0;
                IntPtr buffer = IntPtr.Zero;
                IntPtr pMetaData = IntPtr.Zero;
                List<META_DATA_EXT> list = new List<META_DATA_EXT>();
                int iRetData;
                //search error
                iRetData = SDKShell.SdkShellSearchMetadata(ptr, startTime, endTime, SDKShell._FragId);
                if (iRetData > 0)
                {
                    int iChSize = Marshal.SizeOf(typeof(META_DATA_EXT));
                    int iChCount = iRetData;
                    // Allocates one contiguous block of count times the marshalled record size;
                    // for example, 3 records of size s take 3*s bytes.
                    pMetaData = Marshal.AllocHGlobal(iChSize * iChCount);
                    bAllocFlag = true;
                }
                else if (iRetData == 0)
                {
                    // With no matching records, an empty list is returned without calling
                    // SdkShellGetMetadata.
                    return list;
                }
                else
                {
                    // After a negative search result the fetch below still runs, with pMetaData
                    // left as IntPtr.Zero.
                    string strError = string.Format("Return Failed Method: {0} Return: {1}",
                        "<#:6935> SdkShellSearchMetadata()", iRetData);
                    if (DebugLogEvent != null)
                    {
                        DebugLogEvent(strError, new EventArgs());
                    }
                }
                iRetData = SDKShell.SdkShellGetMetadata(ptr, out iCountData, ref buffer, pMetaData);
                if (iRetData < 0)
                {
                    string strError = string.Format("Return Failed Method: {0} Return: {1}",
                        "<#:6954> SdkShellGetMetadata()", iRetData);
                    if (DebugLogEvent != null)
                    {
                        DebugLogEvent(strError, new EventArgs());
                    }
                }
                // Only iCountData records are copied, and each becomes a managed META_DATA_EXT,
                // added to the list in buffer order.
                if (iCountData > 0)
                {
                    for (int idxCount = 0; idxCount < iCountData; idxCount++)
                    {
                        // ToInt64 keeps the full address in a 64-bit process. The record stride is
                        // the marshalled size of META_DATA_EXT.
                        IntPtr pos = new IntPtr(pMetaData.ToInt64() + (long)idxCount * Marshal.SizeOf(typeof(META_DATA_EXT)));
                        META_DATA_EXT data = (META_DATA_EXT)Marshal.PtrToStructure(pos, typeof(META_DATA_EXT));
                        list.Add(data);
                    }
                }
                // The unmanaged block is released only after every record has been copied into the
                // list, so the returned items do not depend on it.
                if (bAllocFlag)
                {
                    Marshal.FreeHGlobal(pMetaData);
                }
                return list;
            }
        }
    }
}
