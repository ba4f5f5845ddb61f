/*
 * A child window that shows stored DVR devices in a tree, grouped under their groups and sorted by
 * name, and lets the user select, add, edit or delete devices or open a device's IP in Internet
 * Explorer. OnInitData builds the tree from GroupBusiness and DvrBusiness. It runs at construction
 * and again after an edit that changed the list or after a delete. Selection and deletion are
 * reported through the Direct routed events SelectedDvrSource and DeleteDvrSource, and a handler
 * that sets Handled keeps the window open or takes over the deletion. The two callbacks given to
 * the constructor are used only when the edit window is opened.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using DataLayer.Business;
using DataLayer.Entities;

using Ui.Systems;
using UiToolkit.Controls;
using UiToolkit.Windows;
using Ui.SDK;


namespace Ui.Windows
{
    public partial class RdWindow : ChildWindow
    {
        /// <summary>
        /// Carries the chosen Device and an enableView flag, and is raised once per device when a
        /// whole group is selected.
        /// </summary>
        public static readonly RoutedEvent SelectedDvrSourceEvent = 
            EventManager.RegisterRoutedEvent("SelectedDvrSource", RoutingStrategy.Direct, typeof(RelatedDeviceEventHandler), typeof(RdWindow));
        /// <summary>
        /// Raised after the user confirms a deletion; if a handler sets Handled, the record is not
        /// deleted here and the tree is not rebuilt.
        /// </summary>
        public static readonly RoutedEvent DeleteDvrSourceEvent =
            EventManager.RegisterRoutedEvent("DeleteDvrSource", RoutingStrategy.Direct, typeof(RelatedDeviceEventHandler), typeof(RdWindow));

        private ViewType _ViewType;
        /// <summary>
        /// Called with the device being edited; its bool result is passed to EdWindow as
        /// asynCreated.
        /// </summary>
        private AsyncDeviceHasCreatedWindow AsyncDeviceCreatedWindow;
        private AsyncDeviceHasCreatedListItem AsyncDeviceCreatedListItem;

        public RdWindow(ViewType viewType, 
           AsyncDeviceHasCreatedWindow asyncDeviceCreatedWindow,
           AsyncDeviceHasCreatedListItem asyncDeviceCreatedListItem)
        {
            _ViewType = viewType;
            this.AsyncDeviceCreatedWindow = asyncDeviceCreatedWindow;
            this.AsyncDeviceCreatedListItem = asyncDeviceCreatedListItem;
            InitializeComponent();
            OnInitData();
        }

        /// <summary>
        /// Clears the tree and rebuilds it from storage, so it can be called again to refresh after
        /// changes.
        /// </summary>
        private void OnInitData()
        {
            this.tvList.Items.Clear();
            var groupBusiness = new GroupBusiness();
            var isAnyGroup = groupBusiness.IsAnyGroup();

            // Makes sure at least one group exists by storing a group named Default with GroupID 0
            // when there are none.
            if (!isAnyGroup)
            {
                var group = new Group();
                group.GroupID = 0;
                group.Name = "Default";
                group.Description = string.Empty;
                groupBusiness.PersistNew(group);
            }
            
            var groupObjs = groupBusiness.QueryObjects();
            
            // Sorts a copy by name and writes it back, so later loops over groupObjs see groups in
            // name order. Comparer<string>.Default compares by the current culture and puts null
            // names first.
            var groups = new List<Group>(groupObjs);
            groups.Sort(delegate(Group g1, Group g2)
            {
                return Comparer<string>.Default.Compare(g1.Name, g2.Name);
            });
            groupObjs.Clear();
            foreach (var g in groups)
            {
                groupObjs.Add(g);
            }
            
            TreeViewItem tvGroup;
            bool haveDevice;

            var groupItems = new Dictionary<int, TreeViewItem>();
            foreach (var g in groupObjs)
            {
                tvGroup = new TreeViewItem();
                tvGroup.Tag = g;
                tvGroup.Header = g.Name;
                tvGroup.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(GroupItems_MouseDoubleClick);
                haveDevice = groupBusiness.IsGroupHaveDevice(g);
                // Only groups that have a device are shown. Every group is still registered by
                // GroupID, and Dictionary.Add throws if two groups share one.
                if (haveDevice) { this.tvList.Items.Add(tvGroup); }
                
                groupItems.Add(g.GroupID, tvGroup);
            }
            var dvrBusiness = new DvrBusiness();
            var dvrs = dvrBusiness.QueryObjects();

            var dvrObjs = new List<Dvr>(dvrs);
            // Devices are ordered by CompanyName and written back the same way, so each group
            // lists its devices in that order.
            dvrObjs.Sort(delegate(Dvr dvr1, Dvr dvr2)
            {
                return Comparer<string>.Default.Compare(dvr1.CompanyName, dvr2.CompanyName);
            });
            dvrs.Clear();
            foreach (var dvr in dvrObjs)
            {
                dvrs.Add(dvr);
            }

            Device device;
            TreeViewItemEx tvDevice;
            TreeViewItem tvGroupItem;
            foreach (var d in dvrs)
            {
                // A DVR whose GroupID matches no stored group is left out of the tree.
                if (groupItems.ContainsKey(d.GroupID))
                {
                    device = new Device(d);
                    tvGroupItem = groupItems[d.GroupID];
                    tvDevice = new TreeViewItemEx();
                    tvDevice.ReduceIndentNoChild = true;
                    tvDevice.Tag = device;
                    tvDevice.Header = device.Name;
                    tvDevice.Foreground = Share.GetDeviceBrush(device);
                    tvGroupItem.Items.Add(tvDevice);
                    // Expands the group so its devices are visible without a click.
                    tvGroupItem.IsExpanded = true;
                }
            }
        }

        /// <summary>
        /// Acts on the tree's current selection, not on the sender.
        /// </summary>
        private void GroupItems_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.btnSelect_Click(sender, new System.Windows.RoutedEventArgs());
        }

        public event RelatedDeviceEventHandler SelectedDvrSource
        {
            add { this.AddHandler(SelectedDvrSourceEvent, value); }
            remove { this.RemoveHandler(SelectedDvrSourceEvent, value); }
        }

        public event RelatedDeviceEventHandler DeleteDvrSource
        {
            add { this.AddHandler(DeleteDvrSourceEvent, value); }
            remove { this.RemoveHandler(DeleteDvrSourceEvent, value); }
        }

        /// <summary>
        /// For a group, this re-queries all DVRs and raises one event for each DVR in that group.
        /// Only the first event gets enableView true, so three DVRs give true, false, false. These
        /// events follow query order, not the sorted tree order. In this case the window always
        /// closes. For a single device, the window closes unless a handler sets Handled.
        /// </summary>
        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            var group = tvList.SelectedItem as TreeViewItem;
            if (group == null) { return; }

            var enableView = true;

            if (!(group.Tag is Device))
            {
                // A selected item that is not a Device is assumed to carry a Group; this cast
                // throws for any other Tag.
                var groupObj = (Group)group.Tag;
                var busi = new DvrBusiness();
                var dvrs = busi.QueryObjects();
                foreach (var dvr in dvrs)
                {
                    if (dvr.GroupID == groupObj.GroupID)
                    {
                        var device = new Device(dvr);
                        var args = new RelatedDeviceEventArgs(SelectedDvrSourceEvent, device, enableView);
                        this.RaiseEvent(args);
                        enableView = false;
                    }
                }
            }
            else
            {
                var args = new RelatedDeviceEventArgs(SelectedDvrSourceEvent, group.Tag as Device, enableView);
                this.RaiseEvent(args);
                if (args.Handled) { return; }
            }
            
            this.Close();
        }

        /// <summary>
        /// Shared by the Add and Edit buttons, told apart by button Name. Add opens EdWindow with a
        /// null Dvr and asynCreated false, and the callback is not invoked.
        /// </summary>
        private void btnAddEdit_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn == null) { return; }

            var selected = tvList.SelectedItem as TreeViewItem;
            Device device = null;
            if (btn.Name == btnEdit.Name)
            {
                if (selected == null || !(selected.Tag is Device)) { return; }
                device = selected.Tag as Device;
            }

            Dvr dvr = null;
            var asynCreated = false;
            if (device != null)
            {
                dvr = device.Dvr;
                if (this.AsyncDeviceCreatedWindow != null)
                {
                    asynCreated = this.AsyncDeviceCreatedWindow(device);
                }
            }

            // The screen coordinates from PointToScreen are multiplied by the factor from
            // Share.GetSystemDpiSetting. The edit window is placed at this window's right edge,
            // level with the top of ContentGrid.
            var scale = Share.GetSystemDpiSetting();

            var edWindow = new EdWindow(dvr, asynCreated, this.AsyncDeviceCreatedListItem);
            edWindow.Owner = this;
            edWindow.Left = this.PointToScreen(new Point(this.Width, 0)).X * scale.X;
            edWindow.Top = this.ContentGrid.PointToScreen(new Point()).Y * scale.Y;

            // Modal, so the refresh check below runs only after the edit window closes.
            edWindow.ShowDialog();

            // Rebuilds only when the edit window reports that the list changed.
            if (edWindow.IsListChanged)
            {
                this.OnInitData();
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            var selected = tvList.SelectedItem as TreeViewItem;
            if (selected == null || !(selected.Tag is Device)) { return; }
            if (MessageBoxEx.Show(this, "Are you sure delete this device ?", "Information", Ui.Systems.MessageBoxButtonEx.YesNo, MessageBoxImage.Question) == MessageBoxResultEx.No) { return; }

            var device = selected.Tag as Device;
            var args = new RelatedDeviceEventArgs(DeleteDvrSourceEvent, device);
            this.RaiseEvent(args);
            if (args.Handled) { return; }

            var dvrBusi = new DvrBusiness();
            dvrBusi.Delete(device.Dvr);
            this.OnInitData();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Removes any double quotes from the IP and wraps the result in quotes, so it reaches
        /// Internet Explorer as one argument; for example a"b becomes "ab". A null or empty IP
        /// starts the browser with no address.
        /// </summary>
        private void btnConfiguration_Click(object sender, RoutedEventArgs e)
        {
            var selected = tvList.SelectedItem as TreeViewItem;
            if (selected == null || !(selected.Tag is Device)) { return;}

            var device = selected.Tag as Device;

            var address = device.Dvr.IP == null ? null : device.Dvr.IP.Replace("\"", string.Empty);
            if (!string.IsNullOrEmpty(address)) { address = "\"" + address + "\""; }

            System.Diagnostics.Process.Start("IEXPLORE.EXE", address);
            
        }

        /// <summary>
        /// Rules: no selection disables all four buttons. A device enables all of them. A group
        /// enables only Select, and only when it shows at least one device.
        /// </summary>
        private void tvList_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var tv = sender as TreeView;
            var selected = tv.SelectedItem as TreeViewItem;
            if (selected == null)
            {
                this.btnSelect.IsEnabled = false;

                this.btnEdit.IsEnabled = false;
                this.btnDelete.IsEnabled = false;
                this.btnConfiguration.IsEnabled = false;
            }
            else
            {
                if (selected.Tag is Device)
                {
                    this.btnSelect.IsEnabled = true;

                    this.btnEdit.IsEnabled = true;
                    this.btnDelete.IsEnabled = true;
                    this.btnConfiguration.IsEnabled = true;
                }
                else
                {
                    this.btnSelect.IsEnabled = selected.Items.Count > 0;

                    this.btnEdit.IsEnabled = false;
                    this.btnDelete.IsEnabled = false;
                    this.btnConfiguration.IsEnabled = false;
                }
            }
        }
    }
}
