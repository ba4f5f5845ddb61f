/*
 * Dialog for adding or editing a DVR device. It loads groups into a name-sorted collection bound
 * through a CollectionViewSource and, when editing, fills its fields from the given Dvr. The
 * previous IP, company and vehicle ID captured at that point decide whether save inserts or
 * updates and whether the duplicate checks run. Nested dialogs feed back into the group list and
 * the channel bandwidth. A successful save builds a fresh Dvr, persists it, passes a Device to the
 * optional callback and sets IsListChanged.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using DataLayer.Business;
using DataLayer.Entities;
using Ui.SDK;
using Ui.Systems;
using UiToolkit.Windows;

namespace Ui.Windows
{
	public partial class EdWindow : ChildWindow
	{
		/// <summary>
		/// Int32.MinValue marks "not yet set"; save replaces it with a default, and the live
		/// configuration dialog can overwrite it.
		/// </summary>
		private int _ChannelBandwidth = Int32.MinValue;

		private string _PreviousIp;
		private string _PreviousCom;
		private string _PreviousVid;
		private Dvr _DvrClone;

		/// <summary>
		/// Optional callback, set only when editing; it receives the device type, the previous IP
		/// and the new Device after a save.
		/// </summary>
		private AsyncDeviceHasCreatedListItem AsyncModifyListBoxItem;

		private CollectionViewSource listingDataView;

		private ObservableCollection<Group> _List = new ObservableCollection<Group>();
		public ObservableCollection<Group> List
		{
			get { return _List; }
			set { _List = value; }
		}

		/// <summary>
		/// Becomes true after a successful save or a group edit that changed the groups, so the
		/// owner can tell whether to reload.
		/// </summary>
		private bool _IsListChanged;
		public bool IsListChanged
		{
			get { return _IsListChanged; }
		}

		#region Init Window

		public EdWindow()
		{
			InitializeComponent();
			// Insert code required on object creation below this point.
			OnInitData();
		}

		public EdWindow( Dvr dvr, bool isCreated, AsyncDeviceHasCreatedListItem asyncModify )
		{
			InitializeComponent();
			// Insert code required on object creation below this point.
			OnInitData();

			if( dvr != null ) {
				Title = "Edit Device";
				_PreviousIp = dvr.IP;
				_PreviousCom = dvr.CompanyName;
				_PreviousVid = dvr.VehicleID;
				AsyncModifyListBoxItem = asyncModify;

				cmbGroup.SelectedValue = dvr.GroupID;
				txtCompanyName.Text = dvr.CompanyName;
				txtVehicleID.Text = dvr.VehicleID;
				cmbColor.SelectedIndex = (int)dvr.ColorIndex;

				inputIP.SelectedIp = dvr.IP;
				nuPort.Value = dvr.Port;
				// The box shows fixed eight-character text while Tag keeps the stored password;
				// saving without focusing the box keeps the stored value.
				txtPassword.Password = "11111111";
				txtPassword.Tag = dvr.Password;
				_ChannelBandwidth = dvr.ChannelBandwidth;

				_DvrClone = dvr;

				// An existing device keeps its identity and connection fields locked; only the
				// group can change.
				if( isCreated ) {
					txtCompanyName.IsEnabled = false;
					txtVehicleID.IsEnabled = false;
					cmbColor.IsEnabled = false;
					inputIP.IsEnabled = false;
					nuPort.IsEnabled = false;
					txtPassword.IsEnabled = false;
					btnConfigureLive.IsEnabled = false;
				}
			}
			else {
				txtPassword.Password = "11111111";
			}
		}

		private void OnInitData()
		{
			var groupBusinessObject = new GroupBusiness();
			// The query replaces _List, so listingDataView.Source must be set again after each
			// reload.
			_List = groupBusinessObject.QueryObjects();

			listingDataView = (CollectionViewSource)Resources["listingDataView"];
			SortGroupList();
			listingDataView.Source = _List;
		}

		/// <summary>
		/// Sorts by copying, then clearing and refilling the same collection, so the collection
		/// instance is kept rather than replaced.
		/// </summary>
		private void SortGroupList()
		{
			var list = new System.Collections.Generic.List<Group>( _List );
			list.Sort( ( g1, g2 ) => System.Collections.Generic.Comparer<string>.Default.Compare( g1.Name, g2.Name ) );
			_List.Clear();
			foreach( var group in list ) {
				_List.Add( group );
			}
		}

		#endregion

		private void btnEdit_Click( object sender, RoutedEventArgs e )
		{
			var editWindow = new EgWindow();
			editWindow.Owner = this;
			editWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			editWindow.ShowDialog();
			if( editWindow.IsListChanged ) {
				_IsListChanged = true;
				OnInitData();
			}
		}

		private void btnSave_Click( object sender, RoutedEventArgs e )
		{
			#region Check for input Device

			Group group = null;
			// The selected index maps directly into _List, which relies on the combo showing
			// groups in _List order.
			var index = cmbGroup.SelectedIndex;

			if( index >= 0 && index < _List.Count ) {
				group = _List[index];
			}

			if( group == null ) {
				MessageBoxEx.Show( this, "Need a group." );
				return;
			}

			if( cmbColor.SelectedIndex < 0 ) {
				MessageBoxEx.Show( this, "Please select a color." );
				return;
			}

			if( string.IsNullOrEmpty( txtVehicleID.Text ) ) {
				MessageBoxEx.Show( this, "Please input vehicle ID." );
				return;
			}
			if( string.IsNullOrEmpty( inputIP.SelectedIp ) ) {
				MessageBoxEx.Show( this, "Please input IP." );
				return;
			}
			if( txtPassword.Password.Length < 4 ) {
				MessageBoxEx.Show( this, "Password must be 4 - 8 characters.", "WARNING", MessageBoxButtonEx.OK, MessageBoxImage.Exclamation );
				txtPassword.Focus();
				return;
			}
			if( _ChannelBandwidth == Int32.MinValue ) {
				// Integer division gives 21845.
				_ChannelBandwidth = 0 + 65535 / 3; // 5% = 0, 33% = 65535 / 3
			}

			#endregion

			var dvr = new Dvr();
			// An empty company name falls back to the previous company, or to a fixed default for
			// a new device.
			if( string.IsNullOrEmpty( txtCompanyName.Text ) ) {
				if( string.IsNullOrEmpty( _PreviousCom ) ) {
					dvr.CompanyName = "VALRADOR";
				}
				else {
					dvr.CompanyName = _PreviousCom;
				}
			}
			else {
				dvr.CompanyName = txtCompanyName.Text;
			}

			dvr.VehicleID = txtVehicleID.Text;
			// UniqueID joins company and vehicle ID with an underscore, e.g. "A" and "7" give
			// "A_7".
			dvr.UniqueID = string.Format( "{0}_{1}", dvr.CompanyName, dvr.VehicleID );
			dvr.ColorIndex = cmbColor.SelectedIndex;

			dvr.IP = inputIP.SelectedIp;
			dvr.Port = ( int )nuPort.Value;
			dvr.Username = "admin";
			// A null Tag means the box was focused and cleared, so the typed text is saved.
			dvr.Password = txtPassword.Tag == null ? txtPassword.Password : (string)txtPassword.Tag;

			dvr.GroupID = group.GroupID;
			dvr.GroupName = group.Name;

			dvr.ChannelBandwidth = _ChannelBandwidth;

			var dvrBusinessObject = new DvrBusiness();

			// For a new device _PreviousIp is null, so the IP check always runs; when editing it
			// runs only if the IP changed.
			if( !string.Equals( _PreviousIp, dvr.IP ) && dvrBusinessObject.IsExistIp( dvr.IP ) ) {
				MessageBoxEx.Show( this, "The dvr's IP has existed already.", "Information", MessageBoxButtonEx.OK, MessageBoxImage.Asterisk );
				return;
			}

			// This compares the typed company text, not dvr.CompanyName, ignoring case; for a new
			// device the non-empty vehicle ID never equals null, so the check always runs.
			var isChangeUniqueId = !string.Equals( _PreviousCom, txtCompanyName.Text, StringComparison.OrdinalIgnoreCase ) || !string.Equals( _PreviousVid, txtVehicleID.Text, StringComparison.OrdinalIgnoreCase );

			if( isChangeUniqueId && dvrBusinessObject.IsExistUniqueID( dvr ) ) {
				MessageBoxEx.Show( this, "The dvr's Vehicle ID has existed already.", "Information", MessageBoxButtonEx.OK, MessageBoxImage.Asterisk );
				txtVehicleID.Focus();
				return;
			}

			// An empty previous IP means the window was opened without a Dvr, so the record is
			// inserted; otherwise the old IP identifies the record to update.
			if( string.IsNullOrEmpty( _PreviousIp ) ) {
				dvrBusinessObject.PersistNew( dvr );
			}
			else {
				dvrBusinessObject.PersistByPreviousIp( dvr, _PreviousIp );
			}

			var device = new Device( dvr );
			if( AsyncModifyListBoxItem != null ) {
				AsyncModifyListBoxItem( DeviceType.DEVICE_DVR, _PreviousIp, device );
			}

			_IsListChanged = true;
            Close();
		}

		private void btnCancel_Click( object sender, RoutedEventArgs e )
		{
			Close();
		}

		private void btnConfigureLive_Click( object sender, RoutedEventArgs e )
		{
			var configureWindow = new EcbWindow();
			configureWindow.Owner = this;
			configureWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;

			configureWindow.DvrClone = _DvrClone;
			configureWindow.ChannelBandwidth = _ChannelBandwidth;
			configureWindow.ShowDialog();
			// The bandwidth is read back however that dialog closed.
			_ChannelBandwidth = configureWindow.ChannelBandwidth;
		}

		private void txtPassword_GotFocus( object sender, RoutedEventArgs e )
		{
			// Clearing Tag too makes save use whatever is typed next.
			txtPassword.Password = null;
			txtPassword.Tag = null;
		}
	}
}
