using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Ui.Data;
using Ui.SDK;
using MapControl;

namespace Ui.Controls
{
    /// <summary>
    /// The GPS panel. In playback it draws the device's GPS route of the day of
    /// CurrentGpsDateTime, marks the searched events on that route and moves the car with the
    /// bound metadata GPS reading; in live view it only moves the car. A click on an event
    /// marker or on the route sets PlaybackTime and raises EventMarkerClickedEvent or
    /// PathClickedEvent, so the owner can seek there.
    /// </summary>
    public partial class GpsControl : UserControl
    {
        private delegate void AsyncLoadRoute(Device device, DateTime day, uint fragId, int version);
        private delegate void UiThreadDelegate();

        private readonly ViewType _ViewType;
        private readonly Device _Device;
        /// <summary>
        /// One GPS search at a time: the device's search handle is shared by the searches.
        /// </summary>
        private readonly object _SearchLock = new object();
        private string _DeviceKey = string.Empty;
        private DateTime? _PlaybackTime = null;
        private DateTime _CurrentGpsDateTime;
        private uint _CurrentFragId;
        private List<EVENT_T_P2> _CurrentSearchAllEventList = new List<EVENT_T_P2>();
        private bool _IsMouseUsing = false;
        private bool _IsCarDrawn = false;
        private volatile bool _IsUnloaded = false;

        /// <summary>
        /// Raised by every route load; a search or a drawing of an older load is dropped.
        /// </summary>
        private volatile int _RouteVersion = 0;
        private DateTime _RouteDay = DateTime.MinValue;
        private uint _RouteFragId;
        /// <summary>
        /// The drawn route, in time order, without repeats of the same position.
        /// </summary>
        private List<GPS_T_P2> _Route = new List<GPS_T_P2>();

        public event EventHandler EventMarkerClickedEvent;
        public event EventHandler PathClickedEvent;

        /// <summary>
        /// The route of the day of device.PlayBackTime is loaded at once, for fragment fragId.
        /// </summary>
        public GpsControl(ViewType viewType, Device device, uint fragId)
        {
            InitializeComponent();

            _ViewType = viewType;
            _Device = device;
            _CurrentFragId = fragId;
            CurrentGpsDateTime = Share.ConvertToDateTime(device.PlayBackTime);
        }

        #region Property

        public string DeviceKey
        {
            get { return _DeviceKey; }
            set { _DeviceKey = value; }
        }

        /// <summary>
        /// The time of the last clicked event marker or route point; null before any click.
        /// </summary>
        public DateTime? PlaybackTime
        {
            get { return _PlaybackTime; }
        }

        /// <summary>
        /// True while the mouse is over an event marker, the route or the car.
        /// </summary>
        public bool IsMouseUsing
        {
            get { return _IsMouseUsing; }
        }

        /// <summary>
        /// Events marked on the route; read again whenever the markers are redrawn.
        /// </summary>
        public List<EVENT_T_P2> CurrentSearchAllEventList
        {
            get { return _CurrentSearchAllEventList; }
            set { _CurrentSearchAllEventList = value; }
        }

        /// <summary>
        /// The fragment of the next route load. Set it before CurrentGpsDateTime, which loads.
        /// </summary>
        public uint CurrentFragId
        {
            get { return _CurrentFragId; }
            set { _CurrentFragId = value; }
        }

        /// <summary>
        /// The time shown on the map. A new day or fragment loads that day's route; within the
        /// loaded route the car is put at this time.
        /// </summary>
        public DateTime CurrentGpsDateTime
        {
            get { return _CurrentGpsDateTime; }
            set
            {
                _CurrentGpsDateTime = value;
                if (_ViewType == ViewType.LIVE_VIEW)
                {
                    return;
                }

                if (value.Date != _RouteDay || _CurrentFragId != _RouteFragId)
                {
                    LoadRoute();
                }
                else
                {
                    ShowCarAt(Share.ConvertToTimeStamp(value));
                }
            }
        }

        /// <summary>
        /// Current GPS reading from the metadata: one time with its latitude and longitude.
        /// </summary>
        public static readonly DependencyProperty CurrentGpsProperty =
            DependencyProperty.Register("CurrentGps",
            typeof(Dictionary<DateTime, Dictionary<GpsType, double>>),
            typeof(GpsControl),
            new PropertyMetadata(new PropertyChangedCallback(OnCurrentGpsChanged)));

