/*
 * Holds one unit category's type, name, decimal precision, conversion ratio and step value in
 * public fields that the constructor fills.
 */
using System.Windows;
using System.Windows.Controls;
using DataBaseInterface;
using bPACEx4DORRAVEL;

namespace JalneLor
{
    //单位管理的单位类别相关信息
    public class UnitInfo
    {
        public bPACEx4DORRAVEL.UnitType eUnitType;   //单位类别
        public string strUnitType;              //管理单位
        public int iPrecision;                  //小数点位数
        public double lfRatio;                  //转换比率
        public double lfStepValue;              //微调值

        /// <summary>
        /// Copies each argument into its matching field without checks, so a zero ratio or a
        /// negative precision is stored as given.
        /// </summary>
        public UnitInfo(
            bPACEx4DORRAVEL.UnitType _eUnitType,
            string _strUnitType, int _iPrecision, double _lfRatio, double _lfStepValue)
        {
            eUnitType = _eUnitType;
            strUnitType = _strUnitType;
            iPrecision = _iPrecision;
            lfRatio = _lfRatio;
            lfStepValue = _lfStepValue;
        }

    }
}
