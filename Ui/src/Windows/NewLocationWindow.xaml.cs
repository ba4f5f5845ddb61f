/*
 * Dialog that asks for a location description, refuses blank text and descriptions that
 * GpsRectBusiness reports as existing, and exposes the accepted text after it closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DataLayer.Business;
using Ui.Systems;
using UiToolkit.Windows;

namespace Ui.Windows
{
	public partial class NewLocationWindow : ChildWindow
	{
		private string _RectDescription;

		public NewLocationWindow()
		{
			InitializeComponent();

			// Insert code required on object creation below this point.
			txtRectDescription.Focus();
		}

		/// <summary>
		/// Stays null unless save succeeded, so callers can tell a saved description from a
		/// cancelled one.
		/// </summary>
		public string RectDescription
		{
			get { return _RectDescription; }
		}

		private void btnSave_Click( object sender, RoutedEventArgs e )
		{
			// Blank input shows no message and leaves the window open.
			if( string.IsNullOrEmpty( txtRectDescription.Text ) ) {
				return;
			}

			var businessObject = new GpsRectBusiness();

			var isExist = businessObject.IsExistDescription( txtRectDescription.Text );
			if( isExist ) {
				MessageBoxEx.Show( this, "The location has existed already.", "Information", MessageBoxButtonEx.OK, MessageBoxImage.Asterisk );
				return;
			}

			_RectDescription = txtRectDescription.Text;
			Close();
		}

		private void btnCancel_Click( object sender, RoutedEventArgs e )
		{
			Close();
		}
	}
}
