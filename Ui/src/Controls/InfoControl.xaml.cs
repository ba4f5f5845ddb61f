/*
 * A WPF user control that shows device and vehicle status as string dependency properties, plus
 * two dictionaries keyed by InputsType for alarm inputs, all set by bindings or code. On its first
 * Loaded event it walks up the element tree to find the enclosing MdiChild and caches it for the
 * read-only MdiChild property. DeviceKey is a plain field-backed string that is only stored and
 * returned here. MdiChild is null until that first load succeeds, so callers should read it only
 * after the control has loaded.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ui.Data;
using Ui.Systems;

namespace Ui.Controls
{
    /// <summary>
    /// InfoControl.xaml 的互動邏輯
    /// </summary>
    public partial class InfoControl : UserControl
    {
        /// <summary>
        /// Stays null if the ancestor walk in OnLoaded ends without reaching an MdiChild.
        /// </summary>
        private MdiChild _MdiChild = null;
        private string _DeviceKey = string.Empty;
        /// <summary>
        /// Makes the ancestor search run once, because WPF can raise Loaded again each time the
        /// control re-enters the visual tree.
        /// </summary>
        private bool _IsNotFirstLoaded = false;

        public InfoControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MDI Child
        /// </summary>
        public MdiChild MdiChild
        {
            // Null before the first Loaded event and whenever no MdiChild ancestor exists.
            get
            {
                return _MdiChild;
            }
        }

        /// <summary>
        /// Device Key
        /// </summary>
        public string DeviceKey
        {
            get
            {
                return _DeviceKey;
            }
            set
            {
                _DeviceKey = value;
            }
        }

        /// <summary>
        /// Load 事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Later Loaded events return here, so the MdiChild found first is kept even if the
            // control is re-parented.
            if (_IsNotFirstLoaded)
            {
                return;
            }
            // Set before the search, so a failed search is not retried on later loads either.
            _IsNotFirstLoaded = true;

            // 取得MDI Child
            FrameworkElement fe = this;
            // Parent gives the logical parent; inside a control template it is null, so
            // TemplatedParent is followed instead. The loop stops at the first MdiChild, or when
            // both are null or the next parent is not a FrameworkElement, since the as cast then
            // yields null.
            while (fe != null && !(fe is MdiChild))
            {
                if (fe.Parent == null)
                {
                    fe = fe.TemplatedParent as FrameworkElement;
                }
                else
                {
                    fe = fe.Parent as FrameworkElement;
                }
            };
            // Reaching here with a non-MdiChild means the walk ran out of parents, and _MdiChild
            // stays null.
            if (!(fe is MdiChild))
            {
                return;
            }
            _MdiChild = fe as MdiChild;
        }

        #region Property

        /// <summary>
        /// Each property below is registered with no metadata, so its default is null and no change
        /// callback runs; the CLR wrapper only forwards to GetValue and SetValue.
        /// </summary>
        public static readonly DependencyProperty CompanyProperty = DependencyProperty.Register("Company", typeof(string), typeof(InfoControl));
        /// <summary>
        /// XAML bindings set the value through SetValue directly and skip this wrapper, so logic
        /// added to the setter would not run for bound values.
        /// </summary>
        public string Company
        {
            get
            {
                return
                    (string)GetValue(CompanyProperty);
            }
            set
            {
                SetValue(CompanyProperty, value);
            }
        }

        public static readonly DependencyProperty VehicleIDProperty = DependencyProperty.Register("VehicleID", typeof(string), typeof(InfoControl));
        public string VehicleID
        {
            get
            {
                return
                    (string)GetValue(VehicleIDProperty);
            }
            set
            {
                SetValue(VehicleIDProperty, value);
            }
        }


        public static readonly DependencyProperty G_SensorProperty = DependencyProperty.Register("G_Sensor", typeof(string), typeof(InfoControl));
        public string G_Sensor
        {
            get
            {
                return
                    (string)GetValue(G_SensorProperty);
            }
            set
            {
                SetValue(G_SensorProperty, value);
            }
        }

        public static readonly DependencyProperty GpsProperty = DependencyProperty.Register("Gps", typeof(string), typeof(InfoControl));
        public string Gps
        {
            get
            {
                return
                    (string)GetValue(GpsProperty);
            }
            set
            {
                SetValue(GpsProperty, value);
            }
        }


        public static readonly DependencyProperty SpeedProperty = DependencyProperty.Register("Speed", typeof(string), typeof(InfoControl));
        public string Speed
        {
            get
            {
                return
                    (string)GetValue(SpeedProperty);
            }
            set
            {
                SetValue(SpeedProperty, value);
            }
        }

        public static readonly DependencyProperty TextsProperty = DependencyProperty.Register("Texts", typeof(string), typeof(InfoControl));
        public string Texts
        {
            get
            {
                return
                    (string)GetValue(TextsProperty);
            }
            set
            {
                SetValue(TextsProperty, value);
            }
        }


        /// <summary>
        /// Version, voltage and temperature values are typed as string here, so any number
        /// formatting or units must be applied before the value is set.
        /// </summary>
        public static readonly DependencyProperty McuVersionProperty = DependencyProperty.Register("McuVersion", typeof(string), typeof(InfoControl));
        public string McuVersion
        {
            get
            {
                return
                    (string)GetValue(McuVersionProperty);
            }
            set
            {
                SetValue(McuVersionProperty, value);
            }
        }

        public static readonly DependencyProperty FirmwareVersionProperty = DependencyProperty.Register("FirmwareVersion", typeof(string), typeof(InfoControl));
        public string FirmwareVersion
        {
            get
            {
                return
                    (string)GetValue(FirmwareVersionProperty);
            }
            set
            {
                SetValue(FirmwareVersionProperty, value);
            }
        }

        public static readonly DependencyProperty ActiveCHProperty = DependencyProperty.Register("ActiveCH", typeof(string), typeof(InfoControl));
        public string ActiveCH
        {
            get
            {
                return
                    (string)GetValue(ActiveCHProperty);
            }
            set
            {
                SetValue(ActiveCHProperty, value);
            }
        }

        public static readonly DependencyProperty SystemVoltProperty = DependencyProperty.Register("SystemVolt", typeof(string), typeof(InfoControl));
        public string SystemVolt
        {
            get
            {
                return
                    (string)GetValue(SystemVoltProperty);
            }
            set
            {
                SetValue(SystemVoltProperty, value);
            }
        }

        public static readonly DependencyProperty SystemTempProperty = DependencyProperty.Register("SystemTemp", typeof(string), typeof(InfoControl));
        public string SystemTemp
        {
            get
            {
                return
                    (string)GetValue(SystemTempProperty);
            }
            set
            {
                SetValue(SystemTempProperty, value);
            }
        }

        public static readonly DependencyProperty HDDTempProperty = DependencyProperty.Register("HDDTemp", typeof(string), typeof(InfoControl));
        public string HDDTemp
        {
            get
            {
                return
                    (string)GetValue(HDDTempProperty);
            }
            set
            {
                SetValue(HDDTempProperty, value);
            }
        }

        public static readonly DependencyProperty OthersProperty = DependencyProperty.Register("Others", typeof(string), typeof(InfoControl));
        public string Others
        {
            get
            {
                return
                    (string)GetValue(OthersProperty);
            }
            set
            {
                SetValue(OthersProperty, value);
            }
        }

        // 警報輸入顯示
        public static readonly DependencyProperty AlarmInputValueProperty = DependencyProperty.Register("AlarmInputValue", typeof(Dictionary<InputsType, bool>), typeof(InfoControl));
        /// <summary>
        /// Holds an on or off state for each InputsType. Change notification fires only when a
        /// different dictionary is assigned, so editing entries of the dictionary already set does
        /// not update bindings on this property.
        /// </summary>
        public Dictionary<InputsType, bool> AlarmInputValue
        {
            get
            {
                return
                    (Dictionary<InputsType, bool>)GetValue(AlarmInputValueProperty);
            }
            set
            {
                SetValue(AlarmInputValueProperty, value);
            }
        }

        /// <summary>
        /// Keyed by the same InputsType as AlarmInputValue, but nothing here checks that the two
        /// dictionaries hold the same keys, so a consumer must handle a key found in only one, or
        /// either dictionary being null by default.
        /// </summary>
        public static readonly DependencyProperty AlarmInputTextProperty = DependencyProperty.Register("AlarmInputText", typeof(Dictionary<InputsType, string>), typeof(InfoControl));
        public Dictionary<InputsType, string> AlarmInputText
        {
            get
            {
                return
                    (Dictionary<InputsType, string>)GetValue(AlarmInputTextProperty);
            }
            set
            {
                SetValue(AlarmInputTextProperty, value);
            }
        }

        #endregion
    }
}
