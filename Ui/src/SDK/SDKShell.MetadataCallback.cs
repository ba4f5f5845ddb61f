/*
 * Turns each metadata sample for a device into display strings and time-keyed chart series on that
 * device's MetadataParse object. ParseMetadata clones the per-device object and works on the clone
 * while holding a lock on the original, then copies the clone back at the end, so an exception
 * part-way through leaves the stored object unchanged. When the device is in
 * _ResetMetadataDevicePtrList and _IsDrawingGraph is set, it also fetches stored records for a
 * time window around the play position through GetMetadata and decodes them into the range series;
 * otherwise it adds the live sample to the live series. GpsDirectionMethod and GetGpsDirection
 * turn a course into a compass label, and the two Parse helpers format version and channel fields.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Ui.Data;
using Ui.Systems;
using Microsoft.Win32;
using System.Windows;
using System.Management;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Globalization;
using DataLayer;
using System.ComponentModel;

#pragma warning disable 1591
namespace Ui.SDK
{
    public partial class SDKShell
    {
        internal partial class CallbackClass : INotifyPropertyChanged
        {
            /// <summary>
            /// Parameter lists match ParseMetadata and a parser taking a RESOLUTION_INFO, so
            /// methods with those signatures can be bound to these delegate types.
            /// </summary>
            private delegate void AsyncParseMetadata(System.IntPtr ptr, META_DATA_T metadata);
            private delegate void AysncParseResolution(System.IntPtr ptr, RESOLUTION_INFO resolution);

            /// <summary>
            /// Returns without writing anything in three cases: no MetadataParse is found for ptr,
            /// callbacks are paused, or the scroll start time comes back as DateTime.MinValue. A
            /// path that finishes without an exception ends by copying temp into meta.
            /// </summary>
            private void ParseMetadata(System.IntPtr ptr, META_DATA_T metadata)
            {
                MetadataParse meta = GetMetadataParse(ptr);
                if (meta == null) return;

                // temp collects this call's changes; meta itself is only written by CopyTo near
                // the end.
                MetadataParse temp = meta.Clone();

                // Calls that get the same MetadataParse object from GetMetadataParse run one at a
                // time from here on.
                lock (meta)
                {
                    try
                    {
                        // While paused, the sample is dropped and meta stays as it was.
                        if (_PausedCallback)
                            return;

                        DateTime nowTime;
                        // Range mode needs both conditions. _IsDrawingGraph is shared state that
                        // can be cleared further down, and while it stays false, later calls take
                        // the live branch.
                        bool isPlaybackGraph = SDKShell._ResetMetadataDevicePtrList.Contains(ptr) && _IsDrawingGraph;
                        if (isPlaybackGraph)
                        {
                            // Starts true, so CheckPlayMetadata and CopyExtTo still run at the end
                            // of this branch when no window is reloaded.
                            bool metadataUpdated = true;
                            // A second clone holds the range series being rebuilt; its extended
                            // data reaches temp only through CopyExtTo.
                            MetadataParse tempRange = meta.Clone();

                            // _IsNeedUpdateDrawingGraph forces the full initial window even when
                            // the range itself is not in its initial state.
                            bool isInitialRangeTime = tempRange.IsInitialRange() || _IsNeedUpdateDrawingGraph;
                            nowTime = tempRange.RefreshPlayScrollStartTime();

                            // No play position yet, so leave without touching meta.
                            if (nowTime == DateTime.MinValue)
                                return;

                            bool isResetPrevious = tempRange.IsResetPreviousRange();
                            bool isResetNext = tempRange.IsResetNextRange();

                            // These bounds are only used when one of the three window cases below
                            // is chosen.
                            DateTime startTime = DateTime.MinValue;
                            DateTime endTime = DateTime.MinValue;

                            // Only one window is chosen per call: initial first, then previous,
                            // then next. Example with nowTime 10:00: initial loads 09:00 to 11:00,
                            // previous loads 08:59 to 09:29, and next loads 10:31 to 11:01.
                            if (isInitialRangeTime)
                            {
                                tempRange.InitialMetadataRange();

                                // The initial window runs from 60 minutes before the play position
                                // to 60 minutes after; scrolling back or forward
                                // loads the 30-minute slice between 31 and 61 minutes away.
                                startTime = nowTime.AddMinutes(-60);
                                endTime = nowTime.AddMinutes(60);
                            }
                            else if (isResetPrevious)
                            {
                                tempRange.CheckMetadataRange();

                                startTime = nowTime.AddMinutes(-61);
                                endTime = nowTime.AddMinutes(-31);
                            }
                            else if (isResetNext)
                            {
                                tempRange.CheckMetadataRange();

                                startTime = nowTime.AddMinutes(31);
                                endTime = nowTime.AddMinutes(61);
                            }

                            // With none of the three flags set, no records are fetched and only
                            // the final CheckPlayMetadata step runs.
                            if (isInitialRangeTime || isResetPrevious || isResetNext)
                            {
                                if (_IsDrawingGraph)
                                {
                                    // Cleared once consumed, so the next call does not force
                                    // another initial load.
                                    _IsNeedUpdateDrawingGraph = false;

                                    // RangeTime records where the window was loaded. It is one
                                    // minute behind or ahead of nowTime after a scroll, and
                                    // nowTime itself for the initial window.
                                    if (isResetPrevious)
                                    {
                                        tempRange.RangeTime = nowTime.AddMinutes(-1);
                                    }
                                    else if (isResetNext)
                                    {
                                        tempRange.RangeTime = nowTime.AddMinutes(1);
                                    }
                                    else
                                    {
                                        tempRange.RangeTime = nowTime;
                                    }

                                    // Both bounds go through Share.ConvertToTimeStamp, the same
                                    // conversion used for the item.sec comparison below.
                                    List<META_DATA_EXT> ext_list = GetMetadata(ptr, Share.ConvertToTimeStamp(startTime), Share.ConvertToTimeStamp(endTime));

                                    // Graph drawing stays on only if at least one fetched record
                                    // is newer than the live scroll start. Otherwise the list is
                                    // emptied, nothing is decoded, and metadataUpdated becomes
                                    // false, so temp receives no range data from this call.
                                    _IsDrawingGraph = false;

                                    DateTime liveStartTime = temp.RefreshLiveScrollStartTime();

                                    foreach (META_DATA_EXT item in ext_list)
                                    {
                                        if (item.sec > Share.ConvertToTimeStamp(liveStartTime))
                                        {
                                            _IsDrawingGraph = true;
                                            metadataUpdated = true;
                                            break;
                                        }
                                    }

                                    if (_IsDrawingGraph == false)
                                    {
                                        ext_list.Clear();
                                        metadataUpdated = false;
                                    }

                                    foreach (META_DATA_EXT item in ext_list)
                                    {
                                        // Only records carrying DALBEDEX_META_MARKER with an event
                                        // id below 255 are decoded; all others are skipped.
                                        if (item.marker == DALBEDEX_META_MARKER && item.event_id < 255)
                                        {
                                            // Records with the same second map to the same key,
                                            // and every series below keeps only the first value
                                            // stored for a given time.
                                            DateTime new_time = Share.ConvertToDateTime(item.sec);

                                            // Acceleration
                                            if (item.event_id == 9)
                                            {
                                                // The payload is copied into unmanaged memory and
                                                // read back as ACC_T. item.data must hold at least
                                                // Marshal.SizeOf(ACC_T) bytes; otherwise
                                                // Marshal.Copy throws and the catch at the end of
                                                // the method ends the call.
                                                int size = Marshal.SizeOf(typeof(ACC_T));
                                                IntPtr buffer = Marshal.AllocHGlobal(size);
                                                Marshal.Copy(item.data, 0, buffer, size);
                                                ACC_T gSensor = (ACC_T)Marshal.PtrToStructure(buffer, typeof(ACC_T));
                                                Marshal.FreeHGlobal(buffer);

                                                // Each axis is the whole part plus the fraction over
                                                // 256, rounded to two decimals by formatting and
                                                // reparsing. It is negated when the direction byte
                                                // is non-zero. Example: x_val 1 and x_fract 200 give
                                                // 1.78125, then 1.78, or -1.78 with x_dir set.
                                                double gsensor_x_org = gSensor.x_val + (gSensor.x_fract / 256.0);
                                                double gsensor_x = double.Parse(gsensor_x_org.ToString("0.00"));
                                                if (gSensor.x_dir > 0) gsensor_x = -1.0 * gsensor_x;

                                                double gsensor_y_org = gSensor.y_val + (gSensor.y_fract / 256.0);
                                                double gsensor_y = double.Parse(gsensor_y_org.ToString("0.00"));
                                                if (gSensor.y_dir > 0) gsensor_y = -1.0 * gsensor_y;

                                                double gsensor_z_org = gSensor.z_val + (gSensor.z_fract / 256.0);
                                                double gsensor_z = double.Parse(gsensor_z_org.ToString("0.00"));
                                                if (gSensor.z_dir > 0) gsensor_z = -1.0 * gsensor_z;

                                                // A series is filled only if DicGSensorRange already
                                                // has that axis key; a missing axis is skipped, not
                                                // created.
                                                if (tempRange.DicGSensorRange.ContainsKey(AccelType.X) &&
                                                    tempRange.DicGSensorRange[AccelType.X].ContainsKey(new_time) == false)
                                                {
                                                    tempRange.DicGSensorRange[AccelType.X].Add(new_time, gsensor_x);
                                                }

                                                if (tempRange.DicGSensorRange.ContainsKey(AccelType.Y) &&
                                                    tempRange.DicGSensorRange[AccelType.Y].ContainsKey(new_time) == false)
                                                {
                                                    tempRange.DicGSensorRange[AccelType.Y].Add(new_time, gsensor_y);
                                                }

                                                if (tempRange.DicGSensorRange.ContainsKey(AccelType.Z) &&
                                                    tempRange.DicGSensorRange[AccelType.Z].ContainsKey(new_time) == false)
                                                {
                                                    tempRange.DicGSensorRange[AccelType.Z].Add(new_time, gsensor_z);
                                                }
                                            }
                                            // GPS
                                            else if (item.event_id == 8)
                                            {
                                                // This is the same unmanaged round trip as the
                                                // acceleration case, and it needs item.data sized
                                                // for GPS_GPRMC_T.
                                                int size = Marshal.SizeOf(typeof(GPS_GPRMC_T));
                                                IntPtr buffer = Marshal.AllocHGlobal(size);
                                                Marshal.Copy(item.data, 0, buffer, size);
                                                GPS_GPRMC_T gGps = (GPS_GPRMC_T)Marshal.PtrToStructure(buffer, typeof(GPS_GPRMC_T));
                                                Marshal.FreeHGlobal(buffer);

                                                // Integer division by METADATA_GPS_DEGREE_MULTIPLE
                                                // gives whole degrees, and the remainder divided by
                                                // 600000.0 is added as the fraction. A non-zero
                                                // lon_ew or lat_sn makes the value negative,
                                                // matching the W and S letters in the live display
                                                // text.
                                                uint gps_lon_degree = gGps.lon / METADATA_GPS_DEGREE_MULTIPLE;
                                                uint gps_lon_mod = gGps.lon - (gps_lon_degree * METADATA_GPS_DEGREE_MULTIPLE);
                                                double gps_lon_double = ((double)gps_lon_mod / 600000.0);
                                                double newGpsLon = gps_lon_degree + gps_lon_double;
                                                if (gGps.lon_ew > 0) newGpsLon = newGpsLon * (-1);

                                                uint gps_lat_degree = gGps.lat / METADATA_GPS_DEGREE_MULTIPLE;
                                                uint gps_lat_mod = gGps.lat - (gps_lat_degree * METADATA_GPS_DEGREE_MULTIPLE);
                                                double gps_lat_double = ((double)gps_lat_mod / 600000.0);
                                                double newGpslat = (gps_lat_degree + gps_lat_double);
                                                if (gGps.lat_sn > 0) newGpslat = newGpslat * (-1);

                                                if (tempRange.DicGpsRange.ContainsKey(GpsType.Lon) &&
                                                    tempRange.DicGpsRange[GpsType.Lon].ContainsKey(new_time) == false)
                                                {
                                                    tempRange.DicGpsRange[GpsType.Lon].Add(new_time, newGpsLon);
                                                }

                                                if (tempRange.DicGpsRange.ContainsKey(GpsType.Lat) &&
                                                    tempRange.DicGpsRange[GpsType.Lat].ContainsKey(new_time) == false)
                                                {
                                                    tempRange.DicGpsRange[GpsType.Lat].Add(new_time, newGpslat);
                                                }
                                            }
                                            // 10, 15
                                            else
                                            {
                                                // Every event id other than 8 and 9 is read as
                                                // COMMON_EVENT_T, but only ids 10 and 15 store
                                                // anything; any other id is decoded and dropped.
                                                int size = Marshal.SizeOf(typeof(COMMON_EVENT_T));
                                                IntPtr buffer = Marshal.AllocHGlobal(size);
                                                Marshal.Copy(item.data, 0, buffer, size);
                                                COMMON_EVENT_T gCommon = (COMMON_EVENT_T)Marshal.PtrToStructure(buffer, typeof(COMMON_EVENT_T));
                                                Marshal.FreeHGlobal(buffer);

                                                // Speed
                                                if (item.event_id == 10)
                                                {
                                                    double new_speed = gCommon.speed;
                                                    // Speed is stored as received, with no unit
                                                    // conversion.
                                                    if (tempRange.DicSpeedRange.ContainsKey(new_time) == false)
                                                    {
                                                        tempRange.DicSpeedRange.Add(new_time, new_speed);
                                                    }
                                                }
                                                // System Voltage, Temperature, HDD Temperature, Alarm Inputs
                                                else if (item.event_id == 15)
                                                {
                                                    // Fraction scales differ by field: voltage uses
                                                    // sixteenths and both temperatures use quarters.
                                                    // Example: sys_volt 12 with sys_volt_fract 8 gives
                                                    // 12.5, and sys_temp 40 with sys_temp_fract 3 gives
                                                    // 40.75.
                                                    double sys_volt_range = gCommon.sys_volt + (gCommon.sys_volt_fract / 16.0);
                                                    double sys_volt_rounded = double.Parse(sys_volt_range.ToString("0.00"));

                                                    double sys_temp = gCommon.sys_temp + (gCommon.sys_temp_fract / 4.0);
                                                    double sys_temp_rounded = double.Parse(sys_temp.ToString("0.00"));

                                                    double hdd_temp = gCommon.hdd_temp + (gCommon.hdd_temp_fract / 4.0);
                                                    double hdd_temp_rounded = double.Parse(hdd_temp.ToString("0.00"));

                                                    if (tempRange.DicSystemVoltRange.ContainsKey(new_time) == false)
                                                    {
                                                        tempRange.DicSystemVoltRange.Add(new_time, sys_volt_rounded);
                                                    }

                                                    if (tempRange.DicTemperatureRange.ContainsKey(TemperatureType.System) &&
                                                        tempRange.DicTemperatureRange[TemperatureType.System].ContainsKey(new_time) == false)
                                                    {
                                                        tempRange.DicTemperatureRange[TemperatureType.System].Add(new_time, sys_temp_rounded);
                                                    }

                                                    if (tempRange.DicTemperatureRange.ContainsKey(TemperatureType.HDD) &&
                                                        tempRange.DicTemperatureRange[TemperatureType.HDD].ContainsKey(new_time) == false)
                                                    {
                                                        tempRange.DicTemperatureRange[TemperatureType.HDD].Add(new_time, hdd_temp_rounded);
                                                    }

                                                    // An input map already stored at this time is taken
                                                    // out, completed with any missing inputs and added
                                                    // back. Entries already present therefore win over
                                                    // this record's values.
                                                    Dictionary<InputsType, bool> dic_temp_inputs;

                                                    if (tempRange.DicAlarmInputValueRange.ContainsKey(new_time))
                                                    {
                                                        dic_temp_inputs = tempRange.DicAlarmInputValueRange[new_time];
                                                        tempRange.DicAlarmInputValueRange.Remove(new_time);
                                                    }
                                                    else
                                                    {
                                                        dic_temp_inputs = new Dictionary<InputsType, bool>();
                                                    }

                                                    if (dic_temp_inputs.ContainsKey(InputsType.IGN) == false)
                                                    {
                                                        dic_temp_inputs.Add(InputsType.IGN, gCommon.ign > 0);
                                                    }

                                                    if (dic_temp_inputs.ContainsKey(InputsType.PANIC) == false)
                                                    {
                                                        dic_temp_inputs.Add(InputsType.PANIC, gCommon.panic > 0);
                                                    }

                                                    Type t_inputs_range = typeof(InputsType);

                                                    // Reflection walks every InputsType member, so
                                                    // adding a member to the enum adds an entry here
                                                    // without other changes.
                                                    System.Reflection.FieldInfo[] fields_range = t_inputs_range.GetFields();
                                                    foreach (System.Reflection.FieldInfo field in fields_range)
                                                    {
                                                        // IsLiteral keeps only the enum members and skips
                                                        // the enum's value__ instance field, which GetFields
                                                        // also returns.
                                                        if (field.IsLiteral)
                                                        {
                                                            InputsType input = (InputsType)Enum.Parse(typeof(InputsType), field.Name);

                                                            if (input != InputsType.PANIC &&
                                                                input != InputsType.IGN &&
                                                                dic_temp_inputs.ContainsKey(input) == false)
                                                            {
                                                                // Inputs other than IGN and PANIC read one bit of
                                                                // gCommon.input, at the position given by the enum
                                                                // value minus 3; an input whose value is 5 reads bit
                                                                // 2.
                                                                int idx_inputs = (int)input - 3;
                                                                dic_temp_inputs.Add(input, Convert.ToBoolean((gCommon.input >> idx_inputs) & 1));
                                                            }
                                                        }
                                                    }

                                                    tempRange.DicAlarmInputValueRange.Add(new_time, dic_temp_inputs);
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // CheckPlayMetadata runs on the range clone, and CopyExtTo moves its
                            // extended data into temp, which is what reaches meta at the end.
                            if (metadataUpdated)
                            {
                                tempRange.CheckPlayMetadata();
                                tempRange.CopyExtTo(temp);
                            }
                        }
                        else
                        {
                            // In the live branch the sample's time is the live scroll start, and
                            // no stored records are read.
                            nowTime = temp.RefreshLiveScrollStartTime();

                            if (nowTime == DateTime.MinValue)
                                return;

                            temp.CheckLiveMetadata();
                        }

                        // From here on, both modes fill the display fields from the incoming
                        // sample. The live series dictionaries are only written when
                        // isPlaybackGraph is false.
                        temp.Company = Share.GetStringFromBytes(metadata.company_name);
                        temp.VehicleID = Share.GetStringFromBytes(metadata.vehicle_id);
                        temp.Fps = metadata.fps;

                        // G sensor
                        if (metadata.valid == 2 || metadata.valid >= 3u)
                        {
                            // Reached when valid is 2 or any value of 3 or more; valid 0 and 1
                            // fall through to NP. The decoding matches the stored-record case.
                            double gsensor_x_org = metadata.gs.x_val + (metadata.gs.x_fract / 256.0);
                            double gsensor_x = double.Parse(gsensor_x_org.ToString("0.00"));
                            if (metadata.gs.x_dir > 0) gsensor_x = -1.0 * gsensor_x;

                            double gsensor_y_org = metadata.gs.y_val + (metadata.gs.y_fract / 256.0);
                            double gsensor_y = double.Parse(gsensor_y_org.ToString("0.00"));
                            if (metadata.gs.y_dir > 0) gsensor_y = -1.0 * gsensor_y;

                            double gsensor_z_org = metadata.gs.z_val + (metadata.gs.z_fract / 256.0);
                            double gsensor_z = double.Parse(gsensor_z_org.ToString("0.00"));
                            if (metadata.gs.z_dir > 0) gsensor_z = -1.0 * gsensor_z;

                            temp.FMT_GSensor = string.Format("X: {0:F}  Y: {1:F}  Z: {2:F}", gsensor_x, gsensor_y, gsensor_z);

                            if (!isPlaybackGraph)
                            {
                                // Keyed by nowTime, so a second sample with the same time leaves
                                // the first value in place.
                                if (temp.DicGSensor.ContainsKey(AccelType.X) &&
                                 temp.DicGSensor[AccelType.X].ContainsKey(nowTime) == false)
                                {
                                    temp.DicGSensor[AccelType.X].Add(nowTime, gsensor_x);
                                }

                                if (temp.DicGSensor.ContainsKey(AccelType.Y) &&
                                 temp.DicGSensor[AccelType.Y].ContainsKey(nowTime) == false)
                                {
                                    temp.DicGSensor[AccelType.Y].Add(nowTime, gsensor_y);
                                }

                                if (temp.DicGSensor.ContainsKey(AccelType.Z) &&
                                 temp.DicGSensor[AccelType.Z].ContainsKey(nowTime) == false)
                                {
                                    temp.DicGSensor[AccelType.Z].Add(nowTime, gsensor_z);
                                }
                            }
                        }
                        else
                        {
                            temp.FMT_GSensor = "NP";
                        }

                        // GPS
                        if (metadata.valid == 1 || metadata.valid == 3 || metadata.gps.con == 1)
                        {
                            // This section is entered when valid is 1 or 3 or gps.con is 1.
                            // Without gps.valid equal to 1, only INVALID is shown and no series is
                            // touched.
                            if (metadata.gps.valid == 1)
                            {
                                uint gps_lon_degree = metadata.gps.lon / METADATA_GPS_DEGREE_MULTIPLE;
                                uint gps_lon_mod = metadata.gps.lon - (gps_lon_degree * METADATA_GPS_DEGREE_MULTIPLE);
                                double gps_lon_double = ((double)gps_lon_mod / 600000.0);
                                double newGpsLon = gps_lon_degree + gps_lon_double;

                                // For the text, the remainder is split again by
                                // METADATA_GPS_MINUTE_MULTIPLE into the minute field and a
                                // leftover. The leftover is scaled by METADATA_GPS_UNIT and
                                // divided by 10000 for the second field, which Convert.ToUInt32
                                // rounds to the nearest whole number.
                                ulong tempLon = gps_lon_mod / METADATA_GPS_MINUTE_MULTIPLE;
                                ulong gps_lon_second_mod = gps_lon_mod - (tempLon * METADATA_GPS_MINUTE_MULTIPLE);
                                double gps_lon_second = ((gps_lon_second_mod * METADATA_GPS_UNIT) / 10000.0);

                                if (metadata.gps.lon_ew > 0) newGpsLon = newGpsLon * (-1);

                                uint gps_lat_degree = metadata.gps.lat / METADATA_GPS_DEGREE_MULTIPLE;
                                uint gps_lat_mod = metadata.gps.lat - (gps_lat_degree * METADATA_GPS_DEGREE_MULTIPLE);
                                double gps_lat_double = ((double)gps_lat_mod / 600000.0);
                                double newGpslat = (gps_lat_degree + gps_lat_double);

                                ulong tempLat = gps_lat_mod / METADATA_GPS_MINUTE_MULTIPLE;
                                ulong gps_lat_second_mod = gps_lat_mod - (tempLat * METADATA_GPS_MINUTE_MULTIPLE);
                                double gps_lat_second = ((gps_lat_second_mod * METADATA_GPS_UNIT) / 10000.0);

                                if (metadata.gps.lat_sn > 0) newGpslat = newGpslat * (-1);

                                // GpsDirectionMethod yields an index from 0 to 16, and
                                // GetGpsDirection turns it into a compass label.
                                string gps_dir = GetGpsDirection(GpsDirectionMethod(metadata.gps.course));

                                // The text shows unsigned degree, minute and second fields with an
                                // E/W and an N/S letter, while the signed decimal values go into
                                // the dictionaries.
                                temp.FMT_Gps = string.Format(" LON {0}° {1:D2}' {2:D2}'' {3}  LAT {4}° {5:D2}' {6:D2}'' {7}  {8}",
                                    gps_lon_degree, tempLon, Convert.ToUInt32(gps_lon_second), (metadata.gps.lon_ew > 0) ? "W" : "E",
                                    gps_lat_degree, tempLat, Convert.ToUInt32(gps_lat_second), (metadata.gps.lat_sn > 0) ? "S" : "N",
                                    gps_dir);


                                // DicCurrentGps is replaced on every valid fix by a one-entry map
                                // keyed by temp.NowTime, unlike the accumulating DicGps series,
                                // which is keyed by nowTime.
                                Dictionary<DateTime, Dictionary<GpsType, double>> dicGps = new Dictionary<DateTime, Dictionary<GpsType, double>>();
                                DateTime now = temp.NowTime;
                                dicGps.Add(now, new Dictionary<GpsType, double>());
                                dicGps[now].Add(GpsType.Lat, newGpslat);
                                dicGps[now].Add(GpsType.Lon, newGpsLon);

                                temp.DicCurrentGps = dicGps;

                                if (!isPlaybackGraph)
                                {
                                    if (temp.DicGps.ContainsKey(GpsType.Lon) &&
                                   temp.DicGps[GpsType.Lon].ContainsKey(nowTime) == false)
                                    {
                                        temp.DicGps[GpsType.Lon].Add(nowTime, newGpsLon);
                                    }

                                    if (temp.DicGps.ContainsKey(GpsType.Lat) &&
                                   temp.DicGps[GpsType.Lat].ContainsKey(nowTime) == false)
                                    {
                                        temp.DicGps[GpsType.Lat].Add(nowTime, newGpslat);
                                    }
                                }
                            }
                            else
                            {
                                temp.FMT_Gps = "INVALID";
                            }
                        }
                        else
                        {
                            temp.FMT_Gps = "NP";
                        }

                        // Car Speed
                        double speed = metadata.spd;
                        // A spd_unit of zero or less shows MPH and anything higher shows KPH; the
                        // number itself is not converted.
                        temp.FMT_Speed = string.Format("{0}  {1}", speed, (metadata.spd_unit <= 0) ? "MPH" : "KPH");

                        if (!isPlaybackGraph)
                        {
                            if (temp.DicSpeed.ContainsKey(nowTime) == false)
                            {
                                temp.DicSpeed.Add(nowTime, speed);
                            }
                        }

                        // Key Input Signal
                        string infoText = Share.GetStringFromBytes(metadata.text_msg);
                        // An empty message leaves FMT_InfoText as it already was on temp.
                        if (infoText != string.Empty)
                        {
                            temp.FMT_InfoText = infoText;
                        }

                        temp.FMT_McuVersion = Share.GetStringFromBytes(metadata.mcu_fw_ver);
                        temp.FMT_FirmwareVersion = ParseFirmwareVersion(metadata.fw_ver);
                        // Channel numbers are one-based; see ParseActiveCH.
                        temp.FMT_ActiveCH = ParseActiveCH(metadata.rec_map);

                        // The voltage fraction is in sixteenths: sys_volt 12 with sys_volt_fract 4
                        // gives 12.25 and shows as 12.25 V.
                        double sys_volt_org = metadata.sys_volt + (metadata.sys_volt_fract / 16.0);
                        double sys_volt = double.Parse(sys_volt_org.ToString("0.00"));
                        temp.FMT_SystemVolt = string.Format("{0:F} V", sys_volt);

                        // Working Temperature
                        string sys_temp_string = string.Format("{0}.{1:D2}", metadata.sys_temp & 0x7F, metadata.sys_temp_fract * 25);
                        // Bit 7 of sys_temp is the sign and the low seven bits are the whole
                        // degrees; the fraction field times 25 fills two digits. Example: sys_temp
                        // 133 with fract 2 builds 5.50, and because bit 7 is set, it shows -5.50°
                        // C.
                        if ((metadata.sys_temp & 128) > 0)
                        {
                            temp.FMT_SystemTemp = string.Format("-{0}° C", sys_temp_string);
                        }
                        else
                        {
                            temp.FMT_SystemTemp = string.Format("{0}° C", sys_temp_string);
                        }

                        // HDD Temperature
                        string hdd_temp_string = string.Format("{0}.{1:D2}", metadata.hd_temp & 0x7F, metadata.hd_temp_fract * 25);
                        // The HDD temperature uses the same sign-bit layout as the system
                        // temperature.
                        if ((metadata.hd_temp & 128) > 0)
                        {
                            temp.FMT_HDDTemp = string.Format("-{0}° C", hdd_temp_string);
                        }
                        else
                        {
                            temp.FMT_HDDTemp = string.Format("{0}° C", hdd_temp_string);
                        }

                        if (!isPlaybackGraph)
                        {
                            // The strings are built with a literal '.', so they are parsed with
                            // the invariant culture. The sign is reapplied from bit 7 because the
                            // string holds only the magnitude.
                            double temp_system = ((metadata.sys_temp & 128) > 0 ? -1.0 : 1.0) * double.Parse(sys_temp_string, CultureInfo.InvariantCulture);
                            double temp_hdd = ((metadata.hd_temp & 128) > 0 ? -1.0 : 1.0) * double.Parse(hdd_temp_string, CultureInfo.InvariantCulture);

                            if (temp.DicSystemVolt.ContainsKey(nowTime) == false)
                            {
                                temp.DicSystemVolt.Add(nowTime, sys_volt);
                            }

                            if (temp.DicTemperature.ContainsKey(TemperatureType.System) &&
                                temp.DicTemperature[TemperatureType.System].ContainsKey(nowTime) == false)
                            {
                                temp.DicTemperature[TemperatureType.System].Add(nowTime, temp_system);
                            }

                            if (temp.DicTemperature.ContainsKey(TemperatureType.HDD) &&
                                temp.DicTemperature[TemperatureType.HDD].ContainsKey(nowTime) == false)
                            {
                                temp.DicTemperature[TemperatureType.HDD].Add(nowTime, temp_hdd);
                            }
                        }

                        // Other Status
                        temp.FMT_Others = "NO DATA";

                        // Alarm Input Signal
                        Type t_inputs = typeof(InputsType);

                        // Rebuilt on every call, these maps hold a label and a state for each
                        // InputsType member. The value map is also stored in the
                        // DicAlarmInputValue series.
                        Dictionary<InputsType, string> dicInputText = new Dictionary<InputsType, string>();
                        Dictionary<InputsType, bool> dicInputValue = new Dictionary<InputsType, bool>();

                        System.Reflection.FieldInfo[] fields = t_inputs.GetFields();
                        foreach (System.Reflection.FieldInfo field in fields)
                        {
                            if (field.IsLiteral)
                            {
                                InputsType input = (InputsType)Enum.Parse(typeof(InputsType), field.Name);

                                // Same bit position rule as for stored records: enum value minus
                                // 3.
                                int idx_inputs = (int)input - 3;
                                if (input == InputsType.IGN)
                                {
                                    // IGN and PANIC get fixed labels. IGN is on for any non-zero
                                    // ign, and PANIC follows bit 0 of alarm_map.
                                    dicInputText.Add(input, "IGN");
                                    dicInputValue.Add(input, Convert.ToBoolean(metadata.ign));
                                }
                                else if (input == InputsType.PANIC)
                                {
                                    dicInputText.Add(input, "PB");
                                    dicInputValue.Add(input, Convert.ToBoolean(metadata.alarm_map & 1));
                                }
                                else if (((idx_inputs * 2) + 1) < metadata.alarm_disp.Length)
                                {
                                    // Each label is two characters from the first 24 bytes of
                                    // alarm_disp, with nulls turned into spaces. Example: an input
                                    // with value 4 takes characters 2 and 3 as its label and bit 1
                                    // of alarm_in as its state.
                                    string inputText = Share.GetStringFromBytes(metadata.alarm_disp, 24).Replace('\0', ' ');
                                    dicInputText.Add(input, string.Concat(inputText[idx_inputs * 2], inputText[idx_inputs * 2 + 1]));
                                    dicInputValue.Add(input, Convert.ToBoolean((metadata.alarm_in >> idx_inputs) & 1));
                                }
                                else
                                {
                                    // When alarm_disp is too short for this input's two
                                    // characters, the label is empty but the state is still read.
                                    dicInputText.Add(input, string.Empty);
                                    dicInputValue.Add(input, Convert.ToBoolean((metadata.alarm_in >> idx_inputs) & 1));
                                }
                            }
                        }

                        temp.FMT_AlarmInputValue = dicInputValue;
                        temp.FMT_AlarmInputText = dicInputText;

                        if (!isPlaybackGraph)
                        {
                            if (temp.DicAlarmInputValue.ContainsKey(nowTime) == false)
                            {
                                temp.DicAlarmInputValue.Add(nowTime, dicInputValue);
                            }
                        }

                        // Writes the finished clone back into the per-device object while the lock
                        // is still held.
                        temp.CopyTo(meta, true);

                        // The shared _MetadataCallback gets a second copy, in the other CopyTo
                        // mode, only when its DeviceHandle is this same device.
                        if (SDKShell._MetadataCallback != null &&
                            ptr == SDKShell._MetadataCallback.DeviceHandle)
                        {
                            temp.CopyTo(SDKShell._MetadataCallback.MetadataParse, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure in the steps above skips both copies. It is reported through
                        // _ErrorHandling when a handler is set, and otherwise dropped.
                        if (SDKShell._ErrorHandling != null)
                        {
                            SDKShell._ErrorHandling(string.Concat("MetaCallback Exception: ", ex.Message), new EventArgs());
                        }
                    }
                }
            }

            /// <summary>
            /// Splits the 0 to 3600 course range into eight 450-wide bands. Within band i, a course
            /// less than 112.5 from the lower edge gives 2i, one less than 112.5 from the upper
            /// edge gives 2i+2, and the middle gives 2i+1. Example: 1000 gives 4 (E), 1200 gives 5
            /// (ESE) and 1300 gives 6 (SE). Values below 0, or 3600 and above, return 0.
            /// </summary>
            private static int GpsDirectionMethod(int degree)
            {
                for (int i = 0; i < 8; i++)
                {
                    if (degree >= i * 450 && degree < 450 * (i + 1))
                    {
                        if (degree == i * 450)
                        {
                            return 2 * i;
                        }
                        else if (Math.Abs(degree - (i * 450)) * 10 < 1125)
                        {
                            return 2 * i;
                        }
                        else if (Math.Abs(degree - ((i + 1) * 450)) * 10 < 1125)
                        {
                            return 2 * (i + 1);
                        }
                        else
                        {
                            return 2 * i + 1;
                        }
                    }
                }

                return 0;
            }

            /// <summary>
            /// Index 16, which GpsDirectionMethod returns for courses just below 3600 such as 3500,
            /// has no case of its own and falls to the default N.
            /// </summary>
            private static string GetGpsDirection(int index)
            {
                int rValue = index;
                switch (rValue)
                {
                    case 0:
                        return "N";
                    case 1:
                        return "NNE";
                    case 2:
                        return "NE";
                    case 3:
                        return "ENE";
                    case 4:
                        return "E";
                    case 5:
                        return "ESE";
                    case 6:
                        return "SE";
                    case 7:
                        return "SSE";
                    case 8:
                        return "S";
                    case 9:
                        return "SSW";
                    case 10:
                        return "SW";
                    case 11:
                        return "WSW";
                    case 12:
                        return "W";
                    case 13:
                        return "WNW";
                    case 14:
                        return "NW";
                    case 15:
                        return "NNW";
                    default:
                        return "N";
                }
            }

            /// <summary>
            /// Shows bits 24 to 31, 16 to 23 and 0 to 7 as two-digit fields, and bits 8 to 15 do
            /// not appear. Example: 0x01020003 gives 01.02.03.
            /// </summary>
            private static string ParseFirmwareVersion(uint value)
            {
                return string.Format("{0:D2}.{1:D2}.{2:D2}", (value >> 6 * 4), ((value >> 4 * 4) & 255), (value & 255));
            }

            /// <summary>
            /// Lists the set bits among the low 16 as one-based channel numbers: 5 (bits 0 and 2)
            /// gives 1, 3, and 0 gives an empty string.
            /// </summary>
            private static string ParseActiveCH(uint value)
            {
                string ch = string.Empty;

                for (int i = 0; i < 16; ++i)
                {
                    if (((value >> i) & 1) == 0)
                        continue;

                    string temp = (i + 1).ToString();
                    ch += ch != string.Empty ? ", " + temp : temp;
                }

                return ch;
            }

        }

        public delegate void AsyncCallback(object obj);

        /// <summary>
        /// Carries an AsyncDiskmapCallback alongside the device, time range and scale.
        /// </summary>
        private delegate void AsyncOpenMultiFileSearchDiskmap(Device device, DateTime startTime, DateTime endTime, DiskmapScale dwScaleType, AsyncDiskmapCallback async);

        public delegate void AsyncDiskmapCallback(DateTime startTime, bool resetSelectedDates, List<DISKMAP_T_P2> diskmapList);

        /// <summary>
        /// These three delegates take the CallbackClass instance and the device handle first, and
        /// pass their header, metadata or data pointer by ref.
        /// </summary>
        internal delegate int DeviceFrameCallback(CallbackClass hInstance, IntPtr hDevice, int iHdrType, ref System.IntPtr pHeader, int iFrmLen, string pFrame);
        internal delegate int DeviceMetadataCallback(CallbackClass hInstance, IntPtr hDevice, int iMetaType, ref System.IntPtr pMetadata);

        internal delegate int DeviceStatusCallback(CallbackClass hInstance, IntPtr hDevice, int iType, ref IntPtr pData);
    }
}
