/*
 * Prints a flat list of strings as a run of labels, filling the label's text objects in order with
 * consecutive entries. The list is padded to whole labels and checked against the page limit. Each
 * label is then printed with the configured copy count, and the first label's values are written
 * back into the text objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace bPACEx4DORRAVEL
{
  public class DatabaseRangePrint : IPrintJob
  {
    private PrintUserSetting userSetting;
    private bPACInterface bpacInterface;

    private List<string> dataRecords;

    public PrintUserSetting UserSetting
    {
      get { return userSetting; }
    }
    public bPACInterface BpacInterface
    {
      get { return bpacInterface; }
    }

    public DatabaseRangePrint(bPACInterface bpacInterface, PrintUserSetting userSetting, List<string> dataRecords)
    {
      this.bpacInterface = bpacInterface;
      this.userSetting = userSetting;
      this.dataRecords = dataRecords;
    }
    public void Print(int _iMaxPage4Printer)
    {
      if (UserSetting.Copy > _iMaxPage4Printer || UserSetting.Copy < 1)
      {
        throw new CopyException(_iMaxPage4Printer);
      }

      // An empty list has no label to print.
      if (dataRecords.Count == 0)
      {
        return;
      }

      // Pads the caller's list with empty strings; for example, 7 entries with 3 objects become 9
      // entries, which make 3 labels.
      while (dataRecords.Count % BpacInterface.GetTextObjectCount() != 0)
      {
        dataRecords.Add(string.Empty);
      }

      int num = dataRecords.Count / BpacInterface.GetTextObjectCount();
      // The page count is the number of labels times the number of copies.
      if (num * UserSetting.Copy > _iMaxPage4Printer)
      {
        throw new PageLimitException(_iMaxPage4Printer);
      }

      int lengthMode = 0;
      if (bpacInterface.GetTextAutoLength())
      {
        lengthMode = 5;
      }
      else
      {
        lengthMode = 10;
      }
      BpacInterface.StartPrint(UserSetting.Option, bpaccable.DataSource.bdsDatabase, num, lengthMode);
      int count = 0;
      // The list holds at least one label here.
      do
      {
        for (int j = 0; j < BpacInterface.GetTextObjectCount(); j++)
        {
          BpacInterface.SetTextObjectContentByIndex(j, dataRecords[count++]);
        }
        BpacInterface.PrintOut(UserSetting.Copy);
      } while (count < dataRecords.Count);

      // Leaves the text objects holding the first label's entries.
      for (int i = 0; i < BpacInterface.GetTextObjectCount(); ++i)
      {
        BpacInterface.SetTextObjectContentByIndex(i, dataRecords[i]);
      }
      BpacInterface.EndPrint();
    }
  }
}
