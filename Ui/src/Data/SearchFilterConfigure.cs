/*
 * Holds one set of search criteria for a device's recorded metadata and turns it into the two
 * forms a metadata search takes: a uint bit mask of the active categories (GetMetaSearchMask) and
 * an SDK.META_SEARCH_T value carrying the per-category details (GetMetaSearchStruct). Callers fill
 * the properties first and then read either result. Neither method changes the object, so both can
 * be called repeatedly and in any order. Configurations can be kept in the static
 * AllSearchFilterConfigure table, grouped first by device type and then by a string key.
 */
using System;
using System.Collections.Generic;
using DataLayer.Entities;

namespace Ui.Data
{
    public class SearchFilterConfigure
    {
        #region Const

        /// <summary>
        /// Each of these strings except SearchGpsLocationName spells the name of a property of this
        /// class. Being const, their values are copied into calling code at compile time, so
        /// renaming a property leaves them unchanged.
        /// </summary>
        public const string TypeName = @"Type";
        public const string KeyName = @"Key";
        public const string FilterAlarmMaskName = @"FilterAlarmMask";
        public const string SearchInputsMaskName = @"SearchInputsMask";
        public const string SearchIgnMaskName = @"SearchIgnMask";
        public const string SearchPanicMaskName = @"SearchPanicMask";
        public const string IsSearchSpeedOverName = @"IsSearchSpeedOver";
        public const string SearchSpeedOverValueName = @"SearchSpeedOverValue";
        public const string IsSearchSpeedUnderName = @"IsSearchSpeedUnder";
        public const string SearchSpeedUnderValueName = @"SearchSpeedUnderValue";
        public const string IsSearchGSensorXName = @"IsSearchGSensorX";
        public const string SearchGSensorXValueName = @"SearchGSensorXValue";
        public const string IsSearchGSensorYName = @"IsSearchGSensorY";
        public const string SearchGSensorYValueName = @"SearchGSensorYValue";
        public const string IsSearchGSensorZName = @"IsSearchGSensorZ";
        public const string SearchGSensorZValueName = @"SearchGSensorZValue";
        public const string IsSearchTextName = @"IsSearchText";
        public const string SearchTextTagValueName = @"SearchTextTagValue";
        public const string SearchTextMessageValueName = @"SearchTextMessageValue";
        public const string IsSearchLogName = @"IsSearchLog";
        public const string IsSearchGpsEntryName = @"IsSearchGpsEntry";
        public const string IsSearchGpsExitName = @"IsSearchGpsExit";
        public const string SearchGpsLocationName = @"SearchGpsLocation";
        public const string IsSearchMetaMotionName = @"IsSearchMetaMotion";

        #endregion Const

        #region BasicSetting

        /// <summary>
        /// Backing store for the shared table; it stays null until the getter first runs.
        /// </summary>
        private static Dictionary<SDK.DeviceType, Dictionary<string, SearchFilterConfigure>>
            _AllSearchFilterConfigure;

        /// <summary>
        /// The getter creates an empty table on first access, so it never returns null. Assigning
        /// null through the setter only makes the next read start a fresh empty table. The outer
        /// key is the device type and the inner key is a string.
        /// </summary>
        public static Dictionary<SDK.DeviceType, Dictionary<string, SearchFilterConfigure>> AllSearchFilterConfigure
        {
            get
            {
                if (_AllSearchFilterConfigure == null)
                {
                    _AllSearchFilterConfigure = new Dictionary<SDK.DeviceType, Dictionary<string, SearchFilterConfigure>>();
                }
                return _AllSearchFilterConfigure;
            }
            set
            {
                _AllSearchFilterConfigure = value;
            }
        }

        private SDK.DeviceType _Type;

        public SDK.DeviceType Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        private string _Key;

        public string Key
        {
            get { return _Key; }
            set { _Key = value; }
        }

        private DateTime _StartTime;
        public DateTime StartTime
        {
            get { return _StartTime; }
            set { _StartTime = value; }
        }

