/*
 * Enumerations for print mode, cable type, wrap measure, flag layout, text orientation, unit and
 * media; every one except PrintWhatData has an Invalid member equal to -1.
 */
using System;

namespace bPACEx4DORRAVEL
{
  public class Enumeration
  {
  }

  #region 条件打印的从前
  /// <summary>
  /// Values are distinct bits, but DatabasePrint switches on one value at a time.
  /// </summary>
  [Flags]
  public enum PrintWhatData
  {
    All = 1,
    Current = 2,
    Marked = 4,
    Range = 8
  };
  #endregion


  #region Cable 从前
  /// <summary>
  /// The numbers are explicit and not in declaration order, so the value, not the position,
  /// identifies each type.
  /// </summary>
  public enum CableTypeEx
  {
    General = 0,
    FacePlate = 1,
    CableWrap = 4,
    HeatShrinkTube = 7,
    CableFlag = 5,
    PatchPanel = 2,
    PunchDownBlock = 3,
    PVCTube = 8,
    DiecutFlag = 6,
    InvalidCableType = Constant.INVALID_DATA_4_INT
  };
  #endregion




  #region CableWrap 从前
  public enum WrapUOM
  {
    Diameter,
    Perimeter,
    CAT5_6,
    CAT6A,
    COAX,
    AWG,
    InvalidWrapUOM = Constant.INVALID_DATA_4_INT
  }
  #endregion

  #region CableFlag 从前
  public enum FlagLayout
  {
    AAHorizontal,
    ABHorizontal,
    AAVertical,
    ABVertical,
    InvalidFlagLayout = Constant.INVALID_DATA_4_INT
  }
  #endregion

  #region TextProperty 从前
  public enum TextOrientation
  {
    Horizontal,
    Vertical,
    InvalidTextOrientation = Constant.INVALID_DATA_4_INT
  }

  #region UnitFunction
  public enum UnitType
  {
    MM,
    Inch,
    InvalidUnitType = Constant.INVALID_DATA_4_INT
  }

  public enum MediaType
  {
    Normal,
    PVC,
    HS,
    FL,
    InvalidMediaType = Constant.INVALID_DATA_4_INT
  }
  #endregion
  #endregion
}
