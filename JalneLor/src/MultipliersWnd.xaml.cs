/*
 * Dialog that lists one port size per block of the current label, read from Static.bPAC when it
 * loads and written back with SetMultipliers on OK. Each row is a label and a text box placed by a
 * top margin. m_listPortSize keeps the boxes in block order, so index i is block i+1.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace JalneLor
{
    /// <summary>
    /// The port size multiplier of each block of a patch panel label.
    /// </summary>
    public partial class MultipliersWnd : PopupWnd
    {
        /// <summary>
        /// Rows are stacked by margin, not by grid rows: row i starts at i times this height, so
        /// the third row (i = 2) starts at 48.
        /// </summary>
        private const double ROW_HEIGHT = 24;
        private readonly List<TextBox> m_listPortSize = new List<TextBox>();

        public MultipliersWnd(Window wndOwner)
            : base(wndOwner)
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Title = ConfigInfoMgr.UIString.Multipliers_Title;
            i_lbBlockNumber.Content = ConfigInfoMgr.UIString.Multipliers_BlockNumber;
            i_lbPortSize.Content = ConfigInfoMgr.UIString.Multipliers_PortSize;
            i_btnOK.Content = ConfigInfoMgr.UIString.OK;
            i_btnCancel.Content = ConfigInfoMgr.UIString.Cancel;

            // A block the label holds no multiplier for starts at 1.
            int[] multipliers = Static.bPAC.GetMultipliers() ?? new int[0];
            for (int i = 0; i < Static.bPAC.GetBlockSize(); i++)
            {
                i_gBlockNumber.Children.Add(new MultiplierLabel(ROW_HEIGHT, i, (i + 1).ToString()));
                TextBox tbPortSize = new TextBox();
                tbPortSize.Height = ROW_HEIGHT;
                tbPortSize.VerticalAlignment = VerticalAlignment.Top;
                tbPortSize.VerticalContentAlignment = VerticalAlignment.Center;
                tbPortSize.Margin = new Thickness(0, i * ROW_HEIGHT, 0, 0);
                // For example, with four blocks and a stored array of two, blocks 3 and 4 show 1.
                tbPortSize.Text = (i < multipliers.Length ? multipliers[i] : 1).ToString();
                i_gPortSize.Children.Add(tbPortSize);
                m_listPortSize.Add(tbPortSize);
            }
        }

        private void i_btnOK_Click(object sender, RoutedEventArgs e)
        {
            // The array has one slot per box, so its length is the block count read when the
            // window loaded.
            int[] multipliers = new int[m_listPortSize.Count];
            for (int i = 0; i < multipliers.Length; i++)
            {
                // A multiplier that is not a whole number of one or more keeps the window open.
                if (!int.TryParse(m_listPortSize[i].Text, out multipliers[i]) || multipliers[i] < 1)
                {
                    // Focus and selection mark the first bad box, for example "0" or "2.5";
                    // nothing is saved, so the label keeps its old multipliers.
                    m_listPortSize[i].Focus();
                    m_listPortSize[i].SelectAll();
                    return;
                }
            }
            Static.bPAC.SetMultipliers(multipliers);
            DialogResult = true;
        }
    }
}