        private DateTime _EndTime;

        public DateTime EndTime
        {
            get { return _EndTime; }
            set { _EndTime = value; }
        }

        #endregion BasicSetting

        #region Filter

        /// <summary>
        /// Alarm filter bits, of which IsFilterPanic reads bit 4.
        /// </summary>
        private uint _FilterAlarmMask = 0;

        public uint FilterAlarmMask
        {
            get
            {
                return _FilterAlarmMask;
            }
            set
            {
                _FilterAlarmMask = value;
            }
        }

        /// <summary>
        /// True when bit 4 (value 0x10) of FilterAlarmMask is set. A mask of 0x13 shifts to 0x1,
        /// and 0x1 &amp; 0x01 is 1, so the result is true; a mask of 0x0F gives false.
        /// </summary>
        public bool IsFilterPanic
        {
            get
            {
                return Convert.ToBoolean((_FilterAlarmMask >> 4) & 0x01);
            }
        }

        #endregion Filter

        #region Search

        #region Input

        /// <summary>
        /// Selection bits copied unchanged into META_SEARCH_T.input; any nonzero value also turns
        /// on 0x2000 in GetMetaSearchMask.
        /// </summary>
        private byte _SearchInputsMask = 0;

        public byte SearchInputsMask
        {
            get
            {
                return _SearchInputsMask;
            }
            set
            {
                _SearchInputsMask = value;
            }
        }

        /// <summary>
        /// Selection bits copied unchanged into META_SEARCH_T.ign; any nonzero value also turns on
        /// 0x4000 in GetMetaSearchMask.
        /// </summary>
        private byte _SearchIgnMask = 0;

        public byte SearchIgnMask
        {
            get
            {
                return _SearchIgnMask;
            }
            set
            {
                _SearchIgnMask = value;
            }
        }
		 
        private byte _SearchPanicMask = 0;

        public byte SearchPanicMask
        {
            get
            {
                return _SearchPanicMask;
            }
            set
            {
                _SearchPanicMask = value;
            }
        }
        #endregion Input

		#region MetaMotion

        /// <summary>
        /// Feeds only GetMetaSearchMask, where it sets 0x80; GetMetaSearchStruct fills no field
        /// from it.
        /// </summary>
        private bool _IsSearchMetaMotion;

        public bool IsSearchMetaMotion
        {
            get
            {
                return _IsSearchMetaMotion;
            }
            set
            {
                _IsSearchMetaMotion = value;
            }
        }

		#endregion MetaMotion

        #region Speed

        /// <summary>
        /// The over and under flags each become one bit of META_SEARCH_T.speed, and either one sets
        /// 0x400 in GetMetaSearchMask.
        /// </summary>
        private bool _IsSearchSpeedOver;

        public bool IsSearchSpeedOver
        {
            get
            {
                return _IsSearchSpeedOver;
            }
            set
            {
                _IsSearchSpeedOver = value;
            }
        }

        /// <summary>
        /// Sent as speed_over only while IsSearchSpeedOver is true, and cast to ushort on the way,
        /// which drops any fraction.
        /// </summary>
        private decimal _SearchSpeedOverValue;

        public decimal SearchSpeedOverValue
        {
            get
            {
                return _SearchSpeedOverValue;
            }
            set
            {
                _SearchSpeedOverValue = value;
            }
        }

        private bool _IsSearchSpeedUnder;

        public bool IsSearchSpeedUnder
        {
            get
            {
                return _IsSearchSpeedUnder;
            }
            set
            {
                _IsSearchSpeedUnder = value;
            }
        }

        private decimal _SearchSpeedUnderValue;

        public decimal SearchSpeedUnderValue
        {
            get
            {
                return _SearchSpeedUnderValue;
            }
            set
            {
                _SearchSpeedUnderValue = value;
            }
        }

        #endregion Speed

        #region G-Sensor

        /// <summary>
        /// The three axis flags become bits 0 (X), 1 (Y) and 2 (Z) of META_SEARCH_T.g_sensor; any
        /// one of them sets 0x200 in GetMetaSearchMask.
        /// </summary>
        private bool _IsSearchGSensorX;

