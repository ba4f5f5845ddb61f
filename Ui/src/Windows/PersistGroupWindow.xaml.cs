/*
 * Edits a group's name and description in a child window, starting blank from the parameterless
 * constructor or prefilled from a non-null group. Save builds a new Group that carries the stored
 * id and the typed text, and checks it with GroupBusiness.IsExist. Only when that check fails is
 * the candidate exposed through Group and the window closed.
 */
using System.Windows;
using System.Windows.Controls;
using DataLayer.Business;
using DataLayer.Entities;
using Ui.Systems;

namespace Ui.Windows
{
    public partial class PersistGroupWindow : UiToolkit.Windows.ChildWindow
    {
        public PersistGroupWindow()
        {
            InitializeComponent();
            txtName.Focus();
        }

        public PersistGroupWindow(Group group)
        {
            InitializeComponent();
            // A null group leaves the blank form, and _GroupID stays 0.
            if (group != null)
            {
                _GroupID = group.GroupID;
                base.Title = "Edit a group";
                txtName.Text = group.Name;
                txtDescription.Text = group.Description;
            }
        }

        private int _GroupID;
        private Group _Group;

        public Group Group
        {
            get { return _Group; }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // An empty name saves nothing and keeps the window open, with no message shown.
            if (string.IsNullOrEmpty(txtName.Text))
            {
                return;
            }

            GroupBusiness group = new GroupBusiness();

            Group temp = new Group();
            // The id is 0 for a new group and the edited group's id otherwise. It reaches IsExist
            // together with the typed name and description.
            temp.GroupID = _GroupID;
            temp.Name = txtName.Text;
            temp.Description = txtDescription.Text;

            bool isExist = group.IsExist(temp);
            if (isExist)
            {
                MessageBoxEx.Show(this, "The group has existed already.", "Information", MessageBoxButtonEx.OK, MessageBoxImage.Asterisk);
                return;
            }

            // Group is set only on a successful save, so it stays null after Cancel or any other
            // close.
            _Group = temp;

            base.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            base.Close();
        }
    }
}
