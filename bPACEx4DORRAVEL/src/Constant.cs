/*
 * Shared limits and strings for the label program: default text object index, export height range,
 * text length and line limits, block and font size bounds, unit symbols and inch conversions.
 */
namespace bPACEx4DORRAVEL
{
  public class Constant
  {
    public const int DEF_SELECTED_TEXT_OBJ_IDX = 0;

    public const double MIN_EXPORT_FILE_HEIGHT = 1.0;
    public const double MAX_EXPORT_FILE_HEIGHT = 999.9;

    /// <summary>
    /// The value -1 is also the Invalid member of the cable, wrap, flag, text, unit and media
    /// enums.
    /// </summary>
    public const int INVALID_DATA_4_INT = -1;
    public const double INVALID_DATA_4_DOUBLE = -1;

    public const int TEXT_OBJECT_CONTENT_LENGTH_LIMIT = 256;
    public const int TEXT_OBJECT_LINE_NUMBER_LIMIT = 10;

    public const string UNIT_TYPE_MM_STRING = "mm";
    public const string UNIT_TYPE_INCH_STRING = "\"";
    
    public const int MIN_BLOCK_SIZE = 1;
    public const int MAX_BLOCK_SIZE = 50;

    public const int MIN_FONT_SIZE = 10;
    public const int MAX_FONT_SIZE = 9999;

    public const double DPI_PER_INCH = 1440;
    public const double MM_PER_INCH = 25.4;
  }
}