        public bool IsSearchGSensorX
        {
            get
            {
                return _IsSearchGSensorX;
            }
            set
            {
                _IsSearchGSensorX = value;
            }
        }

        /// <summary>
        /// GetMetaSearchStruct splits this signed value into a direction, a whole part and a
        /// fraction in 1/256 steps. Its magnitude must stay below 256 to fit the byte fields.
        /// </summary>
        private decimal _SearchGSensorXValue;

        public decimal SearchGSensorXValue
        {
            get
            {
                return _SearchGSensorXValue;
            }
            set
            {
                _SearchGSensorXValue = value;
            }
        }

        private bool _IsSearchGSensorY;

        public bool IsSearchGSensorY
        {
            get
            {
                return _IsSearchGSensorY;
            }
            set
            {
                _IsSearchGSensorY = value;
            }
        }

        private decimal _SearchGSensorYValue;

        public decimal SearchGSensorYValue
        {
            get
            {
                return _SearchGSensorYValue;
            }
            set
            {
                _SearchGSensorYValue = value;
            }
        }

        private bool _IsSearchGSensorZ;

        public bool IsSearchGSensorZ
        {
            get
            {
                return _IsSearchGSensorZ;
            }
            set
            {
                _IsSearchGSensorZ = value;
            }
        }

        private decimal _SearchGSensorZValue;

        public decimal SearchGSensorZValue
        {
            get
            {
                return _SearchGSensorZValue;
            }
            set
            {
                _SearchGSensorZValue = value;
            }
        }
        #endregion G-Sensor

        #region Text

        /// <summary>
        /// Sets 0x1800, which is the two bits 0x800 and 0x1000, in GetMetaSearchMask.
        /// </summary>
        private bool _IsSearchText;

        public bool IsSearchText
        {
            get
            {
                return _IsSearchText;
            }
            set
            {
                _IsSearchText = value;
            }
        }

        private string _SearchTextTagValue;

        public string SearchTextTagValue
        {
            get
            {
                return _SearchTextTagValue;
            }
            set
            {
                _SearchTextTagValue = value;
            }
        }

        private string _SearchTextMessageValue;

        public string SearchTextMessageValue
        {
            get
            {
                return _SearchTextMessageValue;
            }
            set
            {
                _SearchTextMessageValue = value;
            }
        }

        #endregion Text

        #region LOG

        /// <summary>
        /// Feeds only GetMetaSearchMask, where it sets 0x10000.
        /// </summary>
        private bool _IsSearchLog;

        public bool IsSearchLog
        {
            get
            {
                return _IsSearchLog;
            }
            set
            {
                _IsSearchLog = value;
            }
        }

        #endregion LOG

        #region GPS

        /// <summary>
        /// The entry and exit flags become bits 1 and 0 of META_SEARCH_T.gps_inout. Either one sets
        /// 0x100 in the mask and allows the first rectangle of SearchGpsDetailList to be copied.
        /// </summary>
        private bool _IsSearchGpsEntry;

        public bool IsSearchGpsEntry
        {
            get
            {
                return _IsSearchGpsEntry;
            }
            set
            {
                _IsSearchGpsEntry = value;
            }
        }

        private bool _IsSearchGpsExit;

        public bool IsSearchGpsExit
        {
            get
            {
                return _IsSearchGpsExit;
            }
            set
            {
                _IsSearchGpsExit = value;
            }
        }

        private List<String> _SearchGpsList;

        public List<String> SearchGpsList
        {
            get
            {
                return _SearchGpsList;
            }
            set
            {
                _SearchGpsList = value;
            }
        }

        /// <summary>
        /// GetMetaSearchStruct uses only element 0. A null or empty list leaves the GPS coordinate
        /// fields unassigned.
        /// </summary>
        private List<GpsRect> _SearchGpsDetailList;

