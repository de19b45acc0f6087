/*
 * Hosts one attribute editor inside the i_gMain grid. Initial turns the configured control type
 * into a type name. AddCtrl then creates that type by reflection, hands it the event callback,
 * initializes it and adds it to the grid. The public update methods and SetUnitType pass each
 * request on to every child of i_gMain. Those children must all be AttributeUnit instances,
 * because each loop casts them.
 */
#define CODE_ANALYSIS

using System;
using System.Windows;
using System.Windows.Controls;

namespace JalneLor
{
    /// <summary>
    /// AttributeCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class AttributeCtrl : UserControl
    {
        #region Variable
        /// <summary>
        /// Becomes true only after AddCtrl has added a unit, and stays false when the type name
        /// does not resolve.
        /// </summary>
        public bool bIsInitialized;
        #endregion

        #region Constructor and destructor
        public AttributeCtrl()
        {
            InitializeComponent();

            // The size is fixed at 792 by 320 device-independent units.
            this.Width = 792d;
            this.Height = 320d;

            i_gMain.Background = Const.ATTRIBUTE_CTRL_BGCOLOR;
        }
        #endregion

        #region Public methods
        public void Initial(CustomizeWnd_AttibuteCtrl infoAttributeCtrl, WndEventProc lpfnWndEventProc)
        {
            // The control type name is built as "JalneLor." + CtrlType + "Ctrl". A name that
            // does not resolve adds nothing.
            AddCtrl("JalneLor." + infoAttributeCtrl.CtrlType + "Ctrl", 5, 3, lpfnWndEventProc);
        }
        public void UpdateAttributeData()
        {
            foreach (AttributeUnit attritem in i_gMain.Children)
            {
                attritem.UpdateAttributeData();
            }
        }
        public void UpdateAttributeDataByTextSettings()
        {
            foreach (AttributeUnit attritem in i_gMain.Children)
            {
                attritem.UpdateAttributeDataByTextSettings();
            }
        }
        public void UpdateAttributeDataByPrinter()
        {
            foreach (AttributeUnit attritem in i_gMain.Children)
            {
                attritem.UpdateAttributeDataByPrinter();
            }
        }

        public void SetUnitType(bPACEx4DORRAVEL.UnitType eUnitType)
        {
            foreach (AttributeUnit attritem in i_gMain.Children)
            {
                attritem.UpdateUnitType(eUnitType);
            }
        }
        #endregion

        #region Private methods
        private void AddCtrl(string strCtrlType, int X, int Y, WndEventProc lpfnWndEventProc)
        {
            // Type.GetType with a name that is not assembly-qualified searches only the calling
            // assembly and the core library, so the unit type has to live in this assembly.
            Type ctrlType = Type.GetType(@strCtrlType);
            if (null == ctrlType)
            {
                return;
            }
            // The resolved type needs a public parameterless constructor and must derive from
            // AttributeUnit, or the cast throws.
            AttributeUnit AttriUnitObject = (AttributeUnit)Activator.CreateInstance(ctrlType);
            if (AttriUnitObject == null)
            {
                return;
            }
            AttriUnitObject.Margin = new Thickness(X, Y, 0, 0);
            // The callback is stored before InitialCtrl runs, so it is already set if the unit
            // uses it during initialization.
            AttriUnitObject.SetParam(lpfnWndEventProc);
            AttriUnitObject.InitialCtrl();
            // Alignment is applied on Loaded because the combo boxes it looks for are found
            // through the visual tree, which is only built once the control's template exists.
            AttriUnitObject.Loaded += new RoutedEventHandler(CommonFunc.SetComboBoxAlignment);
            this.i_gMain.Children.Add(AttriUnitObject);

            bIsInitialized = true;
        }
        #endregion
    }
}
