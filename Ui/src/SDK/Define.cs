using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace Ui.SDK
{
    /// <summary>
    /// Selects which kind of screen a view hosts; NONE (0) marks a view that is not in use.
    /// </summary>
    public enum ViewType : uint
    {
        NONE = 0,           /// 화면 타입 사용 안함
        LIVE_VIEW,			/// Live View
        PLAY_VIEW,          /// Play View
        ARCHIVE,			/// Archive Player
        SEARCH,				/// Search
    }
    /// <summary>
    /// Bit flags, one bit per play action, so several actions can be combined with bitwise OR. Keep
    /// new values on unused bits.
    /// </summary>
    public enum ViewInfoType : uint
    {
        FORWARD_PLAY = 0x00000001,         /// 화면 정보 정방향 플레이
        REVERSE_PLAY = 0x00000002,         /// 화면 정보 역방향 플레이
        NEXT_FRAME = 0x00000004,         /// 화면 정보 다음 프레임
        PREVIOUS_FRAME = 0x00000008,         /// 화면 정보 이전 프레임
        STOP = 0x00000010,         /// 화면 정보 STOP
        PAUSE = 0x00000020,         /// 화면 정보 PAUSE
        SEEK_FRAME = 0x00000040,         /// 원하는 프레임 이동
        VIEW_INFO = 0x00000100,         /// 화면 정보 정보창
    }

    /// <summary>
    /// The high nibble groups by device family (ALL 0x000, EDR 0x100, P2 0x200, LUKE 0x400) and the
    /// low byte gives the source (HDD 0x00, DVR 0x10, IMAGE 0x20, ARV 0x40). For example, EDR_DVR
    /// is 0x100 | 0x10 = 0x110.
    /// </summary>
    public enum ModalType : uint
    {
        /// <summary>
        /// ALL_HDD is zero, so a test like (value &amp; flag) != 0 never detects it. Compare with
        /// equality instead.
        /// </summary>
        ALL_HDD = 0x00000000,               // HDD
        ALL_DVR = 0x00000010,               // DVR Disk
        ALL_IMAGE = 0x00000020,             // Image
        ALL_ARV = 0x00000040,               // ARV 09.02.09
        
        EDR_HDD = 0x00000100,				// EDR HDD
        EDR_DVR = 0x00000110,				// EDR DVR
        EDR_IMAGE = 0x00000120,				// EDR IMAGE
        EDR_ARV = 0x00000140,               // ARV 09.02.09

        P2_HDD = 0X00000200,				// P2 HDD
        P2_DVR = 0X00000210,				// P2 DVR
        P2_IMAGE = 0X00000220,				// P2 IMAGE
        
        LUKE_HDD = 0X00000400,				// LUKE HDD
        LUKE_DVR = 0X00000410,				// LUKE DVR
        LUKE_IMAGE = 0X00000420,				// LUKE IMAGE

    }

    /// <summary>
    /// Negative values are failures and zero is success. The positive hex codes report specific
    /// open or search failures.
    /// </summary>
    public enum ResultType : int
    {
        METHOD_EXCEPTION = -4,
        INVALID_TARGET = -3,
        INVALID_LOGIN = -2,
        FAILED = -1,
        SUCCESS = 0,

        /// <summary>
        /// The value 0x22 is also used by STATUS_DISKMAP_SEARCH_ERROR in StatusCallbackType, which
        /// is a different enum.
        /// </summary>
        SEARCH_DISKMAP_FAILED = 0x22,
        OPEN_VEHICLE_FAILED = 0x30,
        OPEN_SOURCE_FAILED = 0x31,
        /// <summary>
        /// Explicit negative values here sit beside the earlier negatives, so a value can match
        /// more than one name.
        /// </summary>
        DEVICE_SOURCE_NOT_FOUND = -5,
        /// <summary>
        /// This has the same value (-3) as INVALID_TARGET. Converting -3 to a name or switching on
        /// it cannot tell the two apart.
        /// </summary>
        OPEN_SOURCE_MAX_LIMIT = -3,
    }



    /// <summary>
    /// Sequential layout of four ints mirrors a native rectangle passed across interop, so the
    /// field order must not change.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }


    //**************************************************************
    // EWCDVR DEFINE
    //**************************************************************
    internal enum StatusCallbackType : int
    {
        //------------------------------------------------------------------
        // Search 
        //------------------------------------------------------------------

        /// <summary>
        /// 이벤트 서치시 진행상태 전달
        /// </summary>
        STATUS_EVENT_SEARCH_PROGRESS = 16,   // 0x10    /// 

        /// <summary>
        /// 이벤트 서치시 사용자가 중단클릭시 전달되는 이벤트 
        /// </summary>
        STATUS_EVENT_SEARCH_CANCEL = 17,    // 0x11    /// 

        /// <summary>
        /// 이벤트 서치시 에러 대한 이벤트
        /// </summary>
        STATUS_EVENT_SEARCH_ERROR = 18,    // 0x12    /// 

        /// <summary>
        /// DiskMap 생성시 진행 상태 전달
        /// </summary>
        STATUS_DISKMAP_SEARCH_PROGRESS = 32,   // 0x20    /// 
        
        /// <summary>
        /// 사용자가 서치를 중단시 전달되는 이벤트 
        /// </summary>
        STATUS_DISKMAP_SEARCH_CANCEL = 33,   // 0x21    /// 
        
        /// <summary>
        /// DiskMap 생성시 에러 대한 이벤트
        /// </summary>
        STATUS_DISKMAP_SEARCH_ERROR = 34,   // 0x22    /// 

        /// <summary>
        /// GPS 생성시 진행 상태 전달
        /// </summary>
        STATUS_GPS_SEARCH_PROGRESS = 48,   // 0x30    /// 
        
        /// <summary>
        /// 사용자가 GPS 서치를 중단시 전달되는 이벤트 
        /// </summary>
        STATUS_GPS_SEARCH_CANCEL = 49,   // 0x31    /// 
        
        /// <summary>
        /// GPS 데이터 생성시 에러 대한 이벤트
        /// </summary>
        STATUS_GPS_SEARCH_ERROR = 50,   // 0x32    /// 

        //------------------------------------------------------------------
        // Archive
        //------------------------------------------------------------------

        /// <summary>
        /// 파일 다운로드 시 진행 상태 전달 
        /// </summary>
        STATUS_ARCHIVE_PROGRESS = 64,   // 0x40    /// 

        /// <summary>
        /// 사용자가 Archive 중단시 전달되는 이벤트 
        /// </summary>
        STATUS_ARCHIVE_CANCEL = 65,   // 0x41    /// 
        
        /// <summary>
        /// Archive 중 에러 대한 이벤트
        /// </summary>
        STATUS_ARCHIVE_ERROR = 66,   // 0x42    /// 

        /// <summary>
        /// Archive 성공시 발생되는 이벤트 
        /// </summary>
        STATUS_ARCHIVE_SUCCESS = 67,   // 0x43    ///

        /// <summary>
        /// Archive 대상이 OEM 파일이 아닌 기타 파일일 경우 발생되는 이벤트 
        /// </summary>
        STATUS_ARCHIVE_NO_DATA = 68,   // 0x44    ///

        /// <summary>
        /// DVR Vehicle에서 전체 Save가 성공하면 마지막에 전달되는 이벤트 
        /// </summary>
        STATUS_ARCHIVE_END = 69,   // 0x45    ///

        /// <summary>
        /// DVR Vehicle에서 전체 Save하는 경우 진행 상태 전달
        /// </summary>
        STATUS_ARCHIVE_PROGRESS_END = 70,   // 0x46    ///

        //------------------------------------------------------------------
        // Transfer
        //------------------------------------------------------------------
        /// <summary>
        /// 다른 포멧에서 OEM으로 Transfer시 진행 상태 전달 
        /// </summary>
        STATUS_TRANS_PROGRESS = 80,   // 0x50    /// 

        /// <summary>
        /// Transfer 작업 도중 사용자가 중단 클릭시 전달되는 이벤트 
        /// </summary>
        STATUS_TRANS_CANCEL = 81,   // 0x51    /// 
        
        /// <summary>
        /// Transfer 중 에러 대한 이벤트
        /// </summary>
        STATUS_TRANS_ERROR = 82,   // 0x52    /// 

        //------------------------------------------------------------------
        // Device Scan
        //------------------------------------------------------------------
        /// <summary>
        /// 찾은 후 리턴하는 참조 포인터값 
        /// </summary>
        STATUS_DISK_SCAN_RESULT = 96,   // 0x60    /// 

        /// <summary>
        /// 찾은 후 리턴하는 에러값 
        /// </summary>
        STATUS_DISK_SCAN_ERROR = 97,   // 0x61    /// 

        /// <summary>
        /// 찾기 작업의 종료 
        /// </summary>
        STATUS_DISK_SCAN_FINISH = 98,   // 0x62    /// 

        /// <summary>
        /// Device를 Open하는 과정의 진행 상태 표시 
        /// </summary>
        STATUS_DISK_OPEN_PROGRESS = 99,   // 0x63    /// 

        /// <summary>
        /// Sector 읽다 오류가나면 전달되는 Callback 
        /// </summary>
        STATUS_DISK_READ_SECTOR_ERROR = 112,   // 0x70    ///
        //------------------------------------------------------------------
        // Decoder
        //------------------------------------------------------------------
        /// <summary>
        /// Decode 작업시 에러 발생시 API에서 발생되는 이벤트
        /// </summary>
        STATUS_DECODE_BUSY = 128,   // 0x80    /// Decode Busy 

        /// <summary>
        /// 완전한 Decode를 했을시 발생되는 이벤트 
        /// </summary>
        STATUS_DECODE_NORMAL = 129,   // 0x81    /// Decode Nomal

        /// <summary>
        /// Dvr Web으로 생성된 파일을 Play할때 Vehicle의 시작 파일을 찾아가는 함수 
        /// </summary>
        STATUS_PLAY_VEHICLE_START = 144,   // 0x90    ///

        /// <summary>
        /// Dvr Web으로 생성된 파일을 Play할때 Vehicle의 시작 파일을 찾아가는 함수 
        /// </summary>
        STATUS_PLAY_VEHICLE_END = 145,   // 0x91    ///
        
        //------------------------------------------------------------------
        // Play 
        //------------------------------------------------------------------
        /// <summary>
        /// 실행되는 비디어의 상태 정보 
        /// </summary>
        STATUS_VIDEO_TIME = 256,   // 0x100    ///

        /// <summary>
        /// 실행되는 비디어의 상태 정보 
        /// </summary>
        STATUS_VIDEO_TIME_JUMP = 257,   // 0x101    ///
        
        //------------------------------------------------------------------
        // Player (Device가 P2 일번 적용됨)
        //------------------------------------------------------------------

        /// <summary>
        /// 전체 버퍼의 50%를  썼을 경우 발생되는 이벤트 
        /// </summary>
        STATUS_PLAYBACK_PROGRESS = 512, // 0x200    ///

        /// <summary>
        /// Playback이 시작될 경우 발생되는 이벤트 
        /// </summary>
        STATUS_PLAYBACK_START = 513, // 0x201    ///

        /// <summary>
        /// Playback이 끝났을 경우 발생되는 이벤트 
        /// </summary>
        STATUS_PLAYBACK_FINISH = 514, // 0x202    ///

        /// <summary>
        /// Playback 중 파일쓰기등이 잘못됬을 경우 발생되는 이벤트 
        /// </summary>
        STATUS_PLAYBACK_ERROR_WRITE_FILE = 515, // 0x203    ///

        /// <summary>
        /// Playback이나 설정의 오류등으로 실패 했을 경우 발생되는 이벤트 
        /// </summary>
        STATUS_PLAYBACK_ERROR = 516, // 0x204    ///

        /// <summary>
        /// Playback 또는 녹화시 Pause상태로 기기 동작 하고 있으면 발생되는 이벤트 
        /// </summary>
        STATUS_PLAYBACK_PAUSE = 517, // 0x205    ///

        /// <summary>
        /// Playback 또는 녹화시 Pause상태에서 재생 상태로 돌렸을때 발생하는 이벤트 
        /// </summary>
        STATUS_PLAYBACK_RESTART = 518, // 0x206    ///

        /// <summary>
        /// 전체 버퍼의 50%를  썼을 경우 발생되는 이벤트 
        /// </summary>
        STATUS_PLAYBACK_BUFFER_PROGRESS = 519, // 0x207    ///
        
        //------------------------------------------------------------------
        // Other
        //------------------------------------------------------------------

        /// <summary>
        /// FileLive 에서 Connection 연결이 끊어졌을 경우 발생하는 이벤트 
        /// </summary>
        STATUS_LIVE_DISCONNECT = 768, // 0x300    ///

        /// <summary>
        /// FilePlayback 에서 Connection 연결이 끊어졌을 경우 발생하는 이벤트 
        /// </summary>
        STATUS_PLAYBACK_DISCONNECT = 769, // 0x301    ///

        /// <summary>
        /// FileLive에서 Connection 연결시도가 실패 했을 경우 
        /// </summary>
        STATUS_CONNECTION_FAILED = 770, // 0x302    ///

        /// <summary>
        /// Login 에러 발생 
        /// </summary>
        STATUS_LOGIN_ERROR = 771, // 0x303    /// 

        /// <summary>
        /// Login 할려고 했을 시 설정 인원을 초과 했을 경우 
        /// </summary>
        STATUS_EXCEED_MAX_CONNECTION = 772, // 0x304    /// 
        /// <summary>
        /// Unlike the STATUS_ entries, this one has no prefix. Its value 1024 is 0x400 and starts
        /// the next group of codes.
        /// </summary>
        SYNC_RES_UPDATE = 1024,

        //Device USB 장착 해제 이벤트 추가
        STATUS_DETECT_USB_ARRIVAL = 1280,
        STATUS_DETECT_USB_REMOVE = 1281,

    }


    /// <summary>
    /// NORMAL_SEEK (0) only moves the position. SEEK_AND_PLAY also starts playback after the move.
    /// </summary>
    public enum PlayTimeMode : uint
    {
        NORMAL_SEEK = 0,
        SEEK_AND_PLAY,
    }



    /// <summary>
    /// The values 0 to 4 are explicit because they are exchanged numerically, so do not renumber
    /// them.
    /// </summary>
    public enum RecordStatus : uint
    {
        NONE = 0,
        NORMAL = 1,
        ALARM_NOPROTECTED = 2,
        ALARM_PROTECTED = 3,
        NO_DONE = 4,
    }

    /// <summary>
    /// The high nibble steps through sizes in 0x10 increments. For CIF sizes the low bit chooses
    /// the _N (0) or _P (1) variant. SYNC_RES_MAX (0x91) is one past HD1080 and works as an upper
    /// bound.
    /// </summary>
    public enum ResolutionType : uint
    {
        SYNC_RES_UNKNOW = 0,
        SYNC_RES_4CIF_N = 0x10,
        SYNC_RES_4CIF_P = 0x11,
        SYNC_RES_2CIF_N = 0x20,
        SYNC_RES_2CIF_P = 0x21,
        SYNC_RES_CIF_N = 0x30,
        SYNC_RES_CIF_P = 0x31,
        SYNC_RES_QCIF_N = 0x40,
        SYNC_RES_QCIF_P = 0x41,
        SYNC_RES_VGA = 0x50,
        SYNC_RES_XGA = 0x60,
        SYNC_RES_HD720 = 0x70,
        SYNC_RES_SXGA = 0x80,
        SYNC_RES_HD1080 = 0x90,
        SYNC_RES_MAX = 0x91
    };

    /// <summary>
    /// ByValTStr fields become fixed-size inline character buffers. SizeConst counts characters and
    /// includes the terminator, so szUrl holds at most 35 characters. Field order and sizes must
    /// match the native layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RTSP
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 36)] public string szUrl;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 36)] public string szRTSPPrefix;
        public ushort usRtspPort;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)] public string szUID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)] public string szPWD;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)] public string szReserve;
    };

    /// <summary>
    /// The URL buffer is 72 characters here, twice the 36 in RTSP. Credentials and reserve use the
    /// same sizes as RTSP.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct P2
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 72)] public string szUrl;
        public ushort usWebPort;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)] public string szUID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)] public string szPWD;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)] public string szReserve;
    };

    /// <summary>
    /// This struct embeds a CONNECT_PARAM_T by value, so its layout is part of this struct.
    /// szFileName holds at most 511 characters.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OPEN_DEVICE_PARAM_T
    {
        public DeviceType dwDeviceType;
        public ModalType dwModal;
        public CONNECT_PARAM_T mDvrParam;
        public uint dwDiskID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)] public string szFileName;
    };

    /// <summary>
    /// szFileName is sized at 260 characters, the classic Windows MAX_PATH, so 259 usable
    /// characters.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OPEN_MULTI_FILE_PARAM_T
    {
        public int nStartTime;
        public int nEndTime;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] public string szFileName;
    };

    /// <summary>
    /// Despite the Sequential attribute, the DateTime and List fields mean this struct cannot be
    /// blitted to native memory. Use it only in managed code.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NORMAL_SEGMENT
    {
        public DateTime StartTime;
        public DateTime EndTime;
        public List<EVENT_T_P2> ConMetaList;
        public uint uiFragID;
    };

    /// <summary>
    /// The int and ushort field widths must match the native struct, so do not widen check_time or
    /// check_count.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RESOURCE_SAVE_T
    {
        public int save_mode_on;
        public int audio_play;
        public ushort check_time;
        public ushort check_count;
    };

    public enum ResourceSaveType : int
    {
        RESOURCE_SAVE_OFF = 0,
        RESOURCE_SAVE_ON = 1,
        RESOURCE_AUTO_DETECT = 2
    }



    /// <summary>
    /// MD_GPS_GS is MD_GPS | MD_GS (1 | 2 = 3), meaning both GPS and G-sensor data are valid.
    /// </summary>
    internal enum MetadataValid : uint
    {
        MD_GPS = 0x00000001,
        MD_GS = 0x00000002,
        MD_GPS_GS = 0x00000003
    };

    /// <summary>
    /// Values 0 to 6 count upward implicitly. EVENT_GPS jumps to 8, so 7 is unused, and the
    /// following names continue from 9 to 15.
    /// </summary>
    enum MetadataExtType : ushort
    {
        EVENT_INPUT_A = 0,
        EVENT_VLOSS,
        EVENT_MOTION,
        EVENT_BLIND,
        EVENT_PANIC,
        EVENT_HIGH_SPEED,
        EVENT_G_SENSOR_A,

        EVENT_GPS = 0x8,
        EVENT_G_SENSOR_M,
        EVENT_SPEED,
        EVENT_TEXTA,
        EVENT_TEXTB,
        EVENT_INPUT_M,
        EVENT_IGN,
        EVENT_PERIOD
    };

    // Error Type Enumeration
    public enum PlaybackErrorType : int
    {
        /// <summary>
        /// Zero means no playback error. SESSION_ID_ERROR uses 0x0100.
        /// </summary>
        NONE = 0x0000,
        SESSION_ID_ERROR = 0x0100,
    }

    public delegate void StartInvokeCallbackMethod(CallbackType callbackType);
    public delegate void PlaybackErrorHandler(object sender, PlaybackErrorArgs e);
    public delegate void MultiFileEventHandler(object sender, StatusEventArgs e);



}
