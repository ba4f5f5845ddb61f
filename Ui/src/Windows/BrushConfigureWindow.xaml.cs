/*
 * Builds a dialog in which each tagged combo box in the alarm event grid picks one of eight fixed
 * brushes for a brush configure type. At construction every such combo is filled with color
 * swatches, preselected with the brush that Share currently reports for its type, and recorded in
 * a type-to-combo map. Labels are renamed with input names from SDKShell when any exist. OK copies
 * each selection into BrushConfigure.AllEventBrush, writes it to XML and sets Tag to true. Cancel
 * sets Tag to false, which the owner reads after ShowDialog returns.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Ui.Data;

namespace Ui.Windows {
    /// <summary>
    /// Brush Configure Window Class
    /// </summary>
    public partial class BrushConfigureWindow {
        /// <summary>
        /// Filled once in OnInitControls; btnOK_Click walks it to read back each combo's selection.
        /// </summary>
        private Dictionary<BrushConfigureType, ComboBox> _DicConfigureTypeCtl;

        /// <summary>
        /// Default Constructure
        /// </summary>
        public BrushConfigureWindow() {
            InitializeComponent();            
            OnInitControls();            
        }

        /// <summary>
        /// Init Window Controls
        /// </summary>
        private void OnInitControls() {
            List<SolidColorBrush> lstBrush = new List<SolidColorBrush>();
            // Holds each brush's ToString text in the same order as lstBrush, so a current brush
            // can be matched to an item index by its color text rather than by reference.
            List<string> lstBrushName = new List<string>();
            lstBrush.Add(new SolidColorBrush(Colors.Red));
            lstBrush.Add(new SolidColorBrush(Color.FromRgb(0xF0, 0x4F, 0x31)));
            lstBrush.Add(new SolidColorBrush(Color.FromRgb(0xFA, 0xAF, 0x51)));
            lstBrush.Add(new SolidColorBrush(Colors.Yellow));
            lstBrush.Add(new SolidColorBrush(Color.FromRgb(0x60, 0xBB, 0x46)));
            lstBrush.Add(new SolidColorBrush(Colors.Blue));
            lstBrush.Add(new SolidColorBrush(Colors.Violet));
            lstBrush.Add(new SolidColorBrush(Colors.White));
            foreach (var item in lstBrush)
            {
                lstBrushName.Add(item.ToString());
            }
            
            _DicConfigureTypeCtl = new Dictionary<BrushConfigureType, ComboBox>();

            List<Grid> lgrid = new List<Grid>();
            lgrid.Add(ALARM_EVENT_Grid);
            foreach (var grid in lgrid) {
                foreach (UIElement ctl in grid.Children) {
                    ComboBox cb = ctl as ComboBox;
                    if (cb != null) {
                        if (cb.Tag != null) {
                            // Swatches are added in lstBrush order, so combo item n shows
                            // lstBrush[n] and lines up with lstBrushName[n].
                            foreach (var item in lstBrush)
                            {
                                Border bor = new Border();
                                bor.HorizontalAlignment = HorizontalAlignment.Left;
                                bor.Width = 50;
                                bor.Height = 15;
                                bor.Background = item;
                                cb.Items.Add(bor);
                            }
                            string strTag = cb.Tag.ToString();
                            // The tag must be a BrushConfigureType member name, or Enum.Parse
                            // throws.
                            BrushConfigureType type = (BrushConfigureType)System.Enum.Parse(typeof(BrushConfigureType), strTag);
                            Brush actBrush = Share.GetEventBrush(type);
                            // If the current brush's color text is not one of the eight, IndexOf
                            // returns -1 and the combo is left with no selection.
                            int nIndex = lstBrushName.IndexOf(actBrush.ToString());
                            if (nIndex >= 0)
                            {
                                cb.SelectedIndex = nIndex;
                            }
                            // Dictionary.Add throws if two combos carry the same tag.
                            _DicConfigureTypeCtl.Add(type, cb);
                        }
                    }
                }

                #region hide
                foreach (UIElement ctl in grid.Children) {
                    // With no input names the whole relabel pass is skipped and labels keep their
                    // XAML content.
                    if (SDK.SDKShell._InputNameList == null || SDK.SDKShell._InputNameList.Count == 0) {
                        break;
                    }
                    Label lb = ctl as Label;
                    if (lb != null) {
                        if (lb.Tag != null) {
                            // Label tags are zero-based input indexes shown one-based, so tag "2"
                            // with name "Door" at index 2 becomes "3 - Door"; labels whose index
                            // is out of range or whose name is empty are left as they are.
                            int iTag = int.Parse(lb.Tag as string);
                            if (iTag < SDK.SDKShell._InputNameList.Count) {
                                if (SDK.SDKShell._InputNameList[iTag] != string.Empty) {
                                    lb.Content = (iTag + 1) + " - " + SDK.SDKShell._InputNameList[iTag];
                                }
                            }
                        }
                    }
                }
                #endregion
            }
        }

        #region Events
        /// <summary>
        /// Ok button click event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, RoutedEventArgs e) {
            // Clearing first means only types whose combo has a selection are stored; a combo with
            // no selection drops its type from the map.
            BrushConfigure.AllEventBrush.Clear();
            foreach (BrushConfigureType type in _DicConfigureTypeCtl.Keys) {
                // With no SelectedValuePath set, SelectedValue is the selected Border itself, and
                // its Background is the chosen brush.
                Border bd = _DicConfigureTypeCtl[type].SelectedValue as Border;
                if (bd != null) {
                    BrushConfigure.AllEventBrush.Add(type, bd.Background);
                }
            }
            XmlOperator.WriteBrushConfigureToXml();
            // True tells the owner that colors were saved; SwWindow turns this into
            // IsColorChanged.
            Tag = true;
            Close();
        }

        /// <summary>
        /// Cancel button click event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            // False tells the owner nothing was saved.
            Tag = false;
            Close();
        }
        #endregion        
    }
}
