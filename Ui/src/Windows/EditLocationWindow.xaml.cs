/*
 * ElWindow lists stored GpsRect records, shows the selected one as a rectangle on the map control
 * gMap, and lets the user add, delete and redraw them. OnInitData loads the records into _List,
 * binds them through the "listingDataView" CollectionViewSource and redraws the map whenever the
 * current item changes. While the user drags on the map, the corner text boxes show the live
 * coordinates. When the drag finishes, the new corners are written into the current record and
 * persisted. Deleting is refused when the callback given to the constructor reports that the
 * rectangle is in use.
 */
using System;
using System.Threading;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Windows.Threading;

using DataLayer.Entities;
using DataLayer.Business;
using Ui.Systems;
using Ui.Properties;
using MapControl;
using UiToolkit.Windows;
using System.Windows.Controls;

namespace Ui.Windows
{
    /// <summary>
    /// Interaction logic for EditLocationWindow.xaml
    /// </summary>
    public partial class ElWindow : ChildWindow
    {
        /// <summary>
        /// This lets OnLoaded run DrawRectangleOnMap through BeginInvoke on a thread-pool thread,
        /// so its wait for the map to load does not hold the UI thread.
        /// </summary>
        private delegate void AsyncDrawRectangleOnMap(GpsRect gpsRect);
        private delegate void UIThreadDelegate();

        private CollectionViewSource listingDataView;
        /// <summary>
        /// It can be null. When it returns true for a rectangle, btnDelete_Click shows a message
        /// and does not delete.
        /// </summary>
        private AsyncGpsRectHasCreatedListItem AsyncGpsRectCreatedListItem;
        /// <summary>
        /// OnInitData replaces this empty collection with the one loaded from the business layer.
        /// </summary>
        private ObservableCollection<GpsRect> _List = new ObservableCollection<GpsRect>();

        public ElWindow(AsyncGpsRectHasCreatedListItem asyncGpsRectCreatedListItem)
        {
            AsyncGpsRectCreatedListItem = asyncGpsRectCreatedListItem;
            // InitializeComponent must come first, because the next two calls use named elements
            // and the listingDataView resource that it creates.
            InitializeComponent();
            CreateImages();
            OnInitData();
        }

        private void CreateImages()
        {
            imgZoomIn.Source = Share.CreatePngImage(Ui.Properties.Resources.ZoomIn).Source;
            imgZoomOut.Source = Share.CreatePngImage(Ui.Properties.Resources.ZoomOut).Source;
            imgCenter.Source = Share.CreatePngImage(Ui.Properties.Resources.CenterRect).Source;
        }

        /// <summary>
        /// This rounds to five decimals by formatting and then parsing. For example,
        /// 41.2175035236812 becomes "41.21750", which parses to 41.2175.
        /// </summary>
        private double FormatDouble(double value)
        {
            return double.Parse(value.ToString("F5"));
        }

        public ObservableCollection<GpsRect> List
        {
            get { return _List; }
            set { _List = value; }
        }

        private void OnInitData()
        {
            GpsRectBusiness gpsRectBusiness = new GpsRectBusiness();
            _List = gpsRectBusiness.QueryObjects();
            // The cast throws if the XAML resources have no CollectionViewSource under this key.
            listingDataView = (CollectionViewSource)Resources["listingDataView"];
            listingDataView.Source = _List;
            // The handler is attached after Source is set, so it listens to the view built over
            // the loaded _List.
            listingDataView.View.CurrentChanged += View_CurrentChanged;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            AsyncDrawRectangleOnMap asyncDrawRectangleOnMap = DrawRectangleOnMap;
            // This draws whatever item the view holds as current when the window loads. A null
            // item still switches the map into edit mode.
            asyncDrawRectangleOnMap.BeginInvoke(listingDataView.View.CurrentItem as GpsRect, null, null);
        }

        private void View_CurrentChanged(object sender, EventArgs e)
        {
            // This runs on the UI thread. Once the map has loaded, the wait loop exits at once and
            // the drawing is queued on the dispatcher.
            DrawRectangleOnMap(listingDataView.View.CurrentItem as GpsRect);
        }

        private void DrawRectangleOnMap(GpsRect gpsRect)
        {
            // This polls every 10 ms with no timeout until the map reports that it has finished
            // loading.
            while (!gMap.IsMapLoadCompleted)
                Thread.Sleep(10);

            // The map is a UI element, so it is changed only through the window's dispatcher.
            Dispatcher.BeginInvoke(
                    DispatcherPriority.Normal,
                    (UIThreadDelegate)delegate
                    {
                        // Edit mode is turned on before the null check, so the user can draw even
                        // when there is no rectangle to show.
                        gMap.IsEditMode = true;
                        if (gpsRect == null)
                            return;

                        gMap.DrawRectangleOnMap(gpsRect.LT_Lat, gpsRect.LT_Lon, gpsRect.RB_Lat, gpsRect.RB_Lon);
                    }
                    );
        }

        private void btnZoomIn_Click(object sender, EventArgs e)
        {
            gMap.ZoomLevel = gMap.ZoomLevel + 1;
        }

        private void btnZoomOut_Click(object sender, EventArgs e)
        {
            gMap.ZoomLevel = gMap.ZoomLevel - 1;
        }

