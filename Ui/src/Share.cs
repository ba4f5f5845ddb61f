/*
 * Static helpers and constants for a WPF client that shows recorded video, its events and its
 * diagnostic graphs. The helpers turn raw device codes into display text and WPF brushes: event,
 * alarm, resolution, record-status, chart and device values all map to labels or colours. Event
 * brushes go through two steps: ConvertToColorConfigType maps an event to a BrushConfigureType,
 * then GetEventBrush looks it up in BrushConfigure.AllEventBrush and falls back to
 * GetEventPredefineBrush. Label helpers read input names from SDKShell._InputNameList, and event
 * message bytes go through GetStringFromBytes. The remaining helpers convert GDI+ images and icons
 * to WPF sources, map file extensions to conversion types, and convert between DateTime and
 * seconds counted from the static MinDt.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.IO;
using Ui.SDK;
using Ui.Data;
using DataLayer.Entities;

namespace Ui
{
    /// <summary>
    /// Holds no instance state; every member is a constant, a static field or a static method.
    /// </summary>
    public class Share
    {
        #region Min/Max
        public const int MAX_DISKMAP_YEAR = 5;
        public const int MAXIMUM_DISKMAP_YEAR = 15;
        //for Alarm_In
        private const int MIN_ALARM_IN_NO  = 0;
        /// <summary>
        /// Alarm inputs are numbered 0..7, so eight inputs. Both GetEventItemText and
        /// ConvertToColorConfigType check this range. Their indexes are unsigned, so only the upper
        /// bound can ever reject a value.
        /// </summary>
        private const int MAX_ALARM_IN_NO  = 7;
        /// <summary>
        /// Channels are shown as 1..16. Event code passes zero-based channel numbers 0..MAX_CH-1
        /// (0..15) and displays number + 1.
        /// </summary>
        public const int MIN_CH  = 1;
        public const int MAX_CH  = 16;
        #endregion

        #region define string
        /// <summary>
        /// The same version number in three forms: with a leading "V", bare, and with a lowercase
        /// "v" for display.
        /// </summary>
        internal const string STR_CMS_VERSION = "V1.0.0.1";
        public const string STR_CMS_FULL_VERSION = "1.0.0.1";
        public const string STR_CMS_DISPLAY_VERSION = "v1.0.0.1";        
        internal const string STR_TITLE             = "VALRADOR ARMOR Video Management Software HD";
        internal const string STR_TITLE_DEFAULT = "VALRADOR VMS";
        internal const string STR_TITLE_INFO = "INFO";
        internal const string STR_TITLE_GPS = "GPS";
        internal const string STR_CHANNEL = "CHANNEL";
        internal const string STR_HDD_MODULE = "Hard Drive";
        internal const string STR_REMOTE_DVR = "Remote DVR";
        internal const string STR_LOCAL_FILE = "SAVED VIDEO (FILE)";
        internal const string STR_VEHICLE_FILE = "SAVED VIDEO (VEHICLE)";
        internal const string STR_ALARMS_FOLDER = "ALARMS";
        internal const string STR_EVENTS_FOLDER = "EVENTS";

        internal const string STR_PAUSE = "PAUSE";
        internal const string STR_FORWARD_PLAY = "FORWARD PLAY";
        internal const string STR_REVERSE_PLAY = "REVERSE PLAY";
        internal const string STR_FORWARD_SPEED = "INCREASE FORWARD SPEED";
        internal const string STR_BACKWARD_SPEED = "INCREASE BACKWARD SPEED";
        internal const string STR_NEXT_FRAME = "NEXT FRAME";
        internal const string STR_PREVIOUS_FRAME = "PREVIOUS FRAME";
        internal const string STR_PAU = "PAU";
        internal const string STR_STOP		        = "STOP";
        internal const string STR_STATUS_TEXT		= "LOADING";
        internal const string STR_STATUS_CANCEL		= "CANCEL";
        internal const string STR_STATUS_ERROR		= "ERROR";
        internal const string STR_STATUS_MAX_CONNECT	= "MAX CONNECT";       
        internal const string STR_STATUS_DISK_READ_SECTOR_ERROR	= "DISK READ SECTOR ERROR";

        private const string STR_INPUTS = "INPUTS";
        private const string STR_ACCEL = "ACCELEROMETER(Gs)";
        private const string STR_SPEED = "SPEED(MPH)";
        private const string STR_SYS_VOLT = "SYSTEM VOLTAGE(V)";
        private const string STR_TEMPERATURE = "TEMPERATURE(° C)";
        
        private const string STR_RESOLUTION_UNKNOWN = "UNKNOWN";
        private const string STR_RESOLUTION_D1 = "D1";
        private const string STR_RESOLUTION_2CIF = "2CIF";
        private const string STR_RESOLUTION_CIF = "CIF";
        private const string STR_RESOLUTION_QCIF = "QCIF";
        private const string STR_RESOLUTION_VGA = "VGA";
        private const string STR_RESOLUTION_XGA = "XGA";
        private const string STR_RESOLUTION_HD720 = "HD720";
        private const string STR_RESOLUTION_SXGA  = "SXGA";
        private const string STR_RESOLUTION_HD1080 = "HD1080";
        private const string STR_RESOLUTION_MAX = "MAX";
        
        internal const string STR_MENU_SAVE_VIDEO	= "SAVE VIDEO";
        internal const string STR_MENU_REMOVE	= "REMOVE";
        internal const string STR_MENU_REMOVE_ALL	= "REMOVE ALL";
        internal const string STR_MENU_CANCEL	= "CANCEL";
        internal const string STR_MENU_EDIT = "EDIT";
        internal const string STR_MENU_BLUR_ADD = "ADD BLUR RECTANGLE";
        internal const string STR_MENU_BLUR_INVERSE = "INVERSE BLUR";
        internal const string STR_MENU_BLUR_CLEAR = "CLEAR ALL";
       
        internal const string STR_COMPLETED	= "COMPLETED";
        internal const string STR_WAITING		= "WAITING";
        internal const string STR_ARCHIVE_COMPLETED = "100%";

        internal const string STR_SEARCH_EVENT = "Reading event list...";
        internal const string STR_SEARCH_DISKMAP_HDD = "Reading disk...";
        internal const string STR_SEARCH_DISKMAP_FILE = "Reading file...";
        internal const string STR_SEARCH_DISKMAP_MUTIFILE = "Reading files...";
        internal const string STR_SEARCH_DISKMAP_LOADING = "Searching for device...";
        internal const string STR_SEARCH_DISKMAP_READING = "Reading device...";
        /// <summary>
        /// Two placeholders joined by one underscore. The live variant below joins its two
        /// placeholders with two underscores.
        /// </summary>
        internal const string STR_CONNECT_TO_DVR_REMOTE = "Connected to {0}_{1}";
        internal const string STR_CONNECT_TO_DVR_LIVE = "Connecting to {0}__{1}";
        internal const string STR_WAITING_BUFFERING = "Starting download...";
        /// <summary>
        /// {0} is the buffered percentage; the format itself supplies the space and "%".
        /// </summary>
        internal const string STR_BUFFERING_PROGRESS = "Buffering... {0} %";
        /// <summary>
        /// Wildcard meaning "match everything" for searches.
        /// </summary>
        internal const string STR_SEARCH_ALL = "*";

        /// <summary>
        /// IsCheckComponentOk looks for a file with this name next to the executable.
        /// </summary>
        internal const string STR_D3D9 = "d3d9.dll";
        #endregion

        #region define path
        /// <summary>
        /// Epoch for ConvertToTimeStamp and ConvertToDateTime, and the "no time" sentinel in
        /// GetEventItemText. It is static but not readonly, so reassigning it shifts both
        /// conversions. Its Kind is Unspecified, so no time-zone conversion is applied anywhere
        /// here.
        /// </summary>
        internal static DateTime MinDt = new DateTime(1970, 1, 1);
        /// <summary>
        /// Last whole second of 2099, the upper bound paired with MinDt.
        /// </summary>
        internal static DateTime MaxDt = new DateTime(2099, 12, 31, 23, 59, 59);

        /// <summary>
        /// Fixed save root on drive C:. The formats below fill device name parts and a subfolder
        /// into {0}, {1} and {2}.
        /// </summary>
        internal const string PATH_SAVE_VIDEO_DIR = @"C:\BUS-WATCH VIDEO\"; 
        internal const string PATH_SAVE_TEMP_VIDEO_DIR = @"{0}\tmp";       
        /// <summary>
        /// {0} is the removable drive root; the result ends with a separator.
        /// </summary>
        internal const string PATH_REMOVABLE_DIR = @"{0}\BUS-WATCH VIDEO\";       
        internal const string PATH_SAVE_VIDEO_DEFAULT = @"C:\BUS-WATCH VIDEO\VALRADOR_\{0}\";
        internal const string PATH_SAVE_VIDEO = @"C:\BUS-WATCH VIDEO\{0}_{1}\{2}\";
        internal const string PATH_RECORD_VIDEO_DEFAULT = @"C:\BUS-WATCH VIDEO\VALRADOR_\{0}\";
        internal const string PATH_RECORD_VIDEO = @"C:\BUS-WATCH VIDEO\{0}_{1}\{2}\";
        /// <summary>
        /// Registry subkey paths with no hive prefix, so the hive has to come from wherever they
        /// are opened.
        /// </summary>
        internal const string PATH_FRAMEWORK = @"Software\Microsoft\NET Framework Setup\NDP\v3.5";
        internal const string PATH_PROCESSOR = @"HARDWARE\DESCRIPTION\System\CentralProcessor\0";
        #endregion

        #region exceptions

        /// <summary>
        /// {0} receives the method name and {1} the exception message.
        /// </summary>
        internal const string ERROR_HANDLING_METHOD_MSG  = "Exception Method: {0} ExMsg: {1}";
        internal const string ERROR_HANDLING_RETURN_MSG  = "Return Failed Method: {0} Return: {1}";
        /// <summary>
        /// {0} is the base folder and {1} the log file name without extension; ".txt" is appended
        /// here.
        /// </summary>
        internal const string ERROR_HANDLING_LOG_FILE    = @"{0}\logs\{1}.txt";
        internal const string ERROR_HANDLING_LOG_FOLDER = @"{0}\logs";
        internal const string ERROR_HANDLING_EXCEPTION_FOLDER = @"{0}\Exception";
        internal const string ERROR_HANDLING_EXCEPTION_FILE  = @"CMS_DUMP.log";

        /// <summary>
        /// These codes share the 0x80EF prefix. 0x0100..0x0103 are drive-content errors and
        /// 0x0110..0x0113 are failures of Windows calls.
        /// </summary>
        internal const uint EF_DRIVE_ERROR = 0x80EF0100;						    // 硬碟卡 EF 錯誤
        internal const uint EF_DRIVE_MAGIC_WRONG = 0x80EF0101;						// Magic 錯誤
        internal const uint EF_DRIVE_PRODUCT_WRONG = 0x80EF0102;					// Product 錯誤
        internal const uint EF_DRIVE_NO_VIDEO = 0x80EF0103;						// 硬碟內無影像資料

        internal const uint EF_CREATEFILE_ERROR = 0x80EF0110;						// Call Windows CreateFile Error
        internal const uint EF_GETOVERLAPPED_ERROR = 0x80EF0111;					// Call Windows GetOverlappedResult Error
        internal const uint EF_GET_GEOMETRY_ERROR = 0x80EF0112;					// Call Windows DeviceIoControl(GetDriveGeometry) Error
        internal const uint EF_CHECK_DRIVE_ERROR = 0x80EF0113;					// Check Drive 時, 讀取資料與要求的資料不同.
        #endregion
    
        #region define constants
        internal const ushort RS_DETECT_COUNT		            = 3;			// 網路 debug 訊息連 SCC 次數
        /// <summary>
        /// 5000 ms means one check every 5 seconds.
        /// </summary>
        internal const ushort RS_DETECT_TIME_MS		            = 5000;			// 每幾秒偵測一次
        internal const int RS_DECODE_AUDIO			= 1;	            	// AUDIO decode code 要跟 將 RS_DECODE_AUDIO 設成 0
        internal const int RS_I_FRAME_ONLY			= 1;	                    // 遠端影像要讀取全部影像 ( I, P, B ), 要將 RS_I_FRAME_ONLY 設成 0
        internal const int RS_DEFAULT_SEARCH_TIME_HOUR   = 24;
        internal const int RS_SLOW_PLAY			= 1;                       // 慢速播放(<0.125)設定   
        internal const int RS_HDD_LOAD_CURRENT_DAY  =1;                        //讀取典型的本機當天影像資訊
        internal const int RS_CPU_OVERLOAD = 90;
        /// <summary>
        /// With 3 tries at 5000 ms apart, one detection cycle spans about 15 seconds.
        /// </summary>
        internal const int RS_UI_DETECT_COUNT  = 3;                     //UI memory測試偵錯次數
        internal const int RS_UI_DETECT_TIME_MS = 5000;                 //UI memory測試偵錯間隔毫秒數
        internal const int RS_UI_DELAY_TIME = 3000;                         //UI delay射擊時間
        internal const int RS_UI_RESOURCE_SAVE_MODE = 0;            //UI, CMS殺掉對應的process, 因為unamanged resource, 造成.NET 無法釋放資源, 真正釋放從守護神執行緒
        #endregion

        #region index
        /// <summary>
        /// 65536/3 is integer division and gives 21845, so the cast to int changes nothing.
        /// </summary>
        internal const int BANDWIDTH_DEFAULT = (int) (65536/3);
        internal const int BANDWIDTH_CHANNEL = 8;
        internal const int BANDWIDTH_CHANNEL_SIZE = 16;
        #endregion

        /// <summary>
        /// 300 seconds is five minutes on each side of an event.
        /// </summary>
        internal const int EVENT_TIME_BEFORE_SECS = 300;
        internal const int EVENT_TIME_AFTER_SECS = 300;

        #region analog dvr user name and password
        internal const string STR_DVR_USERNAME = "admin";
        internal const string STR_DVR_PASSWORD = "11111111";
        #endregion

        /// <summary>
        /// Corners in decimal degrees. The northwest corner has the larger latitude and the smaller
        /// (more negative) longitude.
        /// </summary>
        internal const double RECT_NORTHWEST_LAT = 41.2175035236812;
        internal const double RECT_NORTHWEST_LNG = -96.0162302696533;
        internal const double RECT_SOUTHEAST_LAT = 41.213758761603;
        internal const double RECT_SOUTHEAST_LNG = -96.0105654442139;

        #region image viewer
        internal const string IMAGE_VIEWER_WINDOW_NAME      = "  Picture Viewer";
        internal const string PATH_IMAGE_VIEWER_NAME        = @"VALRADOR Image Viewer\VALRADOR Image Viewer";
        /// <summary>
        /// No separator is inserted after {0}, so the base path passed in must already end with
        /// one. {1} is appended to "TempBMP" before ".bmp".
        /// </summary>
        internal const string PATH_TEMP_BMP_NAME     = "{0}VALRADOR Image Viewer\\TempBMP{1}.bmp";
        /// <summary>
        /// Same rule: {0} must end with a separator.
        /// </summary>
        internal const string PATH_TEMP_XML_NAME     = "{0}VALRADOR Image Viewer\\TempXML.xml";
        internal const string PATH_TEMP_PATH         = @"{0}VALRADOR Image Viewer";
        /// <summary>
        /// {0} must end with a separator, because "systemlog.log" is appended directly.
        /// </summary>
        internal const string PATH_SYSTEM_LOG_NAME   = @"{0}systemlog.log";
        #endregion

        #region fmt string
        internal const string NAME_FMT_DVR_DEFAULT = @"VALRADOR_";
        internal const string NAME_FMT_DVR = @"{0}_{1}";
        /// <summary>
        /// {0} is the drive size in GB, written inside the parentheses.
        /// </summary>
        internal const string NAME_FMT_HDD_DEFAULT = @"VALRADOR_({0} GB)";
        internal const string NAME_FMT_HDD = @"{0}_{1}({2} GB)";
        internal const string NAME_FMT_SAVE_FILE_DEFAUT = @"VALRADOR__{0}_{1}";
        internal const string NAME_FMT_SAVE_FILE = @"{0}_{1}_{2}_{3}";
        /// <summary>
        /// Uses the ".bwv" extension that FILE_FMT_NAME and FILE_FMT_ALL also use.
        /// </summary>
        internal const string NAME_FMT_RECORD_FILE_DEFAUT = @"VALRADOR__{0}.bwv";        
        internal const string NAME_FMT_RECORD_FILE = @"{0}_{1}_{2}.bwv";

        internal const string FILE_FMT_NAME = @".bwv";
        internal const string FILE_FMT_ALL = @"*.bwv";
        /// <summary>
        /// File-dialog filter made of description|pattern pairs: first .bwv files only, then all
        /// files.
        /// </summary>
        internal const string FILE_FMT_FILTER = @"VALRADOR WATCH BUS VIDEO (*.bwv)|*.bwv|All Files (*.*)|*.*";

        /// <summary>
        /// Command-line switch that comes before a file path to open.
        /// </summary>
        internal const string CMD_OPEN_FILE = "-f";
                
        /// <summary>
        /// Numeric format that always shows exactly two decimals, so 3.1 becomes "3.10".
        /// </summary>
        internal const string FMT_DOUBLE = "0.00";

        /// <summary>
        /// Placeholder texts shown in place of a reading that is missing or unusable.
        /// </summary>
        internal const string EXCEPT_GS = "NP";
        internal const string EXCEPT_GPS = "INVALID";
        internal const string EXCEPT_GPS_NP = "NP";
        internal const string EXCEPT_GPS_INVALID = "INVALID";
        internal const string EXCEPT_SPEED = "NO DATA";
        internal const string EXCEPT_SPEED_INVALID = "INVALID DATA";
        internal const string EXCEPT_INFO_TEXT = "NO DATA";
        internal const string EXCEPT_OTHERS = "NO DATA";

        /// <summary>
        /// "F" with no precision uses the culture's default decimal count, which is usually two.
        /// </summary>
        internal const string FMT_G_SENSOR = "X: {0:F}  Y: {1:F}  Z: {2:F}";
        /// <summary>
        /// Takes nine arguments: degrees, minutes, seconds and direction for longitude, the same
        /// four for latitude, then a trailing value. For example 96, 0, 58, "W" gives "96° 00' 58''
        /// W". D2 pads minutes and seconds to two digits.
        /// </summary>
        internal const string FMT_GPS = " LON {0}° {1:D2}' {2:D2}'' {3}  LAT {4}° {5:D2}' {6:D2}'' {7}  {8}";
        internal const string FMT_SPEED = "{0}  {1}";        
        internal const string FMT_SYS_VOLT = "{0:F} V";
        /// <summary>
        /// Whole part and hundredths are passed separately: 45 and 5 give "45.05", and 45 and 50
        /// give "45.50".
        /// </summary>
        internal const string FMT_HDD_TEMP = @"{0}.{1:D2}";
        internal const string FMT_SYS_TEMP = @"{0}.{1:D2}";
        internal const string FMT_TEMPERATURE = @"{0}° C";

        internal const string CONST_GPS_DIR_E = "E";
        internal const string CONST_GPS_DIR_S = "S";
        internal const string CONST_GPS_DIR_W = "W";
        internal const string CONST_GPS_DIR_N = "N";

        /// <summary>
        /// Unit labels and short input names used in speed and alarm-input text.
        /// </summary>
        internal const string CONST_SPEED_UNIT_M = "MPH";
        internal const string CONST_SPEED_UNIT_K = "KPH";
        internal const string CONST_ALARM_IN_IGN = "IGN";
        internal const string CONST_ALARM_IN_PB = "PB";
        #endregion



        #region graph min/max
        /// <summary>
        /// Axis bounds for each chart type. The inputs axis runs 0..11, the accelerometer axis ±3
        /// G, and temperature -40..85.
        /// </summary>
        public const double GC_MIN_INPUTS = 0.00;
        public const double GC_MAX_INPUTS = 11.00;
        public const double GC_MIN_ACCEL = -3.00;
        public const double GC_MAX_ACCEL = 3.00;
        public const double GC_MIN_SPEED = 0.00;
        public const double GC_MAX_SPEED = 120.00;
        public const double GC_MIN_VOLTAGE = 8.00;
        public const double GC_MAX_VOLTAGE = 30.00;
        public const double GC_MIN_TEMP = -40.00;
        public const double GC_MAX_TEMP = 85.00;


        /// <summary>
        /// Unit suffixes for chart values. All but the temperature unit start with a space.
        /// </summary>
        public const string GC_UNIT_SPEED = " MPH";
        public const string GC_UNIT_ACCEL = " Gs";
        public const string GC_UINT_VOLT = " V";
        public const string GC_UINT_TEMP = @"° C";
 

        /// <summary>
        /// Legend labels returned by GetChartLegendText for the accelerometer axes and temperature
        /// sources.
        /// </summary>
        private const string LEGEND_ACCEL_X = "X";
        private const string LEGEND_ACCEL_Y = "Y";
        private const string LEGEND_ACCEL_Z = "Z";
        private const string LEGEND_TEMP_SYSTEM = "SYSTEM";
        private const string LEGEND_TEMP_HDD = "HDD";

        #endregion

        /// <summary>
        /// Date patterns start with the month. The yy and yyyy forms differ only in the year width.
        /// </summary>
        internal const string DT_FMT_DATETIME = "MM-dd-yyyy HH:mm:ss";
        internal const string DT_FMT_DATETIME_SHORT = "MM-dd-yy HH:mm:ss";
        internal const string DT_FMT_DATE = "MM-dd-yyyy";
        /// <summary>
        /// "yyy" pads the year to at least three digits, so 5 March 2024 becomes "03052024".
        /// </summary>
        internal const string DT_FMT_DATE_SHORT = "MMddyyy";
        internal const string DT_FMT_TIME = "HH:mm:ss";
        internal const string DT_FMT_TIME_SHORT = "HH:mm";
        /// <summary>
        /// "ffff" adds ten-thousandths of a second, for example "14:22:33 1234".
        /// </summary>
        internal const string DT_FMT_TIME_DETAIL = "HH:mm:ss ffff";
        /// <summary>
        /// File-safe stamp with no colons, for example "03-05-24_142233".
        /// </summary>
        internal const string DT_FMT_DATETIME_FILE = "MM-dd-yy_HHmmss";
        internal const string DT_FMT_DATETIME_FILE_NAME = "MMddyyyy_HHmmss";
        internal const string DT_FMT_DATE_FOLDER = "MM-dd-yyyy";
        internal const string DT_FMT_DATE_FILE_NAME = "HHmmss";
        /// <summary>
        /// Zero-pads a number to six digits, so 42 becomes "000042".
        /// </summary>
        internal const string DT_FMT_DATETIME_DIFFERENCE = "{0:D6}";
        
        

        
        #region


        /// <summary>
        /// Returns the factor that undoes the monitor's DPI scaling. At 144 DPI the device
        /// transform is 1.5, so the result is about 0.667 on each axis. If the main window has no
        /// presentation source yet, both values stay 0 instead of 1.
        /// </summary>
        internal static Point GetSystemDpiSetting()
        {
            Point resultValue = new Point();
            PresentationSource source = PresentationSource.FromVisual(System.Windows.Application.Current.MainWindow);
            if (source != null)
            {
                // M11 and M22 are the horizontal and vertical device scale factors of the window's
                // composition target.
                System.Windows.Media.Matrix m = source.CompositionTarget.TransformToDevice;
                resultValue.X = m.M11; //dpi-x
                // A zero scale is treated as 1, which avoids dividing by zero.
                resultValue.X = (resultValue.X == 0) ? 1 : (1.0 / resultValue.X); //zoom-x
                resultValue.Y = source.CompositionTarget.TransformToDevice.M22; //dpi-y
                resultValue.Y = (resultValue.Y == 0) ? 1 : (1.0 / resultValue.Y); //zoom-y
            }
            return resultValue;
        }

        /// <summary>
        /// Reads a NUL-terminated string out of a fixed-size byte buffer. A null or empty buffer
        /// gives an empty string.
        /// </summary>
        internal static string GetStringFromBytes(byte[] bytes)
        {
            if (bytes == null || bytes.Length <= 0)
            {
                return string.Empty;
            }
            // Encoding.Default is the system's ANSI code page on .NET Framework, so non-ASCII
            // bytes decode according to the machine's locale.
            string strResult = System.Text.Encoding.Default.GetString(bytes);
            if (string.IsNullOrEmpty(strResult))
            {
                return string.Empty;
            }
            // Only the text before the first NUL is kept. The bytes "AB\0CD" give "AB", and a
            // buffer that starts with NUL gives an empty string.
            string[] splitString = strResult.Split('\0');
            if (splitString.Length <= 0)
            {
                return string.Empty;
            }
            return splitString[0];
        }

        /// <summary>
        /// Decodes exactly the first bytesCount bytes and keeps any NULs in them, unlike the
        /// overload above. bytesCount must not exceed bytes.Length, or Array.Copy throws.
        /// </summary>
        internal static string GetStringFromBytes(byte[] bytes, uint bytesCount)
        {
            byte[] cutBytes = new byte[bytesCount];
            Array.Copy(bytes, 0, cutBytes, 0, bytesCount);
            return System.Text.Encoding.Default.GetString(cutBytes);
        }

        /// <summary>
        /// Builds a range label in the current culture's short date pattern plus hours and minutes.
        /// With "M/d/yyyy", 5 March 08:00 to 09:30 gives "3/5/2024 08:00 - 09:30". When the end
        /// falls on another day, the end date is included: "3/5/2024 08:00 - 3/6/2024 09:30".
        /// </summary>
        internal static string GetSegmentItemText(DateTime startTime, DateTime endTime)
        {
            string strDatePattern = System.Globalization.DateTimeFormatInfo.CurrentInfo.ShortDatePattern;            
            if (startTime.Year < 2000 || endTime.Year < 2000)  //空白資料會存有barcode會導致出問題
            {
                // For years before 2000, every "yy" in the pattern is doubled, so that a
                // two-digit-year pattern prints the full year.
                strDatePattern = strDatePattern.Replace("yy", "yyyy");
            }
            string day = startTime.ToString(strDatePattern);            
            string stime = startTime.ToString(DT_FMT_TIME_SHORT);            
            string day2 = endTime.ToString(strDatePattern);            
            string etime = endTime.ToString(DT_FMT_TIME_SHORT);            
            // Only the calendar dates are compared, so a range that ends at 00:00 on the next day
            // still shows the end date.
            if (startTime.Date != endTime.Date)
            {
                etime = string.Format("{0} {1}", day2, etime);
            }            
            return string.Format("{0} {1} - {2}", day, stime, etime);
        }

        /// <summary>
        /// Labels one event segment with its start date and time, plus a suffix that depends on the
        /// event type. endTime is used only in the year check; it never appears in the text. Types
        /// not listed get no suffix.
        /// </summary>
        internal static string GetSegmentItemTextEx(DateTime startTime, DateTime endTime, uint evtType, uint evtExt, byte[] evtMsg)
        {
            string datePattern = System.Globalization.DateTimeFormatInfo.CurrentInfo.ShortDatePattern;            
            string strDateTimePattern = string.Format("{0} {1}", datePattern, DT_FMT_TIME);
            if (startTime.Year < 2000 || endTime.Year < 2000)  //空白資料會存有barcode會導致出問題
            {
                strDateTimePattern = strDateTimePattern.Replace("yy", "yyyy");
            }
            string strDateTime = string.Format("{0}", startTime.ToString(strDateTimePattern));
            switch (evtType)
            {
                case (uint)EvtKind.EVT_VLOSS:					// 視訊中斷
                case (uint)EvtKind.EVT_MOTION:					// 移動偵測
                case (uint)EvtKind.EVT_BLIND:					// 鏡頭遮蓋
                case (uint)EvtKind.EVT_META_MOTION:				// Meta 移動偵測
                    // The channel is zero-based: evtExt 0 appends " CH1" and evtExt 15 appends "
                    // CH16".
                    strDateTime += string.Format(" CH{0}", evtExt + 1);
                    break;
                case (uint)EvtKind.EVT_SPEED_OVER_UNDER:			// 設定時速改變
                    // 0 means over; any other value means under.
                    strDateTime += evtExt <= 0 ? " OVER" : " UNDER";
                    break;                
                case (uint)EvtKind.EVT_GPS:				        // GPS 訊號改變
                    // The cast to int makes values of 0x80000000 and above negative, so they count
                    // as " EXIT" along with 0.
                    strDateTime += (int)evtExt <= 0 ? " EXIT" : " ENTRY"; 
                    break;                
                case (uint)EvtKind.EVT_TXT0:					// 自訂簡訊字串
                case (uint)EvtKind.EVT_PERIOD:					// 定時簡訊字串
                    // Appends the event's text message up to its first NUL.
                    strDateTime += " " + Ui.Share.GetStringFromBytes(evtMsg);
                    break;
                case (uint)EvtKind.EVT_LPR:					// 車牌辨識 event
                    // Keeps only the text before the first carriage return; when there is none,
                    // the whole message is kept.
                    string[] splitLPR = Ui.Share.GetStringFromBytes(evtMsg).Split('\r'); //給監視端時會多塞一個\r    
                    strDateTime += " " + splitLPR[0];
                    break;
            }                
            return strDateTime;            
        }

        /// <summary>
        /// Passes MinDt as the start time, which makes the other overload return the bare label
        /// with no time prefix.
        /// </summary>
        internal static string GetEventItemText(uint evtType, uint extIn)
        {
            return GetEventItemText(evtType, extIn, MinDt);
        }
        /// <summary>
        /// Builds a short label for an event code, with "HH:mm:ss - " in front unless startTime is
        /// on MinDt's date. A panic at 14:05:09 gives "14:05:09 - PANIC". Unlisted event types give
        /// an empty label, or just the time prefix.
        /// </summary>
        internal static string GetEventItemText(uint evtType, uint extIn, DateTime startTime)
        {
            string str = string.Empty;
            switch (evtType)
            {
                case (uint)EvtKind.EVT_ALARM_IN: 		// Alarm-In
                case (uint)EvtKind.EVT_META_INPUT: 		// Meta Alarm-In
                    // An input number outside 0..7 falls back to the generic "INPUT".
                    if (extIn < MIN_ALARM_IN_NO || extIn > MAX_ALARM_IN_NO)
                    {
                        str = "INPUT";
                    }
                    else if (Ui.SDK.SDKShell._InputNameList != null &&
                             extIn < Ui.SDK.SDKShell._InputNameList.Count &&
                             Ui.SDK.SDKShell._InputNameList[(int)extIn] != string.Empty)
                    {
                        str = Ui.SDK.SDKShell._InputNameList[(int)extIn];
                    }
                    else
                    {
                        // This branch is taken when no custom name is set. extIn 2 shows as "INPUT
                        // 3".
                        str = "INPUT " + (extIn + 1);
                    }
                    break;
                case (uint)EvtKind.EVT_VLOSS:					// 視訊中斷
                    // Channel-based events accept 0..15 and show channels 1..16. Anything larger
                    // keeps only the event word.
                    if (extIn <  MIN_ALARM_IN_NO || extIn > MAX_CH - 1)
                    {
                        str = "VLOSS";
                    }
                    else
                    {
                        str = "CH" + (extIn + 1) + " VLOSS";
                    }
                    break;
                case (uint)EvtKind.EVT_MOTION:					// 移動偵測
                    if (extIn <  MIN_ALARM_IN_NO || extIn > MAX_CH - 1)
                    {
                        str = "MOTION";
                    }
                    else
                    {
                        str = "CH" + (extIn + 1) + " MOTION";
                    }
                    break;
                case (uint)EvtKind.EVT_META_MOTION:				// Meta 移動偵測
                    if (extIn <  MIN_ALARM_IN_NO || extIn > MAX_CH - 1)
                    {
                        str = "META MOTION";
                    }
                    else
                    {
                        str = "CH" + (extIn + 1) + " META MOTION";
                    }
                    break;
                case (uint)EvtKind.EVT_BLIND:					// 鏡頭遮蓋
                    if (extIn <  MIN_ALARM_IN_NO || extIn > MAX_CH - 1)
                    {
                        str = "BLIND";
                    }
                    else
                    {
                        str = "CH" + (extIn + 1) + " BLIND";
                    }
                    break;
                case (uint)EvtKind.EVT_PANIC:					// 按下 紅色 Panic 按鈕
                    str = "PANIC";
                    break;
                case (uint)EvtKind.EVT_SPEED:					// 設定時速改變
                    str = "SPEED";
                    break;                
                case (uint)EvtKind.EVT_GSENSOR: 			// 設定 G-Sensor
                case (uint)EvtKind.EVT_META_GSENSOR: 	// Meta G-Sensor
                    str = "ACCEL";
                    break;
                case (uint)EvtKind.EVT_GPS:				        // GPS 訊號改變
                    // 0 means leaving and any other value means entering, the same rule
                    // GetSegmentItemTextEx uses.
                    str = extIn <= 0 ? "EXIT" : "ENTRY";
                    break;
                case (uint)EvtKind.EVT_SPEED_OVER_UNDER: 	// Meta 超速
                    // These lines append to the still-empty str, so the label starts with a space:
                    // " SPEED OVER".
                    if (extIn <= 0)
                    {
                        str += " SPEED OVER";
                    }
                    else
                    {
                        str += " SPEED UNDER";
                    }     
                    break;                
                case (uint)EvtKind.EVT_IGN:
                    // 0 reports ignition on; any other value reports off.
                    str = extIn <= 0 ? "IGN ON" : "IGN OFF";
                    break;
                default: break;
            }

            // MinDt is midnight, so any time on 1 January 1970 counts as "no time" and returns the
            // label alone.
            if (startTime.Date == MinDt)
            {
                return str;
            }

            return string.Format("{0} - {1}", startTime.ToString("HH:mm:ss"), str);
        }

        /// <summary>
        /// Label for an alarm list entry. Enum.Parse takes any number, so a value with no
        /// AlarmEventType name gives an empty label.
        /// </summary>
        internal static string GetAlarmEventItemText(uint evtType, uint evtExt)
        {
            // The number is turned into its decimal text and parsed back, so this only relabels
            // the value as an AlarmEventType.
            AlarmEventType alarmType = (AlarmEventType)Enum.Parse(typeof(AlarmEventType), evtType.ToString());            
            string str = string.Empty;
            switch (alarmType)
            {
                case AlarmEventType.ALARM_IN: 		// Alarm-In
                case AlarmEventType.META_INPUT: 		// Meta Alarm-In
                    int index = (int)evtExt; 
                    // Offsets the input number by 20 so that inputs 0..7 select default labels
                    // 20..27. evtExt 3 becomes 23, which is "RIGHT TURN". A configured name in
                    // _InputNameList always wins over these defaults.
                    uint ExtInputIndex = evtExt + 20;
                    if (Ui.SDK.SDKShell._InputNameList != null &&
                        evtExt < Ui.SDK.SDKShell._InputNameList.Count &&
                        Ui.SDK.SDKShell._InputNameList[index] != string.Empty)
                    {
                        str = Ui.SDK.SDKShell._InputNameList[index];
                    }
                    else
                    {
                        // Inputs above 7 that have no configured name match no case and stay
                        // empty.
                        switch (ExtInputIndex)
                        {
                            case 20:
                                str = "RED WARN";
                                break;
                            case 21:
                                str = "YEL WAN";
                                break;
                            case 22:
                                str = "LEFT TRUN";
                                break;
                            case 23:
                                str = "RIGHT TURN";
                                break;
                            case 24:
                                str = "STOP ARM";
                                break;
                            case 25:
                                str = "BRAKES";
                                break;
                            case 26:
                                str = "FRONT DOOR";
                                break;
                            case 27:
                                str = "REAR DOOR";
                                break;
                        }
                    }
                    break;
                case AlarmEventType.VLOSS:					// 視訊中斷
                    str ="VLOSS";
                    break;
                case AlarmEventType.MOTION:					// 移動偵測
                    str = "MOTION";
                    break;
                case AlarmEventType.BLIND:					// 鏡頭遮蓋
                    str = "BLIND";
                    break;
                case AlarmEventType.PANIC:					// 按下 紅色 Panic 按鈕
                    str = "PANIC";
                    break;
                case AlarmEventType.HIGH_SPEED:					// 設定時速改變
                case AlarmEventType.META_SPEED: 		// Meta 速度 event
                    str = "SPEED";
                    break;
                case AlarmEventType.G_SENSOR:					// 設定 G-Sensor
                case AlarmEventType.META_G_SENSOR: 	// Meta G-Sensor
                    str = "ACCELEROMETER";
                    break;
                case AlarmEventType.META_GPS: 				// Meta GPS event
                    str = STR_TITLE_GPS;
                    break;
                case AlarmEventType.META_IGN: 			// Meta IGN ON/OFF
                    // The signed cast treats 0 and values of 0x80000000 and above as ignition on.
                    str = (int)evtExt <= 0 ? "IGN ON" : "IGN OFF";
                    break;
                case AlarmEventType.META_TEXTA: 		// Meta 自訂簡訊字串 A
                    str = "TEXT";
                    break;
                case AlarmEventType.META_TEXTB: 		// Meta 自訂簡訊字串 B
                    str = "TEXT B";
                    break;
                case AlarmEventType.META_PERIOD: 		// Meta 定時簡訊字串
                    str = "PERIOD";
                    break;
                case AlarmEventType.META_LOG: 			// Meta LOG
                    str = "LOG";
                    break;
                case AlarmEventType.META_MOTION: 	// Meta 移動偵測
                    str = "META MOTION";
                    break;
                default: break;
            }

            return str;
        }     

        /// <summary>
        /// Turns a resolution code into its display name. PAL and NTSC variants of each CIF size
        /// share a label, and 4CIF is shown as "D1". An unknown code gives an empty string.
        /// </summary>
        public static string GetResolutionText(uint resolutionType)
        {
           	string retValue = string.Empty;
            switch (resolutionType)
            {
                case (int)ResolutionType.SYNC_RES_UNKNOW:
                    retValue = STR_RESOLUTION_UNKNOWN;
                    break;
                case (int)ResolutionType.SYNC_RES_4CIF_P:
                case (int)ResolutionType.SYNC_RES_4CIF_N:
                    retValue = STR_RESOLUTION_D1;
                    break;
                case (int)ResolutionType.SYNC_RES_2CIF_P:
                case (int)ResolutionType.SYNC_RES_2CIF_N:
                    retValue = STR_RESOLUTION_2CIF;
                    break;
                case (int)ResolutionType.SYNC_RES_CIF_P:
                case (int)ResolutionType.SYNC_RES_CIF_N:
                    retValue = STR_RESOLUTION_CIF;
                    break;
                case (int)ResolutionType.SYNC_RES_QCIF_P:
                case (int)ResolutionType.SYNC_RES_QCIF_N:
                    retValue = STR_RESOLUTION_QCIF;
                    break;
                case (int)ResolutionType.SYNC_RES_VGA:
                    retValue = STR_RESOLUTION_VGA;
                    break;
                case (int)ResolutionType.SYNC_RES_XGA:
                    retValue = STR_RESOLUTION_XGA;
                    break;
                case (int)ResolutionType.SYNC_RES_HD720:
                    retValue = STR_RESOLUTION_HD720;
                    break;
                case (int)ResolutionType.SYNC_RES_SXGA:
                    retValue = STR_RESOLUTION_SXGA;
                    break;
                case (int)ResolutionType.SYNC_RES_HD1080:
                    retValue = STR_RESOLUTION_HD1080;
                    break;
                case (int)ResolutionType.SYNC_RES_MAX:
                    retValue = STR_RESOLUTION_MAX;
                    break;
            }
            return retValue;
        }

        /// <summary>
        /// Colour for a diskmap record status. Event and motion recordings share the same red.
        /// Unmatched values stay transparent. A new brush is created on each call.
        /// </summary>
        public static Brush GetRecordStatusBrush(uint recordStatusType)
        {
            Brush color = Brushes.Transparent;
            switch (recordStatusType)
            {
                case (uint)RECORD_STATUS_T_P2.RECORD_STATUS_PADDING_SPACE:
                    color =  new SolidColorBrush(Color.FromRgb(96, 187, 70)); // CMS use
                    break;

                case (uint)RECORD_STATUS_T_P2.RECORD_STATUS_EVENT:
                    color =  new SolidColorBrush(Color.FromRgb(240, 79, 49)); // CMS use
                    break;

                case (uint)RECORD_STATUS_T_P2.RECORD_STATUS_MOTION:
                    color =  new SolidColorBrush(Color.FromRgb(240, 79, 49)); // CMS use
                    break;

                case (uint)RECORD_STATUS_T_P2.RECORD_STATUS_FILLER:
                    // Brushes.Blue is the shared frozen WPF brush, while the other cases create
                    // new brushes that callers can change.
                    color =  Brushes.Blue; // CMS use
                    break;
            }
            return color;
        }

        /// <summary>
        /// Reduces an event to the colour category that GetEventBrush looks up. Event types not
        /// listed give NONE.
        /// </summary>
        private static BrushConfigureType ConvertToColorConfigType(bool isAlarm, uint evtType, uint extType)
        {
            BrushConfigureType colorType = BrushConfigureType.NONE;
            switch (evtType)
            {
                case (uint)EvtKind.EVT_META_INPUT:
                    // A meta input 0..7 maps to ALARM_EVENT_RW plus its number, so input 2 becomes
                    // ALARM_EVENT_RW + 2. Numbers outside that range give NONE.
                    if (extType < MIN_ALARM_IN_NO || extType > MAX_ALARM_IN_NO)
                        colorType = BrushConfigureType.NONE;
                    else
                        colorType = (BrushConfigureType)((uint)BrushConfigureType.ALARM_EVENT_RW + extType);
                    break;
                case (uint)EvtKind.EVT_ALARM_IN:
                case (uint)EvtKind.EVT_VLOSS:
                case (uint)EvtKind.EVT_MOTION:
                case (uint)EvtKind.EVT_BLIND:
                case (uint)EvtKind.EVT_META_MOTION:
                    colorType = BrushConfigureType.ALARMS;
                    break;
                case (uint)EvtKind.EVT_PANIC:
                    // A panic is coloured as an alarm only when it comes from the alarm list;
                    // otherwise it gets its own panic colour.
                    if (isAlarm)
                        colorType = BrushConfigureType.ALARMS;
                    else
                        colorType = BrushConfigureType.EVENT_PANIC;
                    break;
                case (uint)EvtKind.EVT_SPEED:
                    colorType = BrushConfigureType.ALARMS;
                    break;
                case (uint)EvtKind.EVT_GSENSOR:
                    colorType = BrushConfigureType.ALARMS;
                    break;

                case (uint)EvtKind.EVT_GPS:
                    colorType = BrushConfigureType.EVENT_GPS;
                    break;
                case (uint)EvtKind.EVT_META_GSENSOR:
                    colorType = BrushConfigureType.EVENT_G_SENSOR;
                    break;
                case (uint)EvtKind.EVT_SPEED_OVER_UNDER:
                case (uint)EvtKind.EVT_META_OVER_UNDER:
                    colorType = BrushConfigureType.EVENT_SPEED;
                    break;
                case (uint)EvtKind.EVT_IGN:
                    colorType = BrushConfigureType.EVENT_IGN;
                    break;
                case (uint)EvtKind.EVT_TXT0:
                case (uint)EvtKind.EVT_PERIOD:
                case (uint)EvtKind.EVT_LPR:
                    colorType = BrushConfigureType.EVENT_TEXT;
                    break;
            }
            return colorType;
        }
        /// <summary>
        /// Built-in colour for each category. It is used only when BrushConfigure.AllEventBrush has
        /// no entry for that category.
        /// </summary>
        public static Brush GetEventPredefineBrush(BrushConfigureType configureTpe)
        {
            Brush color = Brushes.Transparent;
            switch ((uint)configureTpe)
            {
                case (uint)BrushConfigureType.ALARM_EVENT_RW:
                case (uint)BrushConfigureType.ALARM_EVENT_YW:
                case (uint)BrushConfigureType.ALARM_EVENT_LT:
                case (uint)BrushConfigureType.ALARM_EVENT_RT:
                case (uint)BrushConfigureType.ALARM_EVENT_SA:
                case (uint)BrushConfigureType.ALARM_EVENT_BK:
                case (uint)BrushConfigureType.ALARM_EVENT_FD:
                case (uint)BrushConfigureType.ALARM_EVENT_RD:
                case (uint)BrushConfigureType.EVENT_IGN:
                    // The eight input categories and ignition share one red-orange. A new brush is
                    // created on every call.
                    color = new SolidColorBrush(Color.FromRgb(240, 79, 49));
                    break;
                case (uint)BrushConfigureType.ALARMS:
                    color = Brushes.Red;
                    break;
                case (uint)BrushConfigureType.EVENT_SPEED:
                    color = Brushes.Navy;
                    break;
                case (uint)BrushConfigureType.EVENT_GPS:
                    color = Brushes.Coral;
                    break;
                case (uint)BrushConfigureType.EVENT_G_SENSOR:
                    color = Brushes.Gold;
                    break;
                case (uint)BrushConfigureType.EVENT_PANIC:
                    color = Brushes.Yellow;
                    break;
                case (uint)BrushConfigureType.EVENT_TEXT:
                    color = Brushes.Teal;
                    break;
            }
            return color;
        }
        public static Brush GetEventBrush(bool isAlarm, uint evtType, uint extType)
        {
            BrushConfigureType colorType = ConvertToColorConfigType(isAlarm, evtType, extType);
            return GetEventBrush(colorType);
        }

        /// <summary>
        /// A configured brush in BrushConfigure.AllEventBrush overrides the built-in one. Any
        /// category missing there, NONE included, falls back to GetEventPredefineBrush, which
        /// returns Transparent for categories it does not list.
        /// </summary>
        public static Brush GetEventBrush(BrushConfigureType type)
        {
            if (!BrushConfigure.AllEventBrush.ContainsKey(type))
            {
                return GetEventPredefineBrush(type);
            }
            return BrushConfigure.AllEventBrush[type];
        }
        
        /// <summary>
        /// Picks a device's colour from an eight-entry palette by its DVR colour index. Devices
        /// that are not DVRs, and null devices, get White.
        /// </summary>
        public static SolidColorBrush GetDeviceBrush(Device device)
        {
            SolidColorBrush deviceColor = Brushes.White;
            if (device == null || device.Type != DeviceType.DEVICE_DVR || 
                device.Dvr == null)
            {
                return deviceColor;
            }
            // The list is rebuilt on every call, but its entries are the shared static brushes.
            // The order matches the input line colours in GetChartLineBrush.
            List<SolidColorBrush> lstAvailableColor = new List<SolidColorBrush>();
            lstAvailableColor.Add(Brushes.Red);
            lstAvailableColor.Add(Brushes.Magenta);
            lstAvailableColor.Add(Brushes.Orange);
            lstAvailableColor.Add(Brushes.Yellow);
            lstAvailableColor.Add(Brushes.Green);
            lstAvailableColor.Add(Brushes.Cyan);
            lstAvailableColor.Add(Brushes.Blue);
            lstAvailableColor.Add(Brushes.Purple);
            // The index is clamped into the palette. Negative gives Red, 2 gives Orange, and 10
            // gives Purple, the last entry.
            if (device.Dvr.ColorIndex < 0)
            {
                return lstAvailableColor[0];
            }
            else if (device.Dvr.ColorIndex < lstAvailableColor.Count)
            {
                return lstAvailableColor[device.Dvr.ColorIndex];
            }
            else
            {
                return lstAvailableColor[lstAvailableColor.Count - 1];
            }
        }

        /// <summary>
        /// Collects the child file paths whose index date falls on a day from the start time's
        /// through the end time's.
        /// </summary>
        public static List<string> GetMultiFileDeviceValidFileList(Device vDevice, DateTime startTime, DateTime endTime)
        {
            if (vDevice == null || vDevice.Type != DeviceType.DEVICE_MULTI_FILE || 
                vDevice.MultiFile == null || vDevice.MultiFile.DicMultiFileChildList == null)
            {
                return new List<string>();
            }
            List<string> lstFilePath = new List<string>();
            SortedDictionary<DateTime, Dictionary<string, MultiFileChild>> dicFileIndex = vDevice.MultiFile.DicMultiFileChildList;
            // Only dates are compared, so a range from 23:00 on the 5th to 01:00 on the 6th takes
            // every key on both days. The keys are sorted, so paths come out in date order. A
            // start date later than the end date gives an empty list.
            foreach (DateTime key in dicFileIndex.Keys)
            {
                if (key.Date >= startTime.Date &&
                    key.Date <= endTime.Date)
                {
                    Dictionary<string, MultiFileChild> fileList = dicFileIndex[key];
                    // Every file path under a matching date is added. A path stored under two
                    // dates appears twice.
                    lstFilePath.AddRange(fileList.Keys);
                }
            }
            return lstFilePath;
        }


        /// <summary>
        /// Wraps a file path in a Device whose file name is the path's last part without its
        /// extension, so "C:\v\clip.bwv" gives "clip". If the name cannot be taken from the path,
        /// the result is null and callers must check for it.
        /// </summary>
        public static Device CreateLocalFileDevice(string filePath)
        {
            LocalFile file = new LocalFile();
            file.Path = filePath;
            try
            {
                file.FileName = System.IO.Path.GetFileNameWithoutExtension(filePath);   
            }
            catch
            {
                // Path is already set when this happens, but the unfinished LocalFile is dropped.
                return null;
            }
            return new Device(file);
        }

        /// <summary>
        /// Returns the chart heading for a graph type, or an empty string for a type not listed.
        /// </summary>
        public static string GetChartTitle(GraphType graphType)
        {
            string strChartTitle = string.Empty;
            switch (graphType)
            {
                case GraphType.Inputs:
                    strChartTitle = STR_INPUTS;
                    break;
                case GraphType.Accel:
                    strChartTitle = STR_ACCEL;
                    break;
                case GraphType.Speed:
                    strChartTitle =STR_SPEED;
                    break;
                case GraphType.SysVolt:
                    strChartTitle = STR_SYS_VOLT;
                    break;
                case GraphType.Temperature:
                    strChartTitle = STR_TEMPERATURE;
                    break;
            }
            return strChartTitle;
        }

        /// <summary>
        /// The input legends are the InputsType member names themselves, such as "IGN". Speed and
        /// voltage use the GraphType names "Speed" and "SysVolt". Unmatched pairs give an empty
        /// string.
        /// </summary>
        public static string GetChartLegendText(int graphType, int extType)
        {
            string strlegendText = string.Empty;
            switch (graphType)
            {
                case (int)GraphType.Inputs:
                    switch (extType)
                    {
                        case (int)InputsType.IGN:
                            strlegendText = InputsType.IGN.ToString();
                            break;
                        case (int)InputsType.PANIC:
                            strlegendText = InputsType.PANIC.ToString();
                            break;
                        case (int)InputsType.RW:
                            strlegendText = InputsType.RW.ToString();
                            break;
                        case (int)InputsType.YW:
                            strlegendText = InputsType.YW.ToString();
                            break;
                        case (int)InputsType.LT:
                            strlegendText = InputsType.LT.ToString();
                            break;
                        case (int)InputsType.RT:
                            strlegendText = InputsType.RT.ToString();
                            break;
                        case (int)InputsType.SA:
                            strlegendText = InputsType.SA.ToString();
                            break;
                        case (int)InputsType.BK:
                            strlegendText = InputsType.BK.ToString();
                            break;
                        case (int)InputsType.FD:
                            strlegendText = InputsType.FD.ToString();
                            break;
                        case (int)InputsType.RD:
                            strlegendText = InputsType.RD.ToString();
                            break;
                    }
                    break;

                case (int)GraphType.Accel:
                    switch (extType)
                    {
                        case (int)AccelType.X:
                            strlegendText = LEGEND_ACCEL_X;
                            break;
                        case (int)AccelType.Y:
                            strlegendText = LEGEND_ACCEL_Y;
                            break;
                        case (int)AccelType.Z:
                            strlegendText = LEGEND_ACCEL_Z;
                            break;
                    }
                    break;
                case (int)GraphType.Speed:
                    strlegendText = GraphType.Speed.ToString();
                    break;
                case (int)GraphType.SysVolt:
                    strlegendText = GraphType.SysVolt.ToString();
                    break;
                case (int)GraphType.Temperature:
                    switch (extType)
                    {
                        case (int)TemperatureType.System:
                            strlegendText = LEGEND_TEMP_SYSTEM;
                            break;
                        case (int)TemperatureType.HDD:
                            strlegendText = LEGEND_TEMP_HDD;
                            break;
                    }
                    break;
            }
            return strlegendText;
        }

        /// <summary>
        /// Line colour for a chart series. Any type or sub-type not listed stays Black.
        /// </summary>
        public static Brush GetChartLineBrush(int graphType, int extType)
        {
            Brush strlineColor= Brushes.Black;
            switch (graphType)
            {
                case (int)GraphType.Inputs:
                    switch (extType)
                    {
                        case (int)InputsType.IGN:
                            strlineColor = Brushes.Lime;
                            break;
                        case (int)InputsType.PANIC:
                            strlineColor = Brushes.DeepPink;
                            break;
                        case (int)InputsType.RW:
                            strlineColor = Brushes.Red;
                            break;
                        case (int)InputsType.YW:
                            strlineColor = Brushes.Magenta;
                            break;
                        case (int)InputsType.LT:
                            strlineColor = Brushes.Orange;
                            break;
                        case (int)InputsType.RT:
                            strlineColor = Brushes.Yellow;
                            break;
                        case (int)InputsType.SA:
                            strlineColor = Brushes.Green;
                            break;
                        case (int)InputsType.BK:
                            strlineColor = Brushes.Cyan;
                            break;
                        case (int)InputsType.FD:
                            strlineColor = Brushes.Blue;
                            break;
                        case (int)InputsType.RD:
                            strlineColor = Brushes.Purple;
                            break;
                    }
                    break;

                case (int)GraphType.Accel:
                    switch (extType)
                    {
                        case (int)AccelType.X:
                            strlineColor = Brushes.Red;
                            break;
                        case (int)AccelType.Y:
                            strlineColor = Brushes.Yellow;
                            break;
                        case (int)AccelType.Z:
                            strlineColor = Brushes.Blue;
                            break;
                    }
                    break;
                case (int)GraphType.Speed:
                    strlineColor = Brushes.Magenta;
                    break;
                case (int)GraphType.SysVolt:
                    strlineColor = Brushes.Orange;
                    break;
                case (int)GraphType.Temperature:
                    switch (extType)
                    {
                        case (int)TemperatureType.System:
                            strlineColor = Brushes.Green;
                            break;
                        case (int)TemperatureType.HDD:
                            strlineColor = Brushes.Yellow;
                            break;
                    }
                    break;
            }
            return strlineColor;
        }

        /// <summary>
        /// Saves the GDI+ image into memory as PNG, then decodes it with WPF and returns the first
        /// frame. Decode errors give null. Errors from image.Save are not caught and reach the
        /// caller.
        /// </summary>
        private static ImageSource CreatePngImageSource(System.Drawing.Image image)
        {
            if (image == null)
            {
                return null;
            }
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            try
            {
                PngBitmapDecoder dec = new PngBitmapDecoder(ms, BitmapCreateOptions.None, BitmapCacheOption.Default);
                return dec.Frames[0];
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Sizes the control to the source image's pixel width and height. If decoding failed, the
        /// control is still returned, with a null Source.
        /// </summary>
        public static System.Windows.Controls.Image CreatePngImage(System.Drawing.Image image)
        {
            if (image == null)
            {
                return null;
            }
            return new Image()
            {
                Source = CreatePngImageSource(image),
                Width = image.Width,
                Height = image.Height
            };
        }

        /// <summary>
        /// Saves the icon in ICO format and returns only its first frame. No errors are caught
        /// here.
        /// </summary>
        public static ImageSource CreateIconSource(System.Drawing.Icon icon)
        {
            if (icon == null)
            {
                return null;
            }
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            icon.Save(ms);
            IconBitmapDecoder dec = new IconBitmapDecoder(ms, BitmapCreateOptions.None, BitmapCacheOption.Default);
            return dec.Frames[0];
        }

        #region file
        /// <summary>
        /// Any type not listed gets ".avi".
        /// </summary>
        public static string GetConvertExtension(ConvertType convertType)
        {
            switch (convertType)
            {
                case ConvertType.AVI:
                    return ".avi";
                case ConvertType.MP4:
                    return ".mp4";
                case ConvertType.XML:
                    return ".xml";
                default:
                    return ".avi";
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive and needs the leading dot. ".MP4" and "mp4" both
        /// give AVI.
        /// </summary>
        public static ConvertType GetConvertType(string extension)
        {
            switch (extension)
            {
                case ".avi":
                    return ConvertType.AVI;
                case ".mp4":
                    return ConvertType.MP4;
                case ".xml":
                    return ConvertType.XML;
                default:
                    return ConvertType.AVI;
            }
        }

        /// <summary>
        /// Any conversion type not listed maps to the AVI media type.
        /// </summary>
        public static MediaType GetMediaType(ConvertType convertType)
        {
            switch (convertType)
            {   
                case ConvertType.AVI:
                    return MediaType.MEDIA_AVI;
                case ConvertType.MP4:
                    return MediaType.MEDIA_MP4;
                case ConvertType.XML:
                    return MediaType.MEDIA_XML;
                default:
                    return MediaType.MEDIA_AVI;
            }
        }
        #endregion

        public static bool IsWin7OrVista()
        {
            // Any version with a major number of 6 or more passes, not only the two in the method
            // name.
            return Environment.OSVersion.Version.Major > 5; // NT 6 is after Win XP
        }
        public static bool IsCheckComponentOk()
        {
            // Returns false only on NT 6 or later when a file named d3d9.dll sits in the
            // application's base directory. In every other case it returns true.
            string strCurrentPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, STR_D3D9);
            return !(Share.IsWin7OrVista() && File.Exists(strCurrentPath));
        }
        public static string GetTempPath()
        {
            string tempPath = string.Empty;
            string[] temp=    Path.GetTempPath().Split('\\');
            foreach (string item in temp)
            {
                if(item.Equals(System.Environment.UserName))
                {
                    tempPath = Path.Combine(tempPath + "\\", item + @"\AppData\Roaming\VALRADOR\");
                    break;
                }
                tempPath = Path.Combine(tempPath + "\\",item);
            }
            return tempPath;
        }
        /// <summary>
        /// Whole seconds since MinDt, with fractions dropped, so 2 January 1970 00:00:00 gives
        /// 86400. Only dates up to 19 January 2038 03:14:07 fit in the int result. Earlier dates
        /// than MinDt give negative values.
        /// </summary>
        public static int ConvertToTimeStamp(DateTime dt)
        {
            return (int)dt.Subtract(MinDt).TotalSeconds;
        }
        /// <summary>
        /// Inverse of ConvertToTimeStamp: 86400 gives 2 January 1970 00:00:00. The seconds are
        /// added to MinDt as they are, with no time-zone conversion.
        /// </summary>
        public static DateTime ConvertToDateTime(double timeStamp)
        {
            return MinDt.AddSeconds(timeStamp);
        }
        #endregion       
    }
}
