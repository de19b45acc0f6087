/*
 * Prints labels from database rows. Print chooses which rows to print and how many copies of each,
 * collects them in a plan from row index to copy count, and checks the total against the printer's
 * page limit. It then starts the job and, before printing each row, calls the supplied callback
 * with that row's index, except for the first row that is already shown. It ends the job and
 * resets the print mode and range fields in the shared PrintUserSetting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataBaseInterface;


namespace bPACEx4DORRAVEL
{
  public class DatabasePrint : IPrintJob
  {
    public PrintUserSetting userSetting;
    public bPACInterface bpacInterface;


    /// <summary>
    /// Receives a row index before that row's copies are printed.
    /// </summary>
    private Action<int> updateNextDataBaseData;

    /// <summary>
    /// Copy count used only when the table has no rows and All is chosen.
    /// </summary>
    private int copy;

    /// <summary>
    /// When true, Print ignores the preset mode and derives it from the row count and the
    /// selection.
    /// </summary>
    private bool isFromMainWnd;

    private SourceData sourceData;
    public PrintUserSetting UserSetting
    {
      get { return userSetting; }
    }
    public bPACInterface BpacInterface
    {
      get { return bpacInterface; }
    }

    public DatabasePrint(bPACInterface bpacInterface, PrintUserSetting userSetting, SourceData sourcedata, Action<int> updateNextDataBaseData, int copy, bool isMain = false)
    {
      this.bpacInterface = bpacInterface;
      this.userSetting = userSetting;
      this.sourceData = sourcedata;
      this.updateNextDataBaseData = updateNextDataBaseData;
      this.copy = copy;
      this.isFromMainWnd = isMain;
    }

    /// <summary>
    /// Reads the row's column_copy value; a negative index is returned unchanged, so -1 never
    /// counts as a positive copy count.
    /// </summary>
    private int ThisRowCopy(int i)
    {
      if (i < 0)
      {
        return i;
      }
      return (int)sourceData.Datatable.Rows[i]["column_copy"];
    }
    public void Print(int _iMaxPage4Printer)
    {
      int row_count = sourceData.Datatable.Rows.Count;


      if (isFromMainWnd)
      {
        if (row_count == 0)
        {
          UserSetting.Printwhatdata = PrintWhatData.All;
        }
        else if (sourceData.GetSelectCount() > 0)
        {
          UserSetting.Printwhatdata = PrintWhatData.Marked;
        }
        else
        {
          UserSetting.Printwhatdata = PrintWhatData.Current;
        }
      }
      // Set to 5 or 10 from GetTextAutoLength and passed through to StartPrint.
      int lengthMode = 0;
      if (bpacInterface.GetTextAutoLength())
      {
        lengthMode = 5;
      }
      else
      {
        lengthMode = 10;
      }
      int current = sourceData.CurRow;
      int startIndex = -1;
      // Maps a row index, or -1 for an empty table, to its copies; rows with zero or fewer copies
      // are left out.
      var printPlan = new Dictionary<int, int>();

      switch (UserSetting.Printwhatdata)
      {
        case PrintWhatData.All:
          if (row_count == 0)
          {
            int currentCopy = this.copy;
            if (currentCopy > 0)
              printPlan.Add(-1, currentCopy);
          }
          startIndex = 0;
          for (int i = 0; i < row_count; i++)
          {
            int thisCopy = ThisRowCopy(i);
            if (thisCopy > 0)
            {
              printPlan.Add(i, thisCopy);
            }
          }
          break;
        case PrintWhatData.Marked:
          List<int> idxs = sourceData.GetSelectIndexs();
          startIndex = idxs[0];
          foreach (var idx in idxs)
          {
            int thisCopy = ThisRowCopy(idx);
            if (thisCopy > 0)
            {
              printPlan.Add(idx, thisCopy);
            }
          }
          break;
        case PrintWhatData.Current:
          int currentRow = sourceData.CurRow;
          startIndex = currentRow;
          int thatCopy = ThisRowCopy(currentRow);
          if (thatCopy > 0)
          {
            printPlan.Add(currentRow, thatCopy);
          }
          break;
        case PrintWhatData.Range:
          // From, To and Every are one-based, and each must lie between 1 and row_count.
          if (
              UserSetting.PrintRangeFrom < 1 ||
              UserSetting.PrintRangeFrom > row_count ||
              UserSetting.PrintRangeTo < 1 ||
              UserSetting.PrintRangeTo > row_count ||
              UserSetting.PrintRangeEvery < 1 ||
              UserSetting.PrintRangeEvery > row_count
              )
          {
            throw new RangeException(row_count);
          }
          if (UserSetting.PrintRangeFrom > UserSetting.PrintRangeTo)
          {
            throw new RangeException(0);
          }
          startIndex = UserSetting.PrintRangeFrom - 1;
          // Steps from From-1 while the index is below To; for example, From 2, To 7, Every 2
          // gives indexes 1, 3 and 5.
          for (int i = UserSetting.PrintRangeFrom - 1; i < UserSetting.PrintRangeTo; i = i + UserSetting.PrintRangeEvery)
          {
            int thisCopy = ThisRowCopy(i);
            if (thisCopy > 0)
            {
              printPlan.Add(i, thisCopy);
            }
          }
          break;
      }
      int copyNum = printPlan.Values.Sum();
      // With an empty table the total checks are skipped, so an empty plan starts and ends a job
      // with no output.
      if (row_count > 0)
      {
        if (copyNum > _iMaxPage4Printer)
        {
          throw new PageLimitException(_iMaxPage4Printer);
        }
        if (copyNum < 1)
        {
          throw new CopyException(_iMaxPage4Printer);
        }
      }

      BpacInterface.StartPrint(UserSetting.Option, bpaccable.DataSource.bdsDatabase, printPlan.Count, lengthMode);

      foreach (var record in printPlan)
      {
        if (record.Key != -1)
        {
          // The update is skipped only when the key equals both the current row and startIndex. In
          // All mode with current row 3, startIndex is 0, so row 3 still triggers an update.
          if (current != record.Key || current != startIndex)
          {
            // 由于要出发前一张 所以第一张特殊处理 不出发
            updateNextDataBaseData(record.Key);
          }
        }
        BpacInterface.PrintOut(record.Value);
      }

      BpacInterface.EndPrint();
      // The next job defaults to Current with no range unless the caller sets these fields again.
      UserSetting.Printwhatdata = PrintWhatData.Current;
      UserSetting.PrintRangeFrom = 0;
      UserSetting.PrintRangeTo = 0;
      UserSetting.PrintRangeEvery = 0;
    }
  }
}
