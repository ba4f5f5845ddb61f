/*
 * Shows the stored groups in a child window, sorted by name, and lets the user add, edit or delete
 * them. OnInitData loads them into _List and binds it through the listingDataView resource. Each
 * handler writes through a new GroupBusiness and then updates _List in place so the bound view
 * follows. Edit and delete find the group by the list box's SelectedIndex into _List.
 * IsListChanged reports whether any write ran.
 */
using System;
using System.Windows;
using Ui.Systems;
using System.Collections.ObjectModel;
using Ui;
using DataLayer.Entities;
using Ui.Data;


namespace Ui.Windows
{
    /// <summary>
    /// Interaction logic for EgWindow.xaml
    /// </summary>
    public partial class EgWindow : UiToolkit.Windows.ChildWindow
    {
        /// <summary>
        /// Set after each successful create, update or delete and never reset, so it stays true for
        /// the rest of the window's lifetime.
        /// </summary>
        private bool _IsListChanged;
        private System.Windows.Data.CollectionViewSource listingDataView;

        /// <summary>
        /// OnInitData replaces this with the query result; the sort and the add and remove steps
        /// all work on that same instance, so the bound view sees every change.
        /// </summary>
        private ObservableCollection<DataLayer.Entities.Group> _List =
            new ObservableCollection<DataLayer.Entities.Group>();
        public System.Collections.ObjectModel.ObservableCollection<DataLayer.Entities.Group> List
        {
            get { return _List; }
            set { _List = value; }
        }
        public bool IsListChanged
        {
            get { return _IsListChanged; }
        }
        public EgWindow()
        {
            InitializeComponent();
            OnInitData();
        }
        /// <summary>
        /// Order matters: the list is sorted before it becomes the view source, and an empty list
        /// disables Edit and Delete, which both need a selected group.
        /// </summary>
        private void OnInitData()
        {
            DataLayer.Business.GroupBusiness groupBiz = new DataLayer.Business.GroupBusiness();
            this._List = groupBiz.QueryObjects();

            listingDataView = (System.Windows.Data.CollectionViewSource)(this.Resources["listingDataView"]);
            SortGroupList();
            listingDataView.Source = _List;

            if (this._List.Count == 0)
            {
                btnEdit.IsEnabled = false;
                btnDelete.IsEnabled = false;
            }

        }
        /// <summary>
        /// Sorts in place by copying, sorting the copy by Name with the default string comparer,
        /// then clearing and refilling the same collection so bindings stay on _List. For example,
        /// names C, A, B become A, B, C, and a null Name sorts first.
        /// </summary>
        private void SortGroupList()
        {
            System.Collections.Generic.List<Group> list = new System.Collections.Generic.List<Group>(this._List);
            list.Sort((g1,g2)=>{
                return System.Collections.Generic.Comparer<string>.Default.Compare(g1.Name, g2.Name);
            });

            _List.Clear();
            foreach (Group group in list)
            {
                _List.Add(group);
            }
        }
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            PersistGroupWindow persistFrame = new PersistGroupWindow();
            persistFrame.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            persistFrame.Owner = this;
            persistFrame.ShowDialog();

            DataLayer.Entities.Group item = persistFrame.Group;
            // A null Group means the dialog produced nothing, so nothing is stored.
            if (item == null) return;

            DataLayer.Business.GroupBusiness groupBiz = new DataLayer.Business.GroupBusiness();
            groupBiz.PersistNew(item);

            this._List.Add(item);
            SortGroupList();
            // Moves the selection by reference, so the item is found at its position after the
            // sort.
            listingDataView.View.MoveCurrentTo(item);

            _IsListChanged = true;
            if (this._List.Count > 0)
            {
                btnEdit.IsEnabled = true;
                btnDelete.IsEnabled = true;
            }
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            System.Collections.IList selected = this.LbGroup.SelectedItems;
            if (selected == null || selected.Count <= 0) return;

            int index = this.LbGroup.SelectedIndex;
            DataLayer.Entities.Group selectedItem = null;
            // SelectedIndex is applied to _List and is valid only while the view order matches
            // _List.
            if ((index >= 0) && (index < this._List.Count)) selectedItem = this._List[index];
            if (selectedItem == null) return;

            PersistGroupWindow persistFrame = new PersistGroupWindow(selectedItem);
            persistFrame.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            persistFrame.Owner = this;
            persistFrame.ShowDialog();

            selectedItem = persistFrame.Group;
            if (selectedItem == null) return;

            DataLayer.Business.GroupBusiness groupBiz = new DataLayer.Business.GroupBusiness();
            groupBiz.Persist(selectedItem);

            // Replaces the group at the same index without re-sorting, so a renamed group keeps
            // its place until the next add sorts the list.
            this._List[index] = selectedItem;
            listingDataView.View.Refresh();
            _IsListChanged = true;
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            System.Collections.IList selected = this.LbGroup.SelectedItems;
            if (selected == null || selected.Count <= 0) return;

            int index = this.LbGroup.SelectedIndex;
            DataLayer.Entities.Group selectedItem = null;
            if ((index >= 0) && (index < this._List.Count)) selectedItem = this._List[index];
            if (selectedItem == null) return;

            DataLayer.Business.GroupBusiness groupBiz = new DataLayer.Business.GroupBusiness();
            // A group that IsUsed reports as in use is not deleted; the user gets a message
            // instead.
            if (groupBiz.IsUsed(selectedItem))
            {
                MessageBoxEx.Show(this, "The group contains Dvr.");
                return;
            }

            MessageBoxResultEx result = MessageBoxEx.Show(this, "Confirm to remove the group?",
                "Information", MessageBoxButtonEx.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResultEx.Yes)
            {
                // The group is removed from the bound list before the store delete runs.
                this._List.RemoveAt(index);

                groupBiz.Delete(selectedItem);
                _IsListChanged = true;
                if (this._List.Count == 0)
                {
                    btnEdit.IsEnabled = false;
                    btnDelete.IsEnabled = false;
                }
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
