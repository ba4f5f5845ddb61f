/*
 * Hosts a browser-based map inside a WPF user control and drives it in both directions. C# methods
 * call named script functions on a local HTML page through InvokeScript, and the page calls back
 * through a COM-visible scripting object whose methods forward to internal methods that raise .NET
 * events. The constructor checks for a network connection and a TCP connection to the map host,
 * and only then loads the local page and attaches the scripting object. Every map call is gated by
 * IsReadyToWork, which needs a live browser, a successful connectivity check and a load-complete
 * signal that only the page can send. RefreshMap and ClearAllMarkerOnMap re-run the connectivity
 * check, so one failed check makes later map calls no-ops until a check succeeds again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.IO;
using System.ComponentModel;

namespace MapControl
{
    /// <summary>
    /// GpsMap.xaml 的互動邏輯
    /// </summary>
    public partial class GpsMap : UserControl
    {
        /// <summary>
        /// Default false; while true, both MoveCar overloads re-center the map after each move.
        /// CenterOnVehicle sets it and a drag reported by the page clears it.
        /// </summary>
        public static readonly DependencyProperty IsCenterVehicleProperty =
            DependencyProperty.Register("IsCenterVehicle", typeof(bool), typeof(GpsMap), new PropertyMetadata(false));
        [Flags]
        enum InternetGetConnectedStateFlags
        {
            INTERNET_CONNECTION_MODEM = 0x1,
            INTERNET_CONNECTION_LAN = 0x2,
            INTERNET_CONNECTION_PROXY = 0x4,
            INTERNET_CONNECTION_RAS_INSTALLED = 0x10,
            INTERNET_CONNECTION_OFFLINE = 0x20,
            INTERNET_CONNECTION_CONFIGURED = 0x40
        }
        /// <summary>
        /// Parameterless delegate used to wrap lambdas for Dispatcher.BeginInvoke, which takes a
        /// Delegate and cannot accept a lambda directly.
        /// </summary>
        private delegate void UiThreadDelegate();
        /// <summary>
        /// The wininet call reports whether the machine has any network connection; the flags it
        /// returns in Description are discarded.
        /// </summary>
        [DllImport("wininet.dll", SetLastError = true)]
        private extern static bool InternetGetConnectedState(out InternetGetConnectedStateFlags Description, Int32 ReservedValue);
        private bool IsMapConnectedToInternet()
        {
            InternetGetConnectedStateFlags Description;
            return InternetGetConnectedState(out Description, 0);
        }
        #region "Field properties"
        public bool IsCenterVehicle
        {
            get { return (bool)GetValue(IsCenterVehicleProperty); }
            set { SetValue(IsCenterVehicleProperty, value); }
        }

        /// <summary>
        /// Changing this value pushes the new mode to the page through OnEditModeChanged, but only
        /// once the map is ready; changes made earlier are never sent.
        /// </summary>
        public static readonly DependencyProperty IsEditModeProperty =
            DependencyProperty.Register("IsEditMode", typeof(bool), typeof(GpsMap), new PropertyMetadata(false, new PropertyChangedCallback(OnEditModeChanged)));
        public bool IsEditMode
        {
            get { return (bool)GetValue(IsEditModeProperty); }
            set { SetValue(IsEditModeProperty, value); }
        }

        /// <summary>
        /// Defaults to 8; each change is clamped to 0–17 and sent to the page by
        /// OnZoomLevelChanged.
        /// </summary>
        public static readonly DependencyProperty ZoomLevelProperty =
            DependencyProperty.Register("ZoomLevel", typeof(int), typeof(GpsMap), new PropertyMetadata(8, new PropertyChangedCallback(OnZoomLevelChanged)));

        public int ZoomLevel
        {
            get { return (int)GetValue(ZoomLevelProperty); }
            set { SetValue(ZoomLevelProperty, value); }
        }
        #endregion

        #region "event decleration"

        /// <summary>
        /// Each constructor fills only the fields for one kind of map event and leaves the rest at
        /// 0 or null. Example: a marker click carries only Timestamp, and mouse-out events carry
        /// nothing.
        /// </summary>
        public class GpsEventArgs : EventArgs
        {
            private int _EventType;
            public int EventType
            {
                get { return _EventType; }
            }
            private int _TimeStamp;
            public int Timestamp
            {
                get { return _TimeStamp; }
            }
            private uint _Ext;
            public uint Ext
            {
                get { return _Ext; }
            }
            private string _Address;
            public string Address
            {
                get { return _Address; }
            }

            private double _NorthEastLat;
            public double NorthEastLat
            {
                get { return _NorthEastLat; }
            }
            private double _NorthEastLng;
            public double NorthEastLng
            {
                get { return _NorthEastLng; }
            }
            private double _SouthWestLat;
            public double SouthWestLat
            {
                get { return _SouthWestLat; }
            }
            private double _SouthWestLng;
            public double SouthWestLng
            {
                get { return _SouthWestLng; }
            }

            /// <summary>
            /// 滑鼠移出事件
            /// </summary>
            public GpsEventArgs()
            {
            }

            /// <summary>
            /// Marker 點擊及路徑滑鼠事件
            /// </summary>
            public GpsEventArgs(int timestamp)
            {
                _TimeStamp = timestamp;
            }
            /// <summary>
            /// 車體滑鼠事件
            /// </summary>
            public GpsEventArgs(int timestamp,string address)
            {
                _TimeStamp = timestamp;
                _Address = address;
            }
            /// <summary>
            /// Marker MouseOver
            /// </summary>
            public GpsEventArgs(int timestamp, int eventType, uint ext)
            {
                _TimeStamp = timestamp;
                _EventType = eventType;
                _Ext = ext;
            }
            /// <summary>
            /// 拖拉地圖領域
            /// </summary>
            public GpsEventArgs(double northEastLag, double northEastLng, double southWestLat, double southWestLng)
            {
                _NorthEastLat = northEastLag;
                _NorthEastLng = northEastLng;
                _SouthWestLat = southWestLat;
                _SouthWestLng = southWestLng;
            }
        }
        public delegate void GpsEventHandler(object sender, GpsEventArgs e);


        /// <summary>
        /// 所有點擊Map事件將會經過這裡傳遞出去
        /// </summary>
        public event GpsEventHandler EventCarMarkerClicked;
        public event GpsEventHandler EventCarMakerMouseOver;
        public event GpsEventHandler EventCarMakerMouseOut;
        public event GpsEventHandler EventMarkerClicked;
        public event GpsEventHandler EventMakerMouseOver;
        public event GpsEventHandler EventMakerMouseOut;
        public event GpsEventHandler EventPathClicked;
        public event GpsEventHandler EventPathMouseOver;
        public event GpsEventHandler EventPathMouseOut;
        public event GpsEventHandler EventDrawingRectangle;
        public event GpsEventHandler EventDrawRectangleFinished;
        #endregion

        #region "Fields"
        /// <summary>
        /// Limits of the zoom sent to the page.
        /// </summary>
        private const int MaxZoomLevel = 17;
        private const int MinZoomLevel = 0;

        /// <summary>
        /// Created only when the constructor reaches the connected path; the page reaches its
        /// methods through the browser's scripting object.
        /// </summary>
        private ObjectForScriptingHelper helper;
        private bool _IsMapConnected = false;
        /// <summary>
        /// Becomes true only when the page calls IsInitialFinished(true), so map calls made before
        /// the page finishes loading are dropped.
        /// </summary>
        private bool _IsMapLoadCompleted = false;
        #endregion


        /// <summary>
        /// GpsMap Constructor
        /// </summary>
        public GpsMap()
        {
            InitializeComponent();
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                try
                {
                    // If there is no network at all, the constructor returns early, so the page is
                    // never loaded and the map can never become ready in this instance.
                    if (!IsMapConnectedToInternet())//檢查是否有連上網路
                    {
                        _IsMapConnected = false;
                        this.myBrowser.Visibility = Visibility.Collapsed;
                        this.txtMsg.Visibility = Visibility.Visible;
                        return;
                    }

                    // Connect throws when the host cannot be reached, so an unreachable host lands
                    // in the catch below with _IsMapConnected still false.
                    if (!IsConnectAvailable())//連到GoogleMap
                    {
                        _IsMapConnected = false;
                        this.myBrowser.Visibility = Visibility.Collapsed;
                        this.txtMsg.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        _IsMapConnected = true;
                        this.myBrowser.Visibility = Visibility.Visible;
                        this.txtMsg.Visibility = Visibility.Collapsed;
                    }

                    if (_IsMapConnected)
                    {
                        //將地圖的起始頁面設成mapDefaultPage.html
                        string filapath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"mapDefaultPage.html");
                        // The page is loaded from the application's base directory, so
                        // mapDefaultPage.html must be deployed beside the executable.
                        myBrowser.Navigate(new Uri(filapath, UriKind.Absolute));
                        helper = new ObjectForScriptingHelper(this);
                        this.myBrowser.ObjectForScripting = helper;
                    }
                }
                catch (Exception Ex)
                {
                    // Any failure, including the socket exception from IsConnectAvailable, is only
                    // written to the console, and the control stays unconnected.
                    Console.WriteLine("GpsMap Exception: " + Ex.Message);
                }
            }
        }


        /// <summary>
        /// Opens a TCP connection to port 80 of the map host and blocks until it connects or
        /// throws; the client is closed afterwards, and the result is also stored in _IsMapConnected.
        /// </summary>
        private bool IsConnectAvailable()
        {
            using (System.Net.Sockets.TcpClient tcpc = new System.Net.Sockets.TcpClient())
            {
                tcpc.Connect("maps.google.com", 80);
                _IsMapConnected = tcpc.Connected;
            }
            // TcpClient.Connect either connects or throws, so in practice this returns true, and
            // callers treat the exception as "not connected".
            return _IsMapConnected;       
        }
        public bool IsMapConnected
        {
            get { return _IsMapConnected; }
        }
        public bool IsMapLoadCompleted
        {
            get { return _IsMapLoadCompleted; }
        }

        /// <summary>
        /// 項解構函數釋放 WebBrowser 資源
        /// </summary>
        private void GpsMap_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.myBrowser == null)
                return;

            // The browser is not recreated anywhere in this class, so after unload the null check
            // in IsReadyToWork skips every map call.
            this.myBrowser.Dispose();
            this.myBrowser = null;
        }

        /// <summary>
        /// 三種條件必須完合才能進行地圖的操作：
        /// 1.myBrowser != null
        /// 2.檢查地圖是否有連上網際網路
        /// 3.地圖是否有初始化完成
        /// </summary>
        /// <returns></returns>
        private bool IsReadyToWork()
        {
            // Every map call is silently skipped until all three hold; _IsMapLoadCompleted
            // becomes true only when the page calls IsInitialFinished(true) through the scripting
            // helper.
            return (myBrowser != null && _IsMapConnected && _IsMapLoadCompleted);
        }

        /// <summary>
        /// 是否要重畫地圖
        /// </summary>
        public void RefreshMap(bool noCache)
        {
            try
            {
                if (this.IsReadyToWork())
                    myBrowser.InvokeScript("clearAllOverlay");
            }
            catch (Exception Ex)
            {
                Console.WriteLine(Ex.StackTrace);
            }
            
            try
            {
                // Each refresh opens a new blocking TCP connection. If it fails, the flag drops to
                // false and every gated call is skipped until a later check succeeds.
                _IsMapConnected = IsConnectAvailable();
            }
            catch (Exception)
            {
                _IsMapConnected = false;
            }

        }

        //clean all marker on map exclude Car Marker
        public void ClearAllMarkerOnMap()
        {
            try
            {
                if (this.IsReadyToWork())
                    myBrowser.InvokeScript("clearEventMarker");
            }
            catch (Exception Ex)
            {
                Console.WriteLine(Ex.StackTrace);
            }

            try
            {
                // Same reconnection check as in RefreshMap; a failure here also disables all later
                // map calls.
                _IsMapConnected = IsConnectAvailable();
            }
            catch (Exception)
            {
                _IsMapConnected = false;
            }
        }   

        /// <summary>
        /// 草稿功能切換時，地圖模式改變
        /// </summary>
        private static void OnEditModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GpsMap gpsMap = d as GpsMap;
            // The ready check runs before queueing, so the mode is dropped rather than deferred if
            // the page has not loaded yet.
            if (!gpsMap.IsReadyToWork())
                return;

            bool isEdit = (bool)e.NewValue;
            // The script call is queued on the control's dispatcher and runs after this callback
            // returns, not inline.
            gpsMap.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new UiThreadDelegate(() => {
                gpsMap.myBrowser.InvokeScript("editModeChanged", new object[] { isEdit });
            }));
        }


        /// <summary>
        /// ZoomLevel 只能在 0-17 之間
        /// </summary>
        private static void OnZoomLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GpsMap gpsMap = d as GpsMap;
            if (!gpsMap.IsReadyToWork())
                return;

            // Only the value sent to the page is clamped; the property keeps what was set.
            // Example: setting ZoomLevel to 20 sends setZoom(17), yet ZoomLevel still reads 20.
            int value = (int)e.NewValue;
            if (value > MaxZoomLevel)
                value = MaxZoomLevel;
            else if (value < MinZoomLevel)
                value = MinZoomLevel;

            gpsMap.myBrowser.InvokeScript("setZoom", new object[] { value });
        }

        /// <summary>
        /// 沒有收到資料時，停用地圖和顯示
        /// </summary>
        /// <param name="isNoData"></param>
        public void IsNoGpsData(bool isNoData)
        {
            if (!IsReadyToWork())
                return;

            // Only a true argument does anything: the page then gets false for the loading mask.
            // Passing false sends nothing.
            if (isNoData)
                myBrowser.InvokeScript("setLoadingMaskDisplay", new object[] { !isNoData });
        }


        /// <summary>
        /// 移到車體到中心點
        /// </summary>
        public void CenterOnVehicle()
        {
            if (!IsReadyToWork())
                return;
            // Following is turned on before centering, so later MoveCar calls keep the vehicle
            // centered until the page reports a drag.
            IsCenterVehicle = true;
            myBrowser.InvokeScript("centerOnVehicle");
        }

        /// <summary>
        /// 設定地圖位置
        /// </summary>
        public void SetLocation(double latitude, double longitude)
        {
            if (!IsReadyToWork())
                return;

            myBrowser.InvokeScript("setLocation", new object[] { latitude, longitude });
        }

        public void DrawCar(double latitude, double longitude)
        {
            if (!IsReadyToWork())
                return;

            myBrowser.InvokeScript("drawCar", new object[] { latitude, longitude });
        }

        /// <summary>
        /// History-mode move: the timestamp goes to the page along with the position, then the map
        /// re-centers if following is on.
        /// </summary>
        public void MoveCar(int timestamp, double latitude, double longitude)
        {
            if (!IsReadyToWork())
                return;

            myBrowser.InvokeScript("moveCar", new object[] { timestamp, latitude, longitude });
            if (IsCenterVehicle)
                myBrowser.InvokeScript("centerOnVehicle");
        }

        /// <summary>
        /// Live-mode move calls a different page function, moveLiveCar, without a timestamp;
        /// re-centering works the same way.
        /// </summary>
        public void MoveCar(double latitude, double longitude)
        {
            if (!IsReadyToWork())
                return;

            myBrowser.InvokeScript("moveLiveCar", new object[] { latitude, longitude });
            if (IsCenterVehicle)
                myBrowser.InvokeScript("centerOnVehicle");
        }

        /// <summary>
        /// Sends the timestamp, type and ext values to the page; the page later returns the same
        /// values in MarkerMouseOver and the timestamp in MarkerClicked.
        /// </summary>
        public void MarkEvent(int timestamp, int eventType, uint ext, double lat, double lng)
        {
            if (!IsReadyToWork())
                return;

            myBrowser.InvokeScript("markEvent", new object[] { timestamp, eventType, ext, lat, lng });
        }

        public void ClearEvents()
        {
            if (!IsReadyToWork())
                return;

            myBrowser.InvokeScript("clearEvents");
        }

        /// <summary>
        /// 畫歷史軌跡GPS Location
        /// </summary>
        public void DrawPath(int timestamp, double startLat, double startLng, double endLat, double endLng, int totalPath)
        {
            if (!IsReadyToWork())
                return;
            myBrowser.InvokeScript("drawPath", new object[] { timestamp, startLat, startLng, endLat, endLng, totalPath });
        }


        /// <summary>
        /// 畫移動軌跡 - 即時模式
        /// </summary>
        /// <param name="currentGps">目前這一筆資料，位於第幾筆資料</param>
        /// <param name="totalPartGps">目前這筆資料，是否分段，及共分段幾部分</param>
        /// <param name="totalGps">目前這筆資料，顯示在目前第幾筆資料內</param>
        public void DrawPath(int timestamp, double lat, double lng, int currentGps, int totalPartGps, int totalGps)
        {
            if (!IsReadyToWork())
                return;

            myBrowser.InvokeScript("drawPath", new object[] { timestamp, lat, lng, currentGps, totalPartGps, totalGps });
        }

        public void ClearPath()
        {
            if (!IsReadyToWork())
                return;
            myBrowser.InvokeScript("clearPath");
        }
        public void SetDrawPointCount(int count)
        {
            if (!IsReadyToWork())
                return;
            myBrowser.InvokeScript("SetDrawPointCount",new object[] {count});
        }
        #region 繪製封鎖區域-Rectangle  and  Marker Event

        public void SetRectangleToCenter()
        {
            if (!IsReadyToWork())
                return;

            myBrowser.InvokeScript("setRectangleToCenter");
        }

        /// <summary>
        /// The work is queued through the dispatcher, so callers on other threads can use this
        /// method. The ready check and any script error are handled inside the queued call, where
        /// exceptions are only logged.
        /// </summary>
        public void DrawRectangleOnMap(double northWestLat, double northWestLng, double southEastLat, double southEastLng)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new UiThreadDelegate(() => {
                try
                {
                    if (IsReadyToWork())
                        myBrowser.InvokeScript("drawRectangleOnMap", new object[] { northWestLat, southEastLng, southEastLat, northWestLng });
                }
                catch (Exception Ex)
                {
                    Console.WriteLine(Ex.Message);
                }
            }));
        }

        public void ClearRectangleMarkers(Boolean isRemoveRect)
        {
            if (!IsReadyToWork())
                return;

            myBrowser.InvokeScript("clearRectMarkers", new object[] { isRemoveRect });
        }

        /// <summary>
        /// Called from the scripting helper when the page reports a click on the car marker; it
        /// raises the event only if a handler is attached.
        /// </summary>
        internal void CarMarkerClicked(int timestamp, string address)
        {
            if (this.EventCarMarkerClicked != null)
                this.EventCarMarkerClicked(this, new GpsEventArgs(timestamp, address));
        }

        internal void CarMarkerMouseOver(int timestamp, string address)
        {
            if (this.EventCarMakerMouseOver != null)
                this.EventCarMakerMouseOver(this, new GpsEventArgs(timestamp,address));
        }

        internal void CarMarkerMouseOut()
        {
            if (this.EventCarMakerMouseOut != null)
                this.EventCarMakerMouseOut(this, new GpsEventArgs());
        }

        internal void MarkerClicked(int timestamp)
        {
            if (this.EventMarkerClicked != null)
                this.EventMarkerClicked(this, new GpsEventArgs(timestamp));
        }

        internal void MarkerMouseOver(int timestamp, int eventType, uint ext)
        {
            if (this.EventMakerMouseOver != null)
                this.EventMakerMouseOver(this, new GpsEventArgs(timestamp, eventType, ext));
        }

        internal void MarkerMouseOut()
        {
            if (this.EventMakerMouseOut != null)
                this.EventMakerMouseOut(this, new GpsEventArgs());
        }

        internal void PathClicked(int timestamp)
        {
            if (this.EventPathClicked != null)
                this.EventPathClicked(this, new GpsEventArgs(timestamp));
        }

        internal void PathMouseOver(int timestamp)
        {
            if (this.EventPathMouseOver != null)
                this.EventPathMouseOver(this, new GpsEventArgs(timestamp));
        }

        internal void PathMouseOut()
        {
            if (this.EventPathMouseOut != null)
                this.EventPathMouseOut(this, new GpsEventArgs());
        }

        /// <summary>
        /// Setting the property triggers OnZoomLevelChanged, which sends the clamped zoom back to
        /// the page. WPF calls it only when the value actually changes, so reporting the current
        /// zoom sends nothing.
        /// </summary>
        internal void MapZoomChanged(int zoomLevel)
        {
            ZoomLevel = zoomLevel;
        }

        /// <summary>
        /// A drag on the page stops vehicle following until CenterOnVehicle is called again.
        /// </summary>
        internal void DragedMapEvent()
        {
            IsCenterVehicle = false;
        }

        /// <summary>
        /// The page reports the rectangle corners while the user is still drawing;
        /// DrawRectangleFinished reports the final corners.
        /// </summary>
        internal void DrawingRectangle(double northEastLat, double northEastLng, double sourthWestLat, double sourthWestLng)
        {
            if (this.EventDrawingRectangle != null)
                this.EventDrawingRectangle(this, new GpsEventArgs(northEastLat, northEastLng, sourthWestLat, sourthWestLng));
        }

        internal void DrawRectangleFinished(double northEastLat, double northEastLng, double sourthWestLat, double sourthWestLng)
        {
            if (this.EventDrawRectangleFinished != null)
                this.EventDrawRectangleFinished(this, new GpsEventArgs(northEastLat, northEastLng, sourthWestLat, sourthWestLng));
        }

        /// <summary>
        /// This is the only place the load-complete flag changes, so the page controls when map
        /// calls start and can stop them by passing false.
        /// </summary>
        internal void IsInitialFinished(bool isInitialed)
        {
            _IsMapLoadCompleted = isInitialed;
        }

        #endregion 繪製封鎖區域-Rectangle  and  Marker Event
    }

    /// <summary>
    /// The WebBrowser accepts an object for scripting only if its class is public and COM-visible.
    /// The permission attribute demands full trust from callers.
    /// </summary>
    [ComVisibleAttribute(true)]
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
    public class ObjectForScriptingHelper
    {
        /// <summary>
        /// Every call from the page is forwarded to this control instance; the helper holds no
        /// other state.
        /// </summary>
        GpsMap mExternalWPF;

        // Constructor
        public ObjectForScriptingHelper(GpsMap w)
        {
            mExternalWPF = w;
        }

        /// <summary>
        /// Lets the page request a refresh; this also re-runs the connectivity check in GpsMap.
        /// </summary>
        public void RefreshMap(bool noCache)
        {
            this.mExternalWPF.RefreshMap(noCache);
        }


        public void CarMarkerClicked(int timestamp, string address)
        {
            this.mExternalWPF.CarMarkerClicked(timestamp, address);
        }

        public void CarMarkerMouseOver(int timestamp, string address)
        {
            this.mExternalWPF.CarMarkerMouseOver(timestamp, address);
        }

        public void CarMarkerMouseOut()
        {
            this.mExternalWPF.CarMarkerMouseOut();
        }

        public void MarkerClicked(int timestamp)
        {
            this.mExternalWPF.MarkerClicked(timestamp);
        }

        public void MarkerMouseOver(int timestamp, int eventType, uint ext)
        {
            this.mExternalWPF.MarkerMouseOver(timestamp, eventType, ext);
        }

        public void MarkerMouseOut()
        {
            this.mExternalWPF.MarkerMouseOut();
        }

        public void PathClicked(int timestamp)
        {
            this.mExternalWPF.PathClicked(timestamp);
        }

        public void PathMouseOver(int timestamp)
        {
            this.mExternalWPF.PathMouseOver(timestamp);
        }

        public void PathMouseOut()
        {
            this.mExternalWPF.PathMouseOut();
        }

        public void MapZoomChanged(int zoomLevel)
        {
            this.mExternalWPF.MapZoomChanged(zoomLevel);
        }

        /// <summary>
        /// The page must use this name; it forwards to GpsMap.DragedMapEvent, which turns vehicle
        /// following off.
        /// </summary>
        public void DragMapEvent()
        {
            this.mExternalWPF.DragedMapEvent();
        }

        public void DrawingRectangle(double northEastLat, double northEastLng, double sourthWestLat, double sourthWestLng)
        {
            this.mExternalWPF.DrawingRectangle(northEastLat, northEastLng, sourthWestLat, sourthWestLng);
        }

        public void DrawRectangleFinished(double northEastLat, double northEastLng, double sourthWestLat, double sourthWestLng)
        {
            this.mExternalWPF.DrawRectangleFinished(northEastLat, northEastLng, sourthWestLat, sourthWestLng);
        }

        /// <summary>
        /// The page calls this once it has loaded; until it passes true, every gated map call in
        /// GpsMap is skipped.
        /// </summary>
        public void IsInitialFinished(bool isInitialed)
        {
            this.mExternalWPF.IsInitialFinished(isInitialed);
        }

        /// <summary>
        /// Lets the page clear event markers; like RefreshMap, this also re-checks connectivity.
        /// </summary>
        public void ClearAllMarkerOnMap()
        {
            this.mExternalWPF.ClearAllMarkerOnMap();
        }
    }
}
