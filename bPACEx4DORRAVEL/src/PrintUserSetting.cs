namespace bPACEx4DORRAVEL
{
  /// <summary>
  /// What the user chose for one print: the cut option, the copy count, how many serial labels,
  /// and which database records. It starts at one copy, one serial label and the current record.
  /// </summary>
  public class PrintUserSetting
  {
    public bpaccable.PrintOptionConstants Option { get; set; }
    public int Copy { get; set; } = 1;
    public int SerialNumberCount { get; set; } = 1;
    public PrintWhatData Printwhatdata { get; set; } = PrintWhatData.Current;
    public int PrintRangeFrom { get; set; }
    public int PrintRangeTo { get; set; }
    public int PrintRangeEvery { get; set; }

    public PrintUserSetting()
    {
    }

    public PrintUserSetting(bpaccable.PrintOptionConstants option)
    {
      Option = option;
    }
  }
}
