/*
 * Visual-tree helpers for WPF controls. GetChildObjects walks the rendered descendants of an
 * element, and the other methods use it to center combo box text. For right-to-left languages
 * reported by ConfigInfoMgr, they also force left-to-right flow with right alignment on combo
 * boxes and other elements. FlipImage mirrors an image horizontally. The tree walk only finds
 * parts that exist once a template has been applied.
 */
#define CODE_ANALYSIS

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JalneLor
{
    public static partial class CommonFunc
    {
        #region common method
        /// <summary>
        /// The walk is depth-first and pre-order: a match is yielded before its own descendants,
        /// and the descendants of a match are searched too. For a Grid holding a Border that holds
        /// a TextBox, GetChildObjects&lt;FrameworkElement&gt; yields the Border, then the TextBox.
        /// </summary>
        public static IEnumerable<T> GetChildObjects<T>(DependencyObject obj) where T : FrameworkElement
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); ++i)
            {
                DependencyObject childObj = VisualTreeHelper.GetChild(obj, i);

                if (childObj is T)
                {
                    yield return (T)childObj;
                }

                foreach (T child in GetChildObjects<T>(childObj))
                {
                    yield return child;
                }
            }
        }

        /// <summary>
        /// Loaded-handler form; the sender is the element whose descendant combo boxes are
        /// adjusted.
        /// </summary>
        public static void SetComboBoxAlignment(object sender, RoutedEventArgs e)
        {
            SetComboBoxAlignment(sender as DependencyObject);
        }
        private static void SetComboBoxAlignment(DependencyObject obj)
        {
            foreach (Control item in GetChildObjects<Control>(obj))
            {
                if (item is ComboBox)
                {
                    ComboBox comboBox = item as ComboBox;
                    comboBox.VerticalContentAlignment = VerticalAlignment.Center;
                }
            }
        }
        private static void ComboBoxForceFlowDirection(object sender, EventArgs e)
        {
            ComboBox cb = sender as ComboBox;     
            try
            {
                // Both the editable text box and the content presenter that shows the selected
                // item are forced. Any exception during the walk is swallowed.
                foreach (TextBox textbox in GetChildObjects<TextBox>(cb))
                {
                    textbox.ForceFlowDirection();
                }
                foreach (ContentPresenter contentPresenter in GetChildObjects<ContentPresenter>(cb))
                {
                    contentPresenter.ForceFlowDirection();
                }                
            }
            catch 
            {
            }
        }
        // http://stackoverflow.com/questions/14625401/wpf-4-5-combobox-selectionboxitemalignment-and-itempanel
        public static void ForceFlowDirection(this ComboBox box)
        {
            if (ConfigInfoMgr.isRTLLanguage())
            {
                // Items flow left to right but sit at the right edge. This style replaces any
                // ItemContainerStyle already set on the box.
                Style itemStyle = new Style(typeof(ComboBoxItem));
                itemStyle.Setters.Add(new Setter(FrameworkElement.FlowDirectionProperty, FlowDirection.LeftToRight));
                itemStyle.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Right));
                box.ItemContainerStyle = itemStyle;

                // Applied once now, and again on every selection change.
                ComboBoxForceFlowDirection(box, null);
                box.SelectionChanged += new SelectionChangedEventHandler(ComboBoxForceFlowDirection);
            }
        }

        // https://social.msdn.microsoft.com/Forums/vstudio/en-US/3fa8f1c3-20ec-42c7-a81f-6f7f887267c9/how-to-forced-rtl-control?forum=wpf
        public static void ForceFlowDirection(this FrameworkElement con)
        {
            if (ConfigInfoMgr.isRTLLanguage())
            {
                // Flow stays left to right while content is right-aligned, so text reads normally
                // but sits on the right as in the rest of an RTL layout.
                con.FlowDirection = FlowDirection.LeftToRight;
                if (con is Control)
                {
                    (con as Control).HorizontalContentAlignment = HorizontalAlignment.Right;
                }

                if (con is TextBlock)
                {
                    (con as TextBlock).TextAlignment = TextAlignment.Right;
                }
            }
        }

        public static void FlipImage(this System.Windows.Controls.Image image)
        {
            // Requires RenderTransform to already be a MatrixTransform, because the as-cast gives
            // null otherwise.
            Matrix m = (image.RenderTransform as MatrixTransform).Matrix;

            // M11 is set, not negated, so repeated calls keep the image mirrored instead of
            // flipping it back.
            m.M11 = -1;

            MatrixTransform mt = new MatrixTransform(m);
            image.RenderTransform = mt;

            // Placing the origin at the center mirrors the image in place instead of about its
            // left edge.
            image.RenderTransformOrigin = new Point(0.5, 0.5);
        }
        #endregion
    }
}
