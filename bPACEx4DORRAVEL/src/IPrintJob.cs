/*
 * Common shape of print jobs: settings, printer interface and a page-limited Print.
 */
using bpaccable;

namespace bPACEx4DORRAVEL
{
  public interface IPrintJob
  {
    PrintUserSetting UserSetting { get; }
    bPACInterface BpacInterface { get; }
    void Print(int _iMaxPage4Printer);
  }
}
