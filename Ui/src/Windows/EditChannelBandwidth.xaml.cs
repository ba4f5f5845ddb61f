/*
 * Edits a per-channel stream setting packed two bits per channel into one int. On load, each
 * ComboBox in the visual tree gets Off and On entries. Each is then set from its bit pair in
 * ChannelBandwidth, or in DvrClone.ChannelBandwidth when the caller gave no value. Save packs the
 * choices back using the Main (1) or Sub (2) value, stores the result in ChannelBandwidth, and
 * persists DvrClone when one is set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using DataLayer.Entities;
using DataLayer.Business;
using UiToolkit.Windows;

namespace Ui.Windows
{
    public partial class EcbWindow : ChildWindow
    {
        public int ChannelBandwidth { get { return _ChannelBandwidth; } set { _ChannelBandwidth = value; } }
        public Dvr DvrClone { get { return _DvrClone; } set { _DvrClone = value; } }

        /// <summary>
        /// int.MinValue marks that the caller gave no value; any other value takes precedence over
        /// DvrClone's.
        /// </summary>
        private int _ChannelBandwidth = int.MinValue;
        private Dvr _DvrClone = null;

        public EcbWindow()
        {
            InitializeComponent();
        }

        private void ChildWindow_Loaded(object sender, RoutedEventArgs e)
        {
            rbMain.IsChecked = true;

            foreach (ComboBox item in FindVisualChildren<ComboBox>(this))
            {
                item.Items.Add("Off");
                item.Items.Add("On");
                item.SelectedIndex = 1;
            }            

            if (_DvrClone != null || _ChannelBandwidth != int.MinValue)
            {
                if (_ChannelBandwidth == int.MinValue) _ChannelBandwidth = _DvrClone.ChannelBandwidth;
                // Padded to at least 16 binary digits, which is eight two-bit fields, with channel
                // i read from the right. Example: 9 becomes ...00001001, so channel 0 reads "01" =
                // 1 (On) and channel 1 reads "10" = 2 (On).
                string strChannelBandwidth = Convert.ToString(_ChannelBandwidth, 2).PadLeft(16, '0');

                int temp = 0;
                int max = 0;
                int i = 0;
                foreach (ComboBox item in FindVisualChildren<ComboBox>(this))
                {
                    temp = Convert.ToInt32(strChannelBandwidth.Substring(strChannelBandwidth.Length - (2 + (i * 2)), 2), 2);
                    item.SelectedIndex = temp > 0 ? 1 : 0;

                    max = temp > max ? temp : max;
                    i++;
                }

                // The largest field picks the radio button: only a largest value of 1 selects
                // Main, so 2, 3, or all channels Off (0) select Sub. In the example above the
                // maximum is 2, which gives Sub.
                if(max == 1) rbMain.IsChecked = true;
                else rbSub.IsChecked = true;
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            int totalStreamBandwidth = 0;

            int quality = ((bool)rbMain.IsChecked) ? 1 : 2; //Main(1) : Sub(2);

            int i = 0;
            int bandwidth;
            foreach (ComboBox item in FindVisualChildren<ComboBox>(this))
            {                
                if (item.SelectedIndex != 0)
                {
                    // Each On channel stores the quality at bit 2i. Example: Sub with channels 0
                    // and 2 On gives 2 + (2 << 4) = 34.
                    bandwidth = quality << (2 * i);
                    totalStreamBandwidth += bandwidth;
                }

                i++;
            }

            _ChannelBandwidth = totalStreamBandwidth;
            if (_DvrClone != null)
            {
                DvrClone.ChannelBandwidth = totalStreamBandwidth;

                DvrBusiness dvrBusiness = new DvrBusiness();
                // The clone's own IP is passed as the previous IP for the persistence call.
                dvrBusiness.PersistByPreviousIp(DvrClone, _DvrClone.IP);
            }

            Close();
        }

        private void btnCancel_Click(object sedner, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Searches depth-first with each parent before its children, and a match's own descendants
        /// are still searched; this order fixes which channel each ComboBox maps to.
        /// </summary>
        private static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }
    }
}