        private void btnCenter_Click(object sender, EventArgs e)
        {
            gMap.SetRectangleToCenter();
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            NewLocationWindow newLocationWindow = new NewLocationWindow();
            newLocationWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            newLocationWindow.Owner = this;
            newLocationWindow.ShowDialog();

            // If the dialog is closed with no description, nothing is created or saved.
            if (string.IsNullOrEmpty(newLocationWindow.RectDescription))
                return;

            // Each new location starts with these fixed corners, with the left-top latitude north
            // of the right-bottom one. The user then reshapes it on the map.
            GpsRect gpsRect = new GpsRect
            {
                RectDescription = newLocationWindow.RectDescription,
                LT_Lat = 41.2175035236812,
                LT_Lon = -96.0162302696533,
                RB_Lat = 41.213758761603,
                RB_Lon = -96.0105654442139
            };

            GpsRectBusiness gpsRectBusiness = new GpsRectBusiness();
            gpsRectBusiness.PersistNew(gpsRect);
            _List.Add(gpsRect);
            // Making the new item current raises CurrentChanged, which draws it on the map.
            listingDataView.View.MoveCurrentToLast();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            GpsRect gpsRect = LbLocation.SelectedItem as GpsRect;
            if (gpsRect == null)
                return;

            // A null callback skips the in-use check.
            if (AsyncGpsRectCreatedListItem != null && AsyncGpsRectCreatedListItem(gpsRect))
            {
                MessageBoxEx.Show(this, "The location has been used by the GPS search.", "Information", MessageBoxButtonEx.OK);
                return;
            }

            if (MessageBoxEx.Show(this, "Confirm to remove the location?", "Information", MessageBoxButtonEx.YesNo, MessageBoxImage.Question) == MessageBoxResultEx.Yes)
            {
                // Removal uses the ListBox's SelectedIndex, which points at the same item in _List
                // only while the view keeps the collection's order.
                int index = LbLocation.SelectedIndex;
                if (index >= 0 && index < _List.Count)
                {
                    gpsRect = _List[index];
                    _List.RemoveAt(index);
                }

                // If the index check fails, the item taken from SelectedItem is deleted from the
                // store but stays in _List.
                GpsRectBusiness gpsRectBusiness = new GpsRectBusiness();
                gpsRectBusiness.Delete(gpsRect);
            }

            // This check runs whether or not the user confirmed. It clears the map markers once no
            // locations remain.
            if (_List.Count == 0)
                gMap.ClearRectangleMarkers(true);
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Event handler for drawing the rectangle when drag over
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GMap_EventDrawingRectangle(object sender, GpsMap.GpsEventArgs e)
        {
            // The map reports north-east and south-west corners. The text boxes show the
            // north-west and south-east corners instead.
            double northWestLat, northWestLng, southEastLat, southEastLng;
            ConvertRectLatLngPoint(e.NorthEastLat, e.NorthEastLng, e.SouthWestLat, e.SouthWestLng,
                out northWestLat, out northWestLng, out southEastLat, out southEastLng);

            nudUlLatitude.Text = northWestLat.ToString();
            nudUlLongitude.Text = northWestLng.ToString();
            nudLrLatitude.Text = southEastLat.ToString();
            nudlrLongitude.Text = southEastLng.ToString();
        }

        /// <summary>
        /// Event handler when the drawing the rectanlge is finished.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GMap_EventDrawRectangleFinished(object sender, GpsMap.GpsEventArgs e)
        {
            // With no current item, the finished rectangle is not stored.
            GpsRect row = listingDataView.View.CurrentItem as GpsRect;
            if (row == null)
                return;

            double northWestLat, northWestLng, southEastLat, southEastLng;
            ConvertRectLatLngPoint(e.NorthEastLat, e.NorthEastLng, e.SouthWestLat, e.SouthWestLng,
                out northWestLat, out northWestLng, out southEastLat, out southEastLng);

            row.LT_Lat = northWestLat;
            row.LT_Lon = northWestLng;
            row.RB_Lat = southEastLat;
            row.RB_Lon = southEastLng;

            GpsRectBusiness gpsRectBusiness = new GpsRectBusiness();
            // Persist saves changes to an existing record. Refresh then updates the bound list to
            // show the edited values.
            gpsRectBusiness.Persist(row);
            listingDataView.View.Refresh();
        }

        /// <summary>
        /// Converting the rectangle coordinators from bound to point.
        /// </summary>
        /// <param name="northEastLat"></param>
        /// <param name="northEastLng"></param>
        /// <param name="southWestLat"></param>
        /// <param name="southWestLng"></param>
        private void ConvertRectLatLngPoint(double northEastLat, double northEastLng, double southWestLat, double southWestLng,
            out double northWestLat, out double northWestLng, out double southEastLat, out double southEastLng)
        {
            // The north-west corner takes the north latitude and the west longitude. For example,
            // NE (41.2175, -96.0105) and SW (41.2137, -96.0162) give NW (41.2175, -96.0162) and SE
            // (41.2137, -96.0105).
            northWestLat = northEastLat;
            northWestLng = southWestLng;

            southEastLat = southWestLat;
            southEastLng = northEastLng;
        }
    }
}
