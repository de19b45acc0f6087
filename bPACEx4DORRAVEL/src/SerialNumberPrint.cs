/*
 * Prints a series of labels from consecutive table rows, starting at the selected row and wrapping
 * to the top, each with the configured number of copies. The copy count, the series length and
 * their product are checked against the printer's page limit before printing starts.
 */
using System.Data;

namespace bPACEx4DORRAVEL
{
  public class SerialNumberPrint : IPrintJob
  {
    private PrintUserSetting userSetting;
    private bPACInterface bpacInterface;
    private DataTable dataTable;
    private int rowCount;
    private int selectedRow;

    public PrintUserSetting UserSetting
    {
      get { return userSetting; }
    }
    public bPACInterface BpacInterface
    {
      get { return bpacInterface; }
    }

    public SerialNumberPrint(bPACInterface bpacInterface, PrintUserSetting userSetting, DataTable dataTable, int rowCount, int selectedRow)
    {
      this.bpacInterface = bpacInterface;
      this.userSetting = userSetting;
      this.dataTable = dataTable;
      this.rowCount = rowCount;
      this.selectedRow = selectedRow;
    }
    public void Print(int _iMaxPage4Printer)
    {
      if (UserSetting.Copy > _iMaxPage4Printer || UserSetting.Copy < 1)
      {
        throw new CopyException(_iMaxPage4Printer);
      }

      if (UserSetting.SerialNumberCount > _iMaxPage4Printer || UserSetting.SerialNumberCount < 1)
      {
        throw new SerialNumberCountException(_iMaxPage4Printer);
      }

      // Each value can pass its own check yet exceed the limit together; for example, 30 copies of
      // 10 numbers against a limit of 200.
      if (UserSetting.SerialNumberCount * UserSetting.Copy > _iMaxPage4Printer)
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
      BpacInterface.StartPrint(UserSetting.Option, bpaccable.DataSource.bdsSerialize, UserSetting.SerialNumberCount, lengthMode);

      for (int i = 0; i < UserSetting.SerialNumberCount; i++)
      {
        // Wraps around the table; for example, 5 rows, selected row 3 and count 4 give rows 3, 4,
        // 0 and 1.
        int temp_array_row = (i + selectedRow) % rowCount;

        for (int j = 0; j < BpacInterface.GetTextObjectCount(); j++)
        {
          // Text object j takes column j+1, so column 0 is never written to a label.
          BpacInterface.SetTextObjectContentByIndex(j, dataTable.Rows[temp_array_row][j + 1].ToString());
        }

        BpacInterface.PrintOut(UserSetting.Copy);
      }

      BpacInterface.EndPrint();
    }
  }
}