        public List<GpsRect> SearchGpsDetailList
        {
            get
            {
                return _SearchGpsDetailList;
            }
            set
            {
                _SearchGpsDetailList = value;
            }
        }

        #endregion GPS

        #region GetBitMask
        /// <summary>
        /// Builds the category mask by adding one constant per active category. The constants share
        /// no bits, so adding them gives the same result as OR. With nonzero inputs plus speed-over
        /// the result is 0x2000 + 0x400 = 0x2400, and turning on text as well makes it 0x3C00. With
        /// all flags false and both masks zero the result is 0.
        /// </summary>
        public uint GetMetaSearchMask()
        {
            uint MetaMask = 0;

            if (_SearchInputsMask > 0)
            {
                MetaMask += 0x2000;//Inputs
            }

            if (_SearchIgnMask > 0)
            {
                MetaMask += 0x4000;//IGN
            }

            if (_IsSearchSpeedOver || _IsSearchSpeedUnder)
            {
                MetaMask += 0x400;//Speed
            }

            if (_IsSearchGSensorX || _IsSearchGSensorY || _IsSearchGSensorZ)
            {
                MetaMask += 0x200;//G-Sensor
            }

            if (_IsSearchText)
            {
                MetaMask += 0x1800;//Text
            }

            if (_IsSearchLog)
            {
                MetaMask += 0x10000;//Log
            }

            if (_IsSearchGpsEntry || _IsSearchGpsExit)
            {
                MetaMask += 0x100;//GPS
            }

            if (_IsSearchMetaMotion)
            {
                MetaMask += 0x80;//Meta Motion
            }

            return MetaMask;
        }
        #endregion GetBitMask

