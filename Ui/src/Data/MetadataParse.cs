/*
 * Keeps the metadata that a view binds to: time-keyed series for speed, G-sensor axes, GPS, system
 * voltage, temperatures and alarm inputs, plus formatted text fields, raising PropertyChanged so
 * bindings can refresh. Time-keyed data lives in two layers: the ...Range sorted dictionaries hold
 * the fuller series, and the Dic... display dictionaries hold what is shown. For playback,
 * InitialMetadataRange creates the range dictionaries, CheckMetadataRange trims them to 31 minutes
 * either side of NowTime, and CheckPlayMetadata copies them into display dictionaries trimmed to
 * 30 minutes either side. For live data, CheckLiveMetadata keeps the display dictionaries itself,
 * clearing them when the clock jumps and aging out points older than an hour. NowTime, RangeTime
 * and _PreviousTime are the state every check reads, and Clone, CopyTo and CopyExtTo hand the same
 * dictionary instances to another object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Ui.Data
{
    public class MetadataParse : INotifyPropertyChanged
    {
        /// <summary>
        /// Gap limit in seconds for CheckLiveMetadata: when NowTime is earlier than the previous
        /// call's time, or at least 3 seconds later, all live display points are dropped.
        /// </summary>
        private const int TIMEOUT_SECS = 3;

        /// <summary>
        /// Half-width of the window around RangeTime used by IsInitialRange and the two edge
        /// checks, and of the NowTime window in CheckPlayMetadata. CheckMetadataRange adds
        /// RESET_RANGE_AHEAD_MINS to it, giving 31 minutes each side.
        /// </summary>
        public const int RESET_RANGE_MINS = 30; //decide the range for current time
        public const int RESET_RANGE_AHEAD_MINS = 1;//make the range larger for current time

        /// <summary>
        /// Property names passed to OnPropertyChanged by the matching setters. Each must equal its
        /// property's name, or a binding on that property will not see the change.
        /// </summary>
        public static string ScrollStartTimeName = "ScrollStartTime";

        public static string CompanyName = "Company";
        public static string VehicleIDName = "VehicleID";
        public static string FpsName = "Fps";
        public static string DicResolutionName = "DicResolution";

        public static string DicGSensorName = "DicGSensor";
        public static string FMT_GSensorName = "FMT_GSensor";
        public static string DicGpsName = "DicGps";
        public static string FMT_GpsName = "FMT_Gps";
        public static string DicSpeedName = "DicSpeed";
        public static string FMT_SpeedName = "FMT_Speed";
        public static string FMT_InfoTextName = "FMT_InfoText";
        public static string FMT_McuVersionName = "FMT_McuVersion";
        public static string FMT_FirmwareVersionName = "FMT_FirmwareVersion";
        public static string FMT_ActiveCHName = "FMT_ActiveCH";
        public static string DicSystemVoltName = "DicSystemVolt";
        public static string FMT_SystemVoltName = "FMT_SystemVolt";
        public static string DicTemperatureName = "DicTemperature";
        public static string FMT_SystemTempName = "FMT_SystemTemp";
        public static string FMT_HDDTempName = "FMT_HDDTemp";
        public static string FMT_OthersName = "FMT_Others";
        public static string DicAlarmInputValueName = "DicAlarmInputValue";
        public static string FMT_AlarmInputValueName = "FMT_AlarmInputValue";
        public static string FMT_AlarmInputTextName = "FMT_AlarmInputText";
        public static string DicCurrentGpsName = "DicCurrentGps";

        /// <summary>
        /// Backing delegate for PropertyChanged. The add and remove accessors are marked
        /// Synchronized, so for these instance members they lock on this object while handlers are
        /// combined or removed.
        /// </summary>
        private PropertyChangedEventHandler _PropertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                _PropertyChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                _PropertyChanged -= value;
            }
        }

        /// <summary>
        /// Raises PropertyChanged only when at least one handler is subscribed. With none, setters
        /// just store the value.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (_PropertyChanged != null)
            {
                _PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #region Range
        /// <summary>
        /// Current position in time that the range and live checks read. The getter is internal and
        /// the setter raises no notification. DateTime.MinValue means not set, and most methods
        /// treat it as a special case.
        /// </summary>
        private DateTime _NowTime;
        public DateTime NowTime
        {
            internal get
            {
                return _NowTime;
            }
            set
            {
                _NowTime = value;
            }
        }

        /// <summary>
        /// Start of the scroll span, set from NowTime by the two Refresh methods. The private
        /// setter raises PropertyChanged, but those methods write the field directly, so only
        /// ClearMetadataParse, Clone and the copy methods notify.
        /// </summary>
        private DateTime _ScrollStartTime;
        public DateTime ScrollStartTime
        {
            get
            {
                return _ScrollStartTime;
            }
            private set
            {
                _ScrollStartTime = value;
                OnPropertyChanged(ScrollStartTimeName);
            }
        }

        /// <summary>
        /// Reference time the range checks are measured against; write-only and not notifying.
        /// MinValue means no range yet, which makes IsInitialRange return true and
        /// CheckMetadataRange do nothing.
        /// </summary>
        private DateTime _RangeTime;
        public DateTime RangeTime
        {
            set
            {
                _RangeTime = value;
            }
        }

        /// <summary>
        /// check the ScrollStartTime is equal to Minvalue or (Current Time out of range or not)
        /// </summary>
        /// <returns></returns>
        public bool IsInitialRange()
        {
            // Tests run in order. No scroll start or no range time means a fresh range is needed
            // (true), and a missing NowTime then gives false. Otherwise the result is true only
            // when NowTime lies more than 30 minutes from RangeTime. Example: with RangeTime
            // 10:00, NowTime 09:30 through 10:30 inclusive gives false, and 09:29 or 10:31 gives
            // true.
            if (_ScrollStartTime == DateTime.MinValue)
                return true;

            if (_RangeTime == DateTime.MinValue)
                return true;

            if (_NowTime == DateTime.MinValue)
                return false;

            if (_RangeTime.AddMinutes(-RESET_RANGE_MINS) > _NowTime)
                return true;

            if (_RangeTime.AddMinutes(RESET_RANGE_MINS) < _NowTime)
                return true;
            return false; 
        }

        /// <summary>
        /// Check if _NowTime is within the first minute of the range around _RangeTime
        /// </summary>
        /// <returns></returns>
        public bool IsResetPreviousRange()
        {
            // Either time unset leaves nothing to compare, so no reset is reported.
            if (_NowTime == DateTime.MinValue || _RangeTime == DateTime.MinValue)
                return false;

            // Inclusive window from 30 to 29 minutes before RangeTime. For RangeTime 10:00 that is
            // 09:30:00 through 09:31:00.
            if (_NowTime >= _RangeTime.AddMinutes(-RESET_RANGE_MINS) && _NowTime <= _RangeTime.AddMinutes(-RESET_RANGE_MINS + 1))
                return true;

            return false; 
        }

        /// <summary>
        /// Check if _NowTime is within the last minute of the range around _RangeTime
        /// </summary>
        /// <returns></returns>
        public bool IsResetNextRange()
        {
            if (_NowTime == DateTime.MinValue || _RangeTime == DateTime.MinValue)
                return false;

            // Mirror of IsResetPreviousRange at the far end. With RangeTime 10:00, NowTime from
            // 10:29:00 through 10:30:00 inclusive returns true, and anything later is instead
            // reported as out of range by IsInitialRange.
            if (_NowTime >= _RangeTime.AddMinutes(RESET_RANGE_MINS - 1) && _NowTime <= _RangeTime.AddMinutes(RESET_RANGE_MINS))
                return true;

            return false; 
        }

        /// <summary>
        /// Set _ScrollStartTime with NowTime by PlayMode
        /// E.q. _ScrollStartTime refresh, if we adjust the TimeScale
        /// </summary>
        public DateTime RefreshPlayScrollStartTime()
        {
            // With no NowTime, the scroll start is cleared to MinValue as well. The field is
            // written directly, so no PropertyChanged is raised for ScrollStartTime, and the
            // method returns NowTime, not the new start.
            if (_NowTime == DateTime.MinValue)
            {
                _ScrollStartTime = DateTime.MinValue;
            }
            else
            {
                // The cast value is negated and then divided by 2 in integer arithmetic, so the
                // start sits half a scale before NowTime, truncated toward zero. A value of 15
                // gives -7 minutes, and 10 gives -5.
                _ScrollStartTime = _NowTime.AddMinutes(-(int)GraphConfigure.ScaleType / 2);
            }
            return _NowTime;
        }

        /// <summary>
        /// Set _ScrollStartTime with NowTime by LiveMode
        /// </summary>
        public DateTime RefreshLiveScrollStartTime()
        {
            // Same as the play version, except the start is a full scale before NowTime. It also
            // writes the field without notifying and returns NowTime.
            if (_NowTime == DateTime.MinValue)
            {
                _ScrollStartTime = DateTime.MinValue;
            }
            else
            {
                // With a scale value of 10, NowTime 12:00 gives a scroll start of 11:50.
                _ScrollStartTime = _NowTime.AddMinutes(-(int)GraphConfigure.ScaleType);
            }
            return _NowTime;
        }
        #endregion

        #region Parse Origin Metadata
        /// <summary>
        /// Time of the last CheckLiveMetadata call that had a NowTime, used to detect gaps and
        /// backward jumps. MinValue means there was no earlier call, so the first call after a
        /// clear skips the timeout and age checks.
        /// </summary>
        private DateTime _PreviousTime = DateTime.MinValue;

        // Origin Data
        private Dictionary<AccelType, SortedDictionary<DateTime, double>> _DicGSensorRange;
        /// <summary>
        /// The range fields are SortedDictionary instances, so their keys enumerate in ascending
        /// time order. The per-type ones have fixed keys (X, Y, Z; Lon, Lat; System, HDD) created
        /// by InitialMetadataRange, and several methods index those keys directly.
        /// </summary>
        private Dictionary<GpsType, SortedDictionary<DateTime, double>> _DicGpsRange;
        private SortedDictionary<DateTime, double> _DicSpeedRange;
        private SortedDictionary<DateTime, double> _DicSystemVoltRange;
        private Dictionary<TemperatureType, SortedDictionary<DateTime, double>> _DicTemperatureRange;
        /// <summary>
        /// Alarm samples keep a per-input on/off map for each time rather than a single number.
        /// </summary>
        private SortedDictionary<DateTime, Dictionary<InputsType, bool>> _DicAlarmInputValueRange;

        /// <summary>
        /// The range setters store the given instance as is and raise no PropertyChanged. A
        /// dictionary assigned here needs the same fixed keys, since InitialMetadataRange and the
        /// Check methods index them.
        /// </summary>
        public Dictionary<AccelType, SortedDictionary<DateTime, double>> DicGSensorRange
        {
            get
            {
                return _DicGSensorRange;
            }
            set
            {
                _DicGSensorRange = value;
            }
        }
        public Dictionary<GpsType, SortedDictionary<DateTime, double>> DicGpsRange
        {
            get
            {
                return _DicGpsRange;
            }
            set
            {
                _DicGpsRange = value;
            }
        }
        public SortedDictionary<DateTime, double> DicSpeedRange
        {
            get
            {
                return _DicSpeedRange;
            }
            set
            {
                _DicSpeedRange = value;
            }
        }
        public SortedDictionary<DateTime, double> DicSystemVoltRange
        {
            get
            {
                return _DicSystemVoltRange;
            }
            set
            {
                _DicSystemVoltRange = value;
            }
        }
        public Dictionary<TemperatureType, SortedDictionary<DateTime, double>> DicTemperatureRange
        {
            get
            {
                return _DicTemperatureRange;
            }
            set
            {
                _DicTemperatureRange = value;
            }
        }
        public SortedDictionary<DateTime, Dictionary<InputsType, bool>> DicAlarmInputValueRange
        {
            get
            {
                return _DicAlarmInputValueRange;
            }
            set
            {
                _DicAlarmInputValueRange = value;
            }
        }

        /// <summary>
        /// Inital Range, if Company or VehicleId is not the same
        /// </summary>
        public void InitialMetadataRange()
        {
            // Each series is either created or cleared in place. Clearing keeps the same
            // instances, so any object that received them through Clone, CopyTo or CopyExtTo sees
            // them empty too.
            if (_DicSpeedRange == null)
            {
                _DicSpeedRange = new SortedDictionary<DateTime, double>();
            }
            else
            {
                _DicSpeedRange.Clear();
            }

            if (_DicGSensorRange == null)
            {
                _DicGSensorRange = new Dictionary<AccelType, SortedDictionary<DateTime, double>>();
                _DicGSensorRange.Add(AccelType.X, new SortedDictionary<DateTime, double>());
                _DicGSensorRange.Add(AccelType.Y, new SortedDictionary<DateTime, double>());
                _DicGSensorRange.Add(AccelType.Z, new SortedDictionary<DateTime, double>());
            }
            else
            {
                // This branch indexes X, Y and Z directly, so a dictionary set through
                // DicGSensorRange without those keys throws KeyNotFoundException here.
                _DicGSensorRange[AccelType.X].Clear();
                _DicGSensorRange[AccelType.Y].Clear();
                _DicGSensorRange[AccelType.Z].Clear();
            }

            if (_DicGpsRange == null)
            {
                // Lon and Lat are kept as separate time series.
                _DicGpsRange = new Dictionary<GpsType, SortedDictionary<DateTime, double>>();
                _DicGpsRange.Add(GpsType.Lon, new SortedDictionary<DateTime, double>());
                _DicGpsRange.Add(GpsType.Lat, new SortedDictionary<DateTime, double>());
            }
            else
            {
                _DicGpsRange[GpsType.Lon].Clear();
                _DicGpsRange[GpsType.Lat].Clear();
            }

            if (_DicSystemVoltRange == null)
            {
                _DicSystemVoltRange = new SortedDictionary<DateTime, double>();
            }
            else
            {
                _DicSystemVoltRange.Clear();
            }

            if (_DicTemperatureRange == null)
            {
                _DicTemperatureRange = new Dictionary<TemperatureType, SortedDictionary<DateTime, double>>();
                _DicTemperatureRange.Add(TemperatureType.System, new SortedDictionary<DateTime, double>());
                _DicTemperatureRange.Add(TemperatureType.HDD, new SortedDictionary<DateTime, double>());
            }
            else
            {
                _DicTemperatureRange[TemperatureType.System].Clear();
                _DicTemperatureRange[TemperatureType.HDD].Clear();
            }

            if (_DicAlarmInputValueRange == null)
            {
                // Alarm values have no per-type split; one sorted dictionary holds a map of inputs
                // for each time.
                _DicAlarmInputValueRange = new SortedDictionary<DateTime, Dictionary<InputsType, bool>>();
            }
            else
            {
                _DicAlarmInputValueRange.Clear();
            }
        }

        /// <summary>
        /// If _RangeTime is not Minvalue, remove Metadata out of the range around NowTime
        /// </summary>
        public void CheckMetadataRange()
        {
            // This gate reads RangeTime, but the window itself is built around NowTime.
            if (_RangeTime == DateTime.MinValue)
                return;

            DateTime eariliestDt = DateTime.MinValue;
            DateTime latestDt = DateTime.MinValue;

            // 30 + 1 = 31 minutes each side, one minute wider than the window CheckPlayMetadata
            // uses.
            int minutes = RESET_RANGE_MINS + RESET_RANGE_AHEAD_MINS;
            // The lower bound only moves off MinValue when NowTime is at least 31 minutes after
            // it, so AddMinutes(-31) cannot go below DateTime.MinValue, which would throw.
            if (_NowTime.Subtract(DateTime.MinValue).TotalMinutes >= minutes)
            {
                eariliestDt = _NowTime.AddMinutes(-minutes);
            }

            if (_NowTime.AddMinutes(minutes) <= DateTime.MaxValue)
            {
                latestDt = _NowTime.AddMinutes(minutes);
            } 

            // Example: NowTime 10:00 keeps keys from 09:29 through 10:31 inclusive in each listed
            // series. The GPS range series are not passed here and keep all their points.
            ResetItem(eariliestDt, latestDt, _DicSpeedRange);
            ResetItem(eariliestDt, latestDt, _DicGSensorRange[AccelType.X]);
            ResetItem(eariliestDt, latestDt, _DicGSensorRange[AccelType.Y]);
            ResetItem(eariliestDt, latestDt, _DicGSensorRange[AccelType.Z]);
            ResetItem(eariliestDt, latestDt, _DicSystemVoltRange);
            ResetItem(eariliestDt, latestDt, _DicTemperatureRange[TemperatureType.System]);
            ResetItem(eariliestDt, latestDt, _DicTemperatureRange[TemperatureType.HDD]);
            ResetItem(eariliestDt, latestDt, _DicAlarmInputValueRange);
        }

        /// <summary>
        /// UI Dispaly Data add IsReset Check
        /// </summary>
        public void CheckPlayMetadata()
        {
            // Without a NowTime nothing is rebuilt. Past this point, the range dictionaries are
            // read without null checks, so InitialMetadataRange must have run.
            if (_NowTime == DateTime.MinValue)
                return;

            // Each display dictionary is rebuilt as a new Dictionary copied from its range series,
            // so the trimming below leaves the range data intact. Fields are assigned directly, so
            // no PropertyChanged is raised for them. The alarm copy is shallow: its per-time input
            // maps are the same objects as in the range data.
            _DicSpeed = new Dictionary<DateTime, double>(_DicSpeedRange);
            _DicGSensor = new Dictionary<AccelType, Dictionary<DateTime, double>>();
            foreach (AccelType key in _DicGSensorRange.Keys)
            {
                _DicGSensor.Add(key, new Dictionary<DateTime, double>(_DicGSensorRange[key]));
            }
            _DicGps = new Dictionary<GpsType, Dictionary<DateTime, double>>();
            foreach (GpsType key in _DicGpsRange.Keys)
            {
                _DicGps.Add(key, new Dictionary<DateTime, double>(_DicGpsRange[key]));
            }
            _DicSystemVolt = new Dictionary<DateTime, double>(_DicSystemVoltRange);
            _DicTemperature = new Dictionary<TemperatureType, Dictionary<DateTime, double>>();
            foreach (TemperatureType key in _DicTemperatureRange.Keys)
            {
                _DicTemperature.Add(key, new Dictionary<DateTime, double>(_DicTemperatureRange[key]));
            }
            _DicAlarmInputValue = new Dictionary<DateTime, Dictionary<InputsType, bool>>(_DicAlarmInputValueRange);

            // The display window is NowTime plus or minus 30 minutes: for NowTime 10:00, points
            // from 09:30 through 10:30 stay. The inner block only scopes the bound variables.
            int minutes = RESET_RANGE_MINS;
            {
                DateTime eariliestDt = DateTime.MinValue;
                DateTime latestDt = DateTime.MinValue;

                // Same guard as in CheckMetadataRange, keeping AddMinutes above DateTime.MinValue.
                if (_NowTime.Subtract(DateTime.MinValue).TotalMinutes >= minutes)
                {
                    eariliestDt = _NowTime.AddMinutes(-minutes);
                }

                if (_NowTime.AddMinutes(minutes) <= DateTime.MaxValue)
                {
                    latestDt = _NowTime.AddMinutes(minutes);
                }

                // The GPS display copies are not trimmed and keep every point of their range
                // series.
                ResetItem(eariliestDt, latestDt, _DicSpeed);
                ResetItem(eariliestDt, latestDt, _DicGSensor[AccelType.X]);
                ResetItem(eariliestDt, latestDt, _DicGSensor[AccelType.Y]);
                ResetItem(eariliestDt, latestDt, _DicGSensor[AccelType.Z]);
                ResetItem(eariliestDt, latestDt, _DicSystemVolt);
                ResetItem(eariliestDt, latestDt, _DicTemperature[TemperatureType.System]);
                ResetItem(eariliestDt, latestDt, _DicTemperature[TemperatureType.HDD]);
                ResetItem(eariliestDt, latestDt, _DicAlarmInputValue);
            }
        }

        /// <summary>
        /// UI Dispaly Data add Streaming TimeOut Check
        /// </summary>
        public void CheckLiveMetadata()
        {
            // Nothing is created or recorded until a NowTime is set, so _PreviousTime also stays
            // unchanged.
            if (_NowTime == DateTime.MinValue)
                return;

            // create
            if (_DicSpeed == null)
            {
                // Display dictionaries are created lazily, with the same fixed keys as the range
                // data. Existing ones, including those left by CheckPlayMetadata, are reused and
                // keep their points.
                _DicSpeed = new Dictionary<DateTime, double>();
            }

            if (_DicGSensor == null)
            {
                _DicGSensor = new Dictionary<AccelType, Dictionary<DateTime, double>>();
                _DicGSensor.Add(AccelType.X, new Dictionary<DateTime, double>());
                _DicGSensor.Add(AccelType.Y, new Dictionary<DateTime, double>());
                _DicGSensor.Add(AccelType.Z, new Dictionary<DateTime, double>());
            }

            if (_DicGps == null)
            {
                _DicGps = new Dictionary<GpsType, Dictionary<DateTime, double>>();
                _DicGps.Add(GpsType.Lon, new Dictionary<DateTime, double>());
                _DicGps.Add(GpsType.Lat, new Dictionary<DateTime, double>());
            }

            if (_DicSystemVolt == null)
            {
                _DicSystemVolt = new Dictionary<DateTime, double>();
            }

            if (_DicTemperature == null)
            {
                _DicTemperature = new Dictionary<TemperatureType, Dictionary<DateTime, double>>();
                _DicTemperature.Add(TemperatureType.System, new Dictionary<DateTime, double>());
                _DicTemperature.Add(TemperatureType.HDD, new Dictionary<DateTime, double>());
            }

            if (_DicAlarmInputValue == null)
            {
                _DicAlarmInputValue = new Dictionary<DateTime, Dictionary<InputsType, bool>>();
            }

            // timeout
            if (_PreviousTime != DateTime.MinValue)
            {
                // A backward step, or a gap of at least TIMEOUT_SECS, empties every live series,
                // GPS included. Example: with a previous time of 10:00:00, a NowTime of 10:00:02
                // keeps the data, while 10:00:03 or 09:59:59 clears it.
                TimeSpan span = _NowTime.Subtract(_PreviousTime);
                if (_NowTime < _PreviousTime || span.TotalSeconds >= TIMEOUT_SECS)
                {
                    _DicSpeed.Clear();
                    _DicGSensor[AccelType.X].Clear();
                    _DicGSensor[AccelType.Y].Clear();
                    _DicGSensor[AccelType.Z].Clear();
                    _DicGps[GpsType.Lon].Clear();
                    _DicGps[GpsType.Lat].Clear();
                    _DicSystemVolt.Clear();
                    _DicTemperature[TemperatureType.System].Clear();
                    _DicTemperature[TemperatureType.HDD].Clear();
                    _DicAlarmInputValue.Clear();
                }

                DateTime eariliestDt = DateTime.MinValue;
                // Points earlier than 60 minutes before NowTime are dropped. Within the first hour
                // after DateTime.MinValue the cutoff stays MinValue and nothing is removed. For
                // NowTime 11:00, a point at 09:59 goes and one at 10:00 stays.
                if (_NowTime.Subtract(DateTime.MinValue).TotalMinutes >= 60)
                {
                    eariliestDt = _NowTime.AddMinutes(-60);
                }

                // GPS series are emptied on a gap above but are not aged out here.
                RemoveEarlierItem(eariliestDt, _DicSpeed);
                RemoveEarlierItem(eariliestDt, _DicGSensor[AccelType.X]);
                RemoveEarlierItem(eariliestDt, _DicGSensor[AccelType.Y]);
                RemoveEarlierItem(eariliestDt, _DicGSensor[AccelType.Z]);
                RemoveEarlierItem(eariliestDt, _DicSystemVolt);
                RemoveEarlierItem(eariliestDt, _DicTemperature[TemperatureType.System]);
                RemoveEarlierItem(eariliestDt, _DicTemperature[TemperatureType.HDD]);
                RemoveEarlierItem(eariliestDt, _DicAlarmInputValue);
            }
            // Recorded after the checks, so the next call measures its gap from this call's
            // NowTime.
            _PreviousTime = _NowTime;
        }

        /// <summary>
        /// Walks a snapshot of the keys, because removing from a dictionary while enumerating its
        /// Keys throws. It removes keys until the first one at or after dateTime and then stops, so
        /// it depends on the keys being enumerated in ascending order. Example: cutoff 09:00 with
        /// keys 08:58, 08:59, 09:00, 09:01 removes the first two.
        /// </summary>
        private void RemoveEarlierItem(DateTime dateTime, IDictionary<DateTime, double> dictionary)
        {
            List<DateTime> dateTimes = new List<DateTime>(dictionary.Keys);
            foreach (DateTime dt in dateTimes)
            {
                if (dt >= dateTime)
                {
                    break;
                }
                dictionary.Remove(dt);
            }
        }

        /// <summary>
        /// Same cutoff walk for alarm values, whose entries are input maps rather than numbers.
        /// </summary>
        private void RemoveEarlierItem(DateTime dateTime, IDictionary<DateTime, Dictionary<InputsType, bool>> dictionary)
        {
            List<DateTime> dateTimes = new List<DateTime>(dictionary.Keys);
            foreach (DateTime dt in dateTimes)
            {
                if (dt >= dateTime)
                {
                    break;
                }
                dictionary.Remove(dt);
            }
        }

        /// <summary>
        /// Removes every key outside the inclusive window from eariliestDt to latestDt, whatever
        /// the key order, working on a copied key list so the dictionary can change during the
        /// loop. Example: a 09:30 to 10:30 window with keys 09:00, 10:00, 11:00 leaves only 10:00.
        /// </summary>
        private void ResetItem(DateTime eariliestDt, DateTime latestDt, IDictionary<DateTime, double> dictionary)
        {
            List<DateTime> dateTimes = new List<DateTime>(dictionary.Keys);
            foreach (DateTime dt in dateTimes)
            {
                if (dt < eariliestDt || dt > latestDt)
                {
                    dictionary.Remove(dt);
                }
            }
        }

        private void ResetItem(DateTime eariliestDt, DateTime latestDt, IDictionary<DateTime, Dictionary<InputsType, bool>> dictionary)
        {
            List<DateTime> dateTimes = new List<DateTime>(dictionary.Keys);
            foreach (DateTime dt in dateTimes)
            {
                if (dt >= eariliestDt && dt <= latestDt)
                {
                    break;
                }
                dictionary.Remove(dt);
            }
        }
        #endregion

        #region UI Display Text with Binding
        /// <summary>
        /// Company, VehicleID, Fps and the FMT_ string properties can only be set inside this
        /// assembly. Like every display property below, they raise PropertyChanged with their
        /// matching name constant on every set, even when the value is unchanged.
        /// </summary>
        private string _Company;
        public string Company
        {
            get
            {
                return _Company;
            }
            internal set
            {
                _Company = value;
                OnPropertyChanged(CompanyName);
            }
        }

        private string _VehicleID;
        public string VehicleID
        {
            get
            {
                return _VehicleID;
            }
            internal set
            {
                _VehicleID = value;
                OnPropertyChanged(VehicleIDName);
            }
        }

        /// <summary>
        /// The array is stored and handed on by reference, never copied.
        /// </summary>
        private byte[] _Fps;
        public byte[] Fps
        {
            get
            {
                return _Fps;
            }
            internal set
            {
                _Fps = value;
                OnPropertyChanged(FpsName);
            }
        }

        private Dictionary<uint, string> _DicResolution;
        public Dictionary<uint, string> DicResolution
        {
            get
            {
                return _DicResolution;
            }
            set
            {
                _DicResolution = value;
                OnPropertyChanged(DicResolutionName);
            }
        }

        /// <summary>
        /// The display series setters are public and notify with their name constant.
        /// CheckPlayMetadata and CheckLiveMetadata write the fields directly, bypassing these
        /// setters.
        /// </summary>
        private Dictionary<AccelType, Dictionary<DateTime, double>> _DicGSensor;
        public Dictionary<AccelType, Dictionary<DateTime, double>> DicGSensor
        {
            get
            {
                return _DicGSensor;
            }
            set
            {
                _DicGSensor = value;
                OnPropertyChanged(DicGSensorName);
            }
        }
        private String _FMT_GSensor;
        public String FMT_GSensor
        {
            get
            {
                return _FMT_GSensor;
            }
            internal set
            {
                _FMT_GSensor = value;
                OnPropertyChanged(FMT_GSensorName);
            }
        }

        private Dictionary<GpsType, Dictionary<DateTime, double>> _DicGps;
        public Dictionary<GpsType, Dictionary<DateTime, double>> DicGps
        {
            get
            {
                return _DicGps;
            }
            set
            {
                _DicGps = value;
                OnPropertyChanged(DicGpsName);
            }
        }

        /// <summary>
        /// Unlike DicGps, which holds one time series per GpsType, this is keyed by time first with
        /// a value per GpsType. None of the Check methods touch it, but it is cleared and copied
        /// with the rest.
        /// </summary>
        private Dictionary<DateTime, Dictionary<GpsType, double>> _DicCurrentGps;
        public Dictionary<DateTime, Dictionary<GpsType, double>> DicCurrentGps
        {
            get
            {
                return _DicCurrentGps;
            }
            set
            {
                _DicCurrentGps = value;
                OnPropertyChanged(DicCurrentGpsName);                
            }
        }

        private String _FMT_Gps;
        public String FMT_Gps
        {
            get
            {
                return _FMT_Gps;
            }
            internal set
            {
                _FMT_Gps = value;
                OnPropertyChanged(FMT_GpsName);
            }
        }

        private Dictionary<DateTime, double> _DicSpeed;
        public Dictionary<DateTime, double> DicSpeed
        {
            get
            {
                return _DicSpeed;
            }
            set
            {
                _DicSpeed = value;
                OnPropertyChanged(DicSpeedName);
            }
        }
        private String _FMT_Speed;
        public String FMT_Speed
        {
            get
            {
                return _FMT_Speed;
            }
            internal set
            {
                _FMT_Speed = value;
                OnPropertyChanged(FMT_SpeedName);
            }
        }

        private String _FMT_InfoText;
        public String FMT_InfoText
        {
            get
            {
                return _FMT_InfoText;
            }
            internal set
            {
                _FMT_InfoText = value;
                OnPropertyChanged(FMT_InfoTextName);
            }
        }

        private String _FMT_McuVersion;
        public String FMT_McuVersion
        {
            get
            {
                return _FMT_McuVersion;
            }
            internal set
            {
                _FMT_McuVersion = value;
                OnPropertyChanged(FMT_McuVersionName);
            }
        }

        private String _FMT_FirmwareVersion;
        public String FMT_FirmwareVersion
        {
            get
            {
                return _FMT_FirmwareVersion;
            }
            internal set
            {
                _FMT_FirmwareVersion = value;
                OnPropertyChanged(FMT_FirmwareVersionName);
            }
        }

        private String _FMT_ActiveCH;
        public String FMT_ActiveCH
        {
            get
            {
                return _FMT_ActiveCH;
            }
            internal set
            {
                _FMT_ActiveCH = value;
                OnPropertyChanged(FMT_ActiveCHName);
            }
        }

        private Dictionary<DateTime, double> _DicSystemVolt;
        public Dictionary<DateTime, double> DicSystemVolt
        {
            get
            {
                return _DicSystemVolt;
            }
            set
            {
                _DicSystemVolt = value;
                OnPropertyChanged(DicSystemVoltName);
            }
        }
        private String _FMT_SystemVolt;
        public String FMT_SystemVolt
        {
            get
            {
                return _FMT_SystemVolt;
            }
            internal set
            {
                _FMT_SystemVolt = value;
                OnPropertyChanged(FMT_SystemVoltName);
            }
        }

        private Dictionary<TemperatureType, Dictionary<DateTime, double>> _DicTemperature;
        public Dictionary<TemperatureType, Dictionary<DateTime, double>> DicTemperature
        {
            get
            {
                return _DicTemperature;
            }
            set
            {
                _DicTemperature = value;
                OnPropertyChanged(DicTemperatureName);
            }
        }
        private String _FMT_SystemTemp;
        public String FMT_SystemTemp
        {
            get
            {
                return _FMT_SystemTemp;
            }
            internal set
            {
                _FMT_SystemTemp = value;
                OnPropertyChanged(FMT_SystemTempName);
            }
        }
        private String _FMT_HDDTemp;
        public String FMT_HDDTemp
        {
            get
            {
                return _FMT_HDDTemp;
            }
            internal set
            {
                _FMT_HDDTemp = value;
                OnPropertyChanged(FMT_HDDTempName);
            }
        }

        private String _FMT_Others;
        public String FMT_Others
        {
            get
            {
                return _FMT_Others;
            }
            internal set
            {
                _FMT_Others = value;
                OnPropertyChanged(FMT_OthersName);
            }
        }


        /// <summary>
        /// Display alarm values, one input map per time. After CheckPlayMetadata these are the same
        /// map objects as in DicAlarmInputValueRange.
        /// </summary>
        private Dictionary<DateTime, Dictionary<InputsType, bool>> _DicAlarmInputValue;
        public Dictionary<DateTime, Dictionary<InputsType, bool>> DicAlarmInputValue
        {
            get
            {
                return _DicAlarmInputValue;
            }
            set
            {
                _DicAlarmInputValue = value;
                OnPropertyChanged(DicAlarmInputValueName);
            }
        }

        /// <summary>
        /// Per-input state and text for the alarm inputs. Unlike the FMT_ strings, these have
        /// public setters.
        /// </summary>
        private Dictionary<InputsType, bool> _FMT_AlarmInputValue;
        public Dictionary<InputsType, bool> FMT_AlarmInputValue
        {
            get
            {
                return _FMT_AlarmInputValue;
            }
            set
            {
                _FMT_AlarmInputValue = value;
                OnPropertyChanged(FMT_AlarmInputValueName);
            }
        }

        private Dictionary<InputsType, string> _FMT_AlarmInputText;
        public Dictionary<InputsType, string> FMT_AlarmInputText
        {
            get
            {
                return _FMT_AlarmInputText;
            }
            set
            {
                _FMT_AlarmInputText = value;
                OnPropertyChanged(FMT_AlarmInputTextName);
            }
        }
        #endregion
        public void ClearMetadataParse()
        {
            // Returns the object to its unset state. Setters are used, so every notifying property
            // raises PropertyChanged once, while NowTime and RangeTime do not notify and
            // _PreviousTime is reset through its field. With both times back at MinValue, the
            // playback and live checks return early. Because the range dictionaries are now null,
            // InitialMetadataRange must rebuild them before CheckMetadataRange or
            // CheckPlayMetadata runs with a time set again.
            _PreviousTime = DateTime.MinValue;
            NowTime = DateTime.MinValue;
            ScrollStartTime = DateTime.MinValue;
            RangeTime = DateTime.MinValue;
            VehicleID = String.Empty;
            Company = String.Empty;
            DicAlarmInputValue = null;
            DicGps = null;
            DicCurrentGps = null;
            DicGSensor = null;
            DicResolution = null;
            DicSpeed = null;
            DicSystemVolt = null;
            DicTemperature = null;
            FMT_AlarmInputText = null;
            FMT_AlarmInputValue = null;
            FMT_Gps = String.Empty;
            FMT_GSensor = String.Empty;
            FMT_HDDTemp = String.Empty;
            FMT_InfoText = String.Empty;
            FMT_McuVersion = String.Empty;
            FMT_FirmwareVersion = String.Empty;
            FMT_ActiveCH = String.Empty;
            FMT_Others = String.Empty;
            FMT_Speed = String.Empty;
            FMT_SystemTemp = String.Empty;
            FMT_SystemVolt = String.Empty;
            Fps = null;
            DicAlarmInputValueRange = null;
            DicGpsRange = null;
            DicGSensorRange = null;
            DicSpeedRange = null;
            DicSystemVoltRange = null;
            DicTemperatureRange = null;
        }

        public MetadataParse Clone()
        {
            // Builds a new instance sharing every dictionary and the Fps array with this one, so
            // clearing or trimming one in place changes the other's as well. The setters raise
            // PropertyChanged on the new object, which has no handlers yet. _PreviousTime is
            // copied through the field because it has no property.
            MetadataParse parse = new MetadataParse();
            parse.ScrollStartTime = _ScrollStartTime;
            parse.RangeTime = _RangeTime;
            parse.Company = _Company;
            parse.DicAlarmInputValue = _DicAlarmInputValue;
            parse.DicGps = _DicGps;
            parse.DicGSensor = _DicGSensor;
            parse.DicResolution = _DicResolution;
            parse.DicSpeed = _DicSpeed;
            parse.DicSystemVolt = _DicSystemVolt;
            parse.DicTemperature = _DicTemperature;
            parse.FMT_AlarmInputText = _FMT_AlarmInputText;
            parse.FMT_AlarmInputValue = _FMT_AlarmInputValue;
            parse.FMT_Gps = _FMT_Gps;
            parse.DicCurrentGps = _DicCurrentGps;
            parse.FMT_GSensor = _FMT_GSensor;
            parse.FMT_HDDTemp = _FMT_HDDTemp;
            parse.FMT_InfoText = _FMT_InfoText;
            parse.FMT_McuVersion = _FMT_McuVersion;
            parse.FMT_FirmwareVersion = _FMT_FirmwareVersion;
            parse.FMT_ActiveCH = _FMT_ActiveCH;
            parse.FMT_Others = _FMT_Others;
            parse.FMT_Speed = _FMT_Speed;
            parse.FMT_SystemTemp = _FMT_SystemTemp;
            parse.FMT_SystemVolt = _FMT_SystemVolt;
            parse.Fps = _Fps;
            parse.VehicleID = _VehicleID;
            parse.NowTime = _NowTime;
            parse._PreviousTime = _PreviousTime;
            parse.DicAlarmInputValueRange = _DicAlarmInputValueRange;
            parse.DicGpsRange = _DicGpsRange;
            parse.DicGSensorRange = _DicGSensorRange;
            parse.DicSpeedRange = _DicSpeedRange;
            parse.DicSystemVoltRange = _DicSystemVoltRange;
            parse.DicTemperatureRange = _DicTemperatureRange;
            return parse;
        }

        public void CopyTo(MetadataParse parse, bool copyExt)
        {
            // A null target is ignored. Members are shared by reference, and each notifying
            // assignment fires the target's own handlers.
            if (parse == null)
                return;

            parse.ScrollStartTime = _ScrollStartTime;
            parse.Company = _Company;
            parse.DicAlarmInputValue = _DicAlarmInputValue;
            parse.DicGps = _DicGps;
            parse.DicCurrentGps = _DicCurrentGps;
            parse.DicGSensor = _DicGSensor;
            parse.DicResolution = _DicResolution;
            parse.DicSpeed = _DicSpeed;
            parse.DicSystemVolt = _DicSystemVolt;
            parse.DicTemperature = _DicTemperature;
            parse.FMT_AlarmInputText = _FMT_AlarmInputText;
            parse.FMT_AlarmInputValue = _FMT_AlarmInputValue;
            parse.FMT_Gps = _FMT_Gps;
            parse.FMT_GSensor = _FMT_GSensor;
            parse.FMT_HDDTemp = _FMT_HDDTemp;
            parse.FMT_InfoText = _FMT_InfoText;
            parse.FMT_McuVersion = _FMT_McuVersion;
            parse.FMT_FirmwareVersion = _FMT_FirmwareVersion;
            parse.FMT_ActiveCH = _FMT_ActiveCH;
            parse.FMT_Others = _FMT_Others;
            parse.FMT_Speed = _FMT_Speed;
            parse.FMT_SystemTemp = _FMT_SystemTemp;
            parse.FMT_SystemVolt = _FMT_SystemVolt;
            parse.Fps = _Fps;
            parse.VehicleID = _VehicleID;

            // copyExt adds the timing state and the range series. Without it, the target keeps its
            // own RangeTime, NowTime, _PreviousTime and range data while receiving this object's
            // display data and ScrollStartTime.
            if (copyExt)
            {
                parse.RangeTime = _RangeTime;
                parse.NowTime = _NowTime;
                parse._PreviousTime = _PreviousTime;
                parse.DicAlarmInputValueRange = _DicAlarmInputValueRange;
                parse.DicGpsRange = _DicGpsRange;
                parse.DicGSensorRange = _DicGSensorRange;
                parse.DicSpeedRange = _DicSpeedRange;
                parse.DicSystemVoltRange = _DicSystemVoltRange;
                parse.DicTemperatureRange = _DicTemperatureRange;
            }
        }

        public void CopyExtTo(MetadataParse parse)
        {
            // A null target is ignored. This copies the time state and both the range and display
            // series, but not the text fields, Company, VehicleID, Fps, DicResolution or the alarm
            // input maps. The display dictionaries and ScrollStartTime notify on the target; the
            // range series, NowTime and RangeTime do not.
            if (parse == null)
                return;

            parse.ScrollStartTime = _ScrollStartTime;
            parse.RangeTime = _RangeTime;
            parse.NowTime = _NowTime;
            parse._PreviousTime = _PreviousTime;
            parse.DicAlarmInputValueRange = _DicAlarmInputValueRange;
            parse.DicAlarmInputValue = _DicAlarmInputValue;
            parse.DicGpsRange = _DicGpsRange;
            parse.DicGps = _DicGps;
            parse.DicCurrentGps = _DicCurrentGps;
            parse.DicGSensorRange = _DicGSensorRange;
            parse.DicGSensor = _DicGSensor;
            parse.DicSpeedRange = _DicSpeedRange;
            parse.DicSpeed = _DicSpeed;
            parse.DicSystemVoltRange = _DicSystemVoltRange;
            parse.DicSystemVolt = _DicSystemVolt;
            parse.DicTemperatureRange = _DicTemperatureRange;
            parse.DicTemperature = _DicTemperature;
        }
    }
}
