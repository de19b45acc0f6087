/*
 * Prints the current layout with no data source. It checks that the copy count lies between 1 and
 * the printer's page limit, then runs one start, output and end cycle.
 */
namespace bPACEx4DORRAVEL
{
  public class GeneralPrint : IPrintJob
  {
    private PrintUserSetting userSetting;
    private bPACInterface bpacInterface;
    public PrintUserSetting UserSetting
    {
      get { return userSetting; }
    }
    public bPACInterface BpacInterface
    {
      get { return bpacInterface; }
    }

    public GeneralPrint(bPACInterface bpacInterface, PrintUserSetting userSetting)
    {
      this.bpacInterface = bpacInterface;
      this.userSetting = userSetting;
    }
    public void Print(int _iMaxPage4Printer)
    {
      if (UserSetting.Copy > _iMaxPage4Printer || UserSetting.Copy < 1)
      {
        throw new CopyException(_iMaxPage4Printer);
      }

      // One record, length mode 0.
      BpacInterface.StartPrint(UserSetting.Option, bpaccable.DataSource.bdsNormal, 1, 0);
      BpacInterface.PrintOut(UserSetting.Copy);
      BpacInterface.EndPrint();
    }
  }
}