        public Dictionary<DateTime, Dictionary<GpsType, double>> CurrentGps
        {
            get { return (Dictionary<DateTime, Dictionary<GpsType, double>>)GetValue(CurrentGpsProperty); }
            set { SetValue(CurrentGpsProperty, value); }
        }

        /// <summary>
        /// The owner flips this when an event search finishes; each change redraws the event
        /// markers from CurrentSearchAllEventList.
        /// </summary>
        public static readonly DependencyProperty SearchEventFinishToGPSProperty =
            DependencyProperty.Register("SearchEventFinishToGPS",
            typeof(bool),
            typeof(GpsControl),
            new PropertyMetadata(false, new PropertyChangedCallback(OnSearchEventFinishToGPSChanged)));

        public bool SearchEventFinishToGPS
        {
            get { return (bool)GetValue(SearchEventFinishToGPSProperty); }
            set { SetValue(SearchEventFinishToGPSProperty, value); }
        }

        #endregion

        #region Property Changed

        private static void OnCurrentGpsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GpsControl c = d as GpsControl;
            Dictionary<DateTime, Dictionary<GpsType, double>> dic = e.NewValue as Dictionary<DateTime, Dictionary<GpsType, double>>;
            // The car stays still while the mouse is on the map's markers, so they can be clicked.
            if (c == null || dic == null || c._IsMouseUsing)
            {
                return;
            }

            foreach (KeyValuePair<DateTime, Dictionary<GpsType, double>> item in dic)
            {
                if (item.Value.ContainsKey(GpsType.Lat) && item.Value.ContainsKey(GpsType.Lon))
                {
                    c.PlaceCar(Share.ConvertToTimeStamp(item.Key), item.Value[GpsType.Lat], item.Value[GpsType.Lon]);
                }
            }
        }

        private static void OnSearchEventFinishToGPSChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GpsControl c = d as GpsControl;
            if (c != null)
            {
                c.MarkEvents();
            }
        }

        #endregion

        #region Route

        /// <summary>
        /// Clears the map and searches the route of the current day and fragment off the UI
        /// thread; DrawRoute draws it when it arrives.
        /// </summary>
        private void LoadRoute()
        {
            _RouteDay = _CurrentGpsDateTime.Date;
            _RouteFragId = _CurrentFragId;
            _Route = new List<GPS_T_P2>();
            _RouteVersion++;

            gMap.ClearPath();
            gMap.ClearEvents();

            AsyncLoadRoute asyncLoadRoute = LoadRouteMethod;
            asyncLoadRoute.BeginInvoke(_Device, _RouteDay, _RouteFragId, _RouteVersion, null, null);
        }

        private void LoadRouteMethod(Device device, DateTime day, uint fragId, int version)
        {
            List<GPS_T_P2> list;
            lock (_SearchLock)
            {
                if (version != _RouteVersion || _IsUnloaded)
                {
                    return;
                }
                list = SDKShell.OpenDeviceSearchGps(device, day, day.AddDays(1).AddSeconds(-1), fragId);
                SDKShell.CloseDeviceSearchGps(device);
            }

            // Points at 0,0 carry no position; repeats of one position (a parked car) are kept
            // once, at their first time.
            list.Sort((a, b) => a.nTime.CompareTo(b.nTime));
            List<GPS_T_P2> route = new List<GPS_T_P2>();
            foreach (GPS_T_P2 gps in list)
            {
                if (gps.uiLat == 0 && gps.uiLon == 0)
                {
                    continue;
                }
                if (route.Count > 0)
                {
                    GPS_T_P2 last = route[route.Count - 1];
                    if (last.uiLat == gps.uiLat && last.uiLon == gps.uiLon && last.nLat_sn == gps.nLat_sn && last.nLon_ew == gps.nLon_ew)
                    {
                        continue;
                    }
                }
                route.Add(gps);
            }

            // The map ignores every call until its page has loaded.
            while (gMap.IsMapConnected && !gMap.IsMapLoadCompleted && !_IsUnloaded && version == _RouteVersion)
            {
                Thread.Sleep(10);
            }

            Dispatcher.BeginInvoke(DispatcherPriority.Normal, (UiThreadDelegate)delegate
            {
                DrawRoute(route, version);
            });
        }

        /// <summary>
        /// Draws the route as one path piece per pair of points, each piece carrying the time of
        /// its first point, then the event markers and the car at CurrentGpsDateTime.
        /// </summary>
        private void DrawRoute(List<GPS_T_P2> route, int version)
        {
            if (version != _RouteVersion)
            {
                return;
            }
            _Route = route;

            if (route.Count == 0)
            {
                gMap.IsNoGpsData(true);
                return;
            }

            gMap.SetLocation(GetLat(route[0]), GetLon(route[0]));
            for (int i = 1; i < route.Count; i++)
            {
                gMap.DrawPath(route[i - 1].nTime, GetLat(route[i - 1]), GetLon(route[i - 1]), GetLat(route[i]), GetLon(route[i]), route.Count - 1);
            }

            MarkEvents();
            ShowCarAt(Share.ConvertToTimeStamp(_CurrentGpsDateTime));
        }

        /// <summary>
        /// Marks each event of the route's day at the last route point at or before its start.
        /// </summary>
        private void MarkEvents()
        {
            gMap.ClearEvents();
            if (_Route.Count == 0 || _CurrentSearchAllEventList == null)
            {
                return;
            }

            // A copy, as the owner's search thread may change the list meanwhile.
            foreach (EVENT_T_P2 ev in _CurrentSearchAllEventList.ToArray())
            {
                if (Share.ConvertToDateTime(ev.nStartTime).Date != _RouteDay)
                {
                    continue;
                }
                GPS_T_P2 gps = _Route[FindRouteIndex(ev.nStartTime)];
                gMap.MarkEvent(ev.nStartTime, (int)ev.uiEventType, ev.uiExt, GetLat(gps), GetLon(gps));
            }
        }

        private void ShowCarAt(int timestamp)
        {
            if (_Route.Count == 0)
            {
                return;
            }
            GPS_T_P2 gps = _Route[FindRouteIndex(timestamp)];
            PlaceCar(timestamp, GetLat(gps), GetLon(gps));
        }

        /// <summary>
        /// Index of the last route point at or before timestamp; 0 before the first point.
        /// </summary>
        private int FindRouteIndex(int timestamp)
        {
            int low = 0;
            int high = _Route.Count - 1;
            while (low < high)
            {
                int mid = (low + high + 1) / 2;
                if (_Route[mid].nTime <= timestamp)
                {
                    low = mid;
                }
                else
                {
                    high = mid - 1;
                }
            }
            return low;
        }

        /// <summary>
        /// Draws the car the first time the map can show it, and moves it after that.
        /// </summary>
        private void PlaceCar(int timestamp, double lat, double lng)
        {
            if (!gMap.IsMapConnected || !gMap.IsMapLoadCompleted)
            {
                return;
            }

            if (!_IsCarDrawn)
            {
                gMap.DrawCar(lat, lng);
                _IsCarDrawn = true;
            }
            else if (_ViewType == ViewType.LIVE_VIEW)
            {
                gMap.MoveCar(lat, lng);
            }
            else
            {
                gMap.MoveCar(timestamp, lat, lng);
            }
        }

        private static double GetLat(GPS_T_P2 gps)
        {
            return SDKShell.ConvertLonLatValueToDouble(gps.uiLat, gps.nLat_sn);
        }

        private static double GetLon(GPS_T_P2 gps)
        {
            return SDKShell.ConvertLonLatValueToDouble(gps.uiLon, gps.nLon_ew);
        }

        #endregion

        #region Map Event

        private void GMap_EventMarkerClicked(object sender, GpsMap.GpsEventArgs e)
        {
            _PlaybackTime = Share.ConvertToDateTime(e.Timestamp);
            if (EventMarkerClickedEvent != null)
            {
                EventMarkerClickedEvent(this, EventArgs.Empty);
            }
        }

        private void GMap_EventPathClicked(object sender, GpsMap.GpsEventArgs e)
        {
            _PlaybackTime = Share.ConvertToDateTime(e.Timestamp);
            if (PathClickedEvent != null)
            {
                PathClickedEvent(this, EventArgs.Empty);
            }
        }

        private void GMap_MouseOver(object sender, GpsMap.GpsEventArgs e)
        {
            _IsMouseUsing = true;
        }

        private void GMap_MouseOut(object sender, GpsMap.GpsEventArgs e)
        {
            _IsMouseUsing = false;
        }

        /// <summary>
        /// The map disposes its browser when unloaded, so nothing more is loaded or drawn.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            _IsUnloaded = true;
        }

        #endregion
    }
}
