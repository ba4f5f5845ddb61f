using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Ui.Data;
using UiToolkit.Windows;

namespace Ui.Windows
{
    /// <summary>
    /// Graph Configure Window: which graphs are shown, and the time scale of their X axis.
    /// </summary>
    public partial class GraphConfigWindow : ChildWindow
    {
        private bool _IsApply;

        /// <summary>
        /// True only when the window ended through its Apply button.
        /// </summary>
        internal bool IsApply
        {
            get { return _IsApply; }
        }

        /// <summary>
        /// Default Constructure
        /// </summary>
        public GraphConfigWindow()
        {
            InitializeComponent();
            OnInitControls();
        }

        /// <summary>
        /// Fills the controls from the current GraphConfigure. A graph missing from it starts
        /// unchecked.
        /// </summary>
        private void OnInitControls()
        {
            Dictionary<GraphType, object> dicDetail = GraphConfigure.DicGraphTypeDetail;
            object o = null;

            // Inputs and Accel hold one flag per input or axis; the other graphs hold one Boolean.
            Dictionary<InputsType, bool> inputsDetail = dicDetail != null && dicDetail.TryGetValue(GraphType.Inputs, out o) ? o as Dictionary<InputsType, bool> : null;
            foreach (UIElement ctl in wpInputs.Children)
            {
                CheckBox cb = ctl as CheckBox;
                if (cb != null)
                {
                    // The Tag must be an exact InputsType name.
                    InputsType type = (InputsType)Enum.Parse(typeof(InputsType), cb.Tag.ToString());
                    cb.IsChecked = inputsDetail != null && inputsDetail.ContainsKey(type) && inputsDetail[type];
                }
            }

            Dictionary<AccelType, bool> accelDetail = dicDetail != null && dicDetail.TryGetValue(GraphType.Accel, out o) ? o as Dictionary<AccelType, bool> : null;
            foreach (UIElement ctl in wpAccel.Children)
            {
                CheckBox cb = ctl as CheckBox;
                if (cb != null)
                {
                    AccelType type = (AccelType)Enum.Parse(typeof(AccelType), cb.Tag.ToString());
                    cb.IsChecked = accelDetail != null && accelDetail.ContainsKey(type) && accelDetail[type];
                }
            }

            cbSpeed.IsChecked = dicDetail != null && dicDetail.TryGetValue(GraphType.Speed, out o) && o is bool && (bool)o;
            cbSysVolt.IsChecked = dicDetail != null && dicDetail.TryGetValue(GraphType.SysVolt, out o) && o is bool && (bool)o;
            cbTemperature.IsChecked = dicDetail != null && dicDetail.TryGetValue(GraphType.Temperature, out o) && o is bool && (bool)o;

            // One item per scale, shown in minutes, such as "2 min".
            foreach (GraphScaleType scaleType in Enum.GetValues(typeof(GraphScaleType)))
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = string.Format("{0} min", (uint)scaleType);
                item.Tag = scaleType;
                cmbScale.Items.Add(item);
                if (scaleType == GraphConfigure.ScaleType)
                {
                    cmbScale.SelectedItem = item;
                }
            }
        }

        #region Events
        /// <summary>
        /// Apply button click event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            // The whole configuration is rebuilt from the controls. The key order is the order
            // in which the owner opens new chart windows.
            Dictionary<GraphType, object> dicDetail = new Dictionary<GraphType, object>();

            Dictionary<InputsType, bool> inputsDetail = new Dictionary<InputsType, bool>();
            foreach (UIElement ctl in wpInputs.Children)
            {
                CheckBox cb = ctl as CheckBox;
                if (cb != null)
                {
                    inputsDetail.Add((InputsType)Enum.Parse(typeof(InputsType), cb.Tag.ToString()), cb.IsChecked == true);
                }
            }
            dicDetail.Add(GraphType.Inputs, inputsDetail);

            Dictionary<AccelType, bool> accelDetail = new Dictionary<AccelType, bool>();
            foreach (UIElement ctl in wpAccel.Children)
            {
                CheckBox cb = ctl as CheckBox;
                if (cb != null)
                {
                    accelDetail.Add((AccelType)Enum.Parse(typeof(AccelType), cb.Tag.ToString()), cb.IsChecked == true);
                }
            }
            dicDetail.Add(GraphType.Accel, accelDetail);

            dicDetail.Add(GraphType.Speed, cbSpeed.IsChecked == true);
            dicDetail.Add(GraphType.SysVolt, cbSysVolt.IsChecked == true);
            dicDetail.Add(GraphType.Temperature, cbTemperature.IsChecked == true);

            GraphConfigure.DicGraphTypeDetail = dicDetail;

            ComboBoxItem scaleItem = cmbScale.SelectedItem as ComboBoxItem;
            if (scaleItem != null)
            {
                GraphConfigure.ScaleType = (GraphScaleType)scaleItem.Tag;
            }

            _IsApply = true;
            Close();
        }

        /// <summary>
        /// Cancel button click event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion
    }
}