        #region GetMetaStruct
        /// <summary>
        /// Get Meta Search Struct
        /// </summary>
        /// <returns></returns>
        public SDK.META_SEARCH_T GetMetaSearchStruct()
        {
            // Fields for categories that are switched off are not assigned below, so they keep
            // whatever values the new instance starts with.
            SDK.META_SEARCH_T MetaSearch = new SDK.META_SEARCH_T();

            #region Input
            MetaSearch.input = _SearchInputsMask;
            #endregion Input

            #region IGN
            MetaSearch.ign = _SearchIgnMask;
			#endregion IGN

            #region Speed

            // The flags are written as binary digits, most significant first, and parsed in base
            // 2. Under only gives "10" = 2, over only gives "01" = 1, both give 3 and neither
            // gives 0. So bit 0 means over and bit 1 means under.
            var strbyte = new System.Text.StringBuilder();
            strbyte.Append(Convert.ToByte(_IsSearchSpeedUnder)).Append(Convert.ToByte(_IsSearchSpeedOver));
            MetaSearch.speed = Convert.ToUInt16(strbyte.ToString(), 2);

            if (_IsSearchSpeedOver)
            {
                // The explicit decimal-to-ushort conversion truncates toward zero, so 80.9 becomes
                // 80. It throws OverflowException when the truncated value falls outside 0 to
                // 65535.
                MetaSearch.speed_over = (ushort)_SearchSpeedOverValue;
            }

            if (_IsSearchSpeedUnder)
            {
                MetaSearch.speed_under = (ushort)_SearchSpeedUnderValue;
            }

            #endregion Speed

            #region G-Sensor

            // Uses the same binary-string method with Z written first. With X and Z on the string
            // is "101" = 5, so X is bit 0, Y is bit 1 and Z is bit 2.
            strbyte = new System.Text.StringBuilder();
            strbyte.Append(Convert.ToByte(_IsSearchGSensorZ)).Append(Convert.ToByte(_IsSearchGSensorY)).Append(Convert.ToByte(_IsSearchGSensorX));
            MetaSearch.g_sensor = Convert.ToByte(strbyte.ToString(), 2);

            #region X
            if (_IsSearchGSensorX)
            {
                // Traced for -1.5: dir is 1 because the value is negative, val is 1, and fract is
                // (1.5 - 1) * 256 = 128. Finer fractions are truncated to whole 1/256 steps, and a
                // magnitude of 256 or more makes the byte cast throw OverflowException.
                MetaSearch.g_x_dir = Convert.ToByte(_SearchGSensorXValue < 0);
                MetaSearch.g_x_val = (byte)Math.Abs(_SearchGSensorXValue);
                MetaSearch.g_x_fract = (byte)((Math.Abs(_SearchGSensorXValue) - MetaSearch.g_x_val) * 256);
            }
            #endregion X

            #region Y
            if (_IsSearchGSensorY)
            {
                MetaSearch.g_y_dir = Convert.ToByte(_SearchGSensorYValue < 0);
                MetaSearch.g_y_val = (byte)Math.Abs(_SearchGSensorYValue);
                MetaSearch.g_y_fract = (byte)((Math.Abs(_SearchGSensorYValue) - MetaSearch.g_y_val) * 256);
            }
            #endregion Y

            #region Z
            if (_IsSearchGSensorZ)
            {
                MetaSearch.g_z_dir = Convert.ToByte(_SearchGSensorZValue < 0);
                MetaSearch.g_z_val = (byte)Math.Abs(_SearchGSensorZValue);
                MetaSearch.g_z_fract = (byte)((Math.Abs(_SearchGSensorZValue) - MetaSearch.g_z_val) * 256);
            }
            #endregion Z

            #endregion G-Sensor

            #region GPS InOut

            // The entry digit is written first, so entry only gives "10" = 2, exit only gives "01"
            // = 1 and both give 3.
            strbyte = new System.Text.StringBuilder();
            strbyte.Append(Convert.ToByte(_IsSearchGpsEntry)).Append(Convert.ToByte(_IsSearchGpsExit));

            MetaSearch.gps_inout = Convert.ToByte(strbyte.ToString(), 2);
            #region GPS Location

            if (_IsSearchGpsEntry || _IsSearchGpsExit)
            {
                if (_SearchGpsDetailList != null && _SearchGpsDetailList.Count > 0)
                {
                    GpsRect Gps = _SearchGpsDetailList[0];

                    // Each hemisphere byte is 1 when its coordinate is negative and 0 otherwise.
                    // Because the sign is kept here, only magnitudes are encoded below.
                    MetaSearch.gps_lat1_sn = Convert.ToByte(Gps.LT_Lat < 0);
                    MetaSearch.gps_lon1_ew = Convert.ToByte(Gps.LT_Lon < 0);
                    MetaSearch.gps_lat2_sn = Convert.ToByte(Gps.RB_Lat < 0);
                    MetaSearch.gps_lon2_ew = Convert.ToByte(Gps.RB_Lon < 0);

                    MetaSearch.gps_lon1 = CalculateLonLatValue((decimal)Math.Abs(Gps.LT_Lon));
                    MetaSearch.gps_lat1 = CalculateLonLatValue((decimal)Math.Abs(Gps.LT_Lat));
                    MetaSearch.gps_lon2 = CalculateLonLatValue((decimal)Math.Abs(Gps.RB_Lon));
                    MetaSearch.gps_lat2 = CalculateLonLatValue((decimal)Math.Abs(Gps.RB_Lat));
                }
            }

            #endregion GPS Location

            #endregion GPS InOut

            return MetaSearch;
        }

        /// <summary>
        /// Calculate
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private uint CalculateLonLatValue(decimal value)
        {
            // Encodes decimal degrees as whole degrees times 1,000,000 plus minutes times 10,000.
            // For 37.5, val1 is 37 and the fraction 0.5 becomes 30 minutes, giving 37,000,000 +
            // 300,000 = 37,300,000. Minutes stay below 60, so they never spill into the degree
            // digits. Minute digits past the fourth decimal place are truncated.
            uint val1 = (uint)value;
            uint _val1 = val1 * 1000000;
            decimal remainder = (value - val1) * 60;
            _val1 += (uint)(remainder * 10000);

            return _val1;
        }

        #endregion GetMetaStruct

        #endregion Search
    }
}
