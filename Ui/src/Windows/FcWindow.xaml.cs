/*
 * Lets the user choose which channels to convert and a file type, starting from a caller-supplied
 * bit mask. The constructor sets the checkboxes from the mask. OK rebuilds the mask from the
 * visible checkboxes and writes the chosen type to the owning SvWindow. Cancel closes without
 * changing either.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using UiToolkit.Windows;
using Ui.SDK;

namespace Ui.Windows
{
    /// <summary>
    /// 파일 변환 Child 윈도우
    /// </summary>
    public partial class FcWindow : ChildWindow
    {
        private const byte MAX_CH = 16;

        // 파일 변환할 채널 비트 마스크
        private uint _ChannelMask;
        public uint ChannelMask
        {
            get { return _ChannelMask; }
        }

        /// <summary>
        /// 생성자
        /// </summary>
        public FcWindow(uint channelMask, ushort channelNum)
        {
            // Stored before OnInitControl, which reads it to set each checkbox's initial state.
            this._ChannelMask = channelMask;
            InitializeComponent();

            OnInitControl(channelNum);
        }

        /// <summary>
        /// 컨트롤 초기화
        /// </summary>
        private void OnInitControl(ushort channelNum)
        {
            // Grid child index i maps to mask bit i-1, and channels above channelNum are hidden.
            for (int i = 1; i <= MAX_CH; i++)
            {
                CheckBox cb = gridChannels.Children[i] as CheckBox;
                if (cb != null)
                {
                    if (i > channelNum)
                        cb.Visibility = Visibility.Hidden;
                    else
                        cb.IsChecked = Convert.ToBoolean((this._ChannelMask >> i - 1) & 1);
                }
            }

            this.cmbFileType.SelectedIndex = 0;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            StringBuilder binaryMask = new StringBuilder();

            for (int i = 1; i <= FcWindow.MAX_CH; i++)
            {
                CheckBox cb = gridChannels.Children[i] as CheckBox;
                if (cb != null && cb.Visibility == Visibility.Visible)
                {
                    // Prepending makes channel 1 the lowest binary digit. For example, with
                    // channels 1 and 3 of three checked, the string is "101", giving mask 5.
                    binaryMask.Insert(0, Convert.ToUInt16(cb.IsChecked));
                }
            }

            this._ChannelMask = Convert.ToUInt32(binaryMask.ToString(), 2);

            SvWindow sv = this.Owner as SvWindow;

            // The index string parses to the enum member with that numeric value, so the combo
            // order must match the enum.
            sv.ConvertType = (ConvertType)Enum.Parse(typeof(ConvertType), 
                                                this.cmbFileType.SelectedIndex.ToString());

            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
