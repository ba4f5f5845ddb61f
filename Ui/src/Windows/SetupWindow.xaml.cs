/*
 * Runs the setup dialog. On load it shows the shared SetupConfigure values and two flags from the
 * application settings. The user can pick a default folder or open the brush color dialog. Save
 * builds a new SetupConfigure from the controls, writes it to XML, saves the settings flags and
 * closes. Callers read IsSave and IsColorChanged after the dialog closes to learn what changed.
 */
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Ui.Data;
using Ui.Properties;
using Ui.ServiceReferenceSentryServer;
using Ui.Systems;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;

namespace Ui.Windows
{
    /// <summary>
    /// Setup Root Window Class
    /// </summary>
    public partial class SwWindow
    {
        public static BasicHttpBinding Binding = new BasicHttpBinding();

        private SettingsServicesClient sentryClient;
        private GetExternalRepositoryLocationRequest request;
        private bool _IsSave;
        private bool _IsColorChanged;

        /// <summary>
        /// Default Constructure
        /// </summary>
        public SwWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set only by btnSave_Click; closing by Cancel or the window frame leaves it false.
        /// </summary>
        internal bool IsSave
        {
            get { return _IsSave; }
        }

        /// <summary>
        /// Reflects only the most recent visit to the color dialog from this window.
        /// </summary>
        internal bool IsColorChanged
        {
            get { return _IsColorChanged; }
        }

        #region Event
        /// <summary>
        /// Window Loaded Event Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChildWindow_Loaded(object sender, RoutedEventArgs e)
        {
            SetupConfigure sc = SetupConfigure.AllSetupConfigure;

            // IsVideoSmooth is stored as an int where 1 means on; any other value shows unchecked.
            cbVideoSmooth.IsChecked = (sc.IsVideoSmooth == 1);
            txtDefaultFolder.Text = sc.DefaultFolder;
            ArmorAvlCheckbox.IsChecked = Ui.Properties.Settings.Default.IsArmorUser;
           
            cbResourceSave.SelectedIndex = sc.ResourceSaveIndex;

            
            cbChangeNamesCheckbox.IsChecked = Ui.Properties.Settings.Default.IsChangeVehicleName;
        }

        private void btnDefaultFolderChange_Click(object sender, RoutedEventArgs e)
        {
            this.txtDefaultFolder.IsEnabled = true;
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            // Cancelling the folder dialog leaves the text box unchanged, and an empty selected
            // path is ignored as well.
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;
            string sDefaultFolder = dialog.SelectedPath;
            if (!string.IsNullOrEmpty(sDefaultFolder))
            {
                this.txtDefaultFolder.Text = sDefaultFolder;
            }
        }

        #endregion

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {

            // A fresh SetupConfigure is filled from the controls and made the shared
            // AllSetupConfigure before XmlOperator writes the setup out, while the Armor and
            // vehicle-name flags go to Settings.Default and are saved separately.
            SetupConfigure conf = new SetupConfigure();
            conf.IsVideoSmooth = cbVideoSmooth.IsChecked.Value ? 1 : 0;
            conf.DefaultFolder = txtDefaultFolder.Text;
            SetupConfigure.AllSetupConfigure = conf;
            conf.ResourceSaveIndex = cbResourceSave.SelectedIndex;
            
            XmlOperator.WriteSetupConfigureToXml();
            Settings.Default.IsArmorUser = ArmorAvlCheckbox.IsChecked.Value;
            Settings.Default.IsChangeVehicleName = cbChangeNamesCheckbox.IsChecked.Value;
            Settings.Default.Save();
            _IsSave = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnColor_Click(object sender, RoutedEventArgs e)
        {

            BrushConfigureWindow window = new BrushConfigureWindow();
            window.Owner = this;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // ShowDialog blocks until the color window closes, so its Tag has been set by OK or
            // Cancel by the time it is read below.
            window.ShowDialog();

            // Each opening overwrites the flag, so a later Cancel resets it to false even if an
            // earlier visit saved colors; closing the color window without either button leaves
            // Tag null and also gives false.
            _IsColorChanged = window.Tag is bool && (bool)window.Tag;            
        }

        private void radioButtonSourceSentry_Checked(object sender, RoutedEventArgs e)
        {
           
        }

        private void radioButtonSourceLocal_Checked(object sender, RoutedEventArgs e)
        {

        }

    }
}
