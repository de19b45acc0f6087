/*
 * A bindable, cloneable description of one printer. It holds the printer's name, port, supported
 * options, page limit, user print setting and current print job. RaiseEvent is the only place
 * PropertyChanged is fired.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

namespace JalneLor
{
    public class PrinterInfo : System.ComponentModel.INotifyPropertyChanged, ICloneable
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void RaiseEvent(string propertyname)
        {
            // No subscribers means a null event, so nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyname));
            }
        }

        public string PrinterName { get; set; }
        public bPACEx4DORRAVEL.PrintUserSetting UserSetting { get; set; }
        public string Port { get; set; }
        public bpaccable.PrintOptionConstants SupportOption { get; set; }
        public int MaxPage { get; set; }

        public bPACEx4DORRAVEL.IPrintJob PrintJob { get; set; }

        public PrinterInfo(string printername)
        {
            this.PrinterName = printername;
            UserSetting = new bPACEx4DORRAVEL.PrintUserSetting();
        }
        public PrinterInfo(string printername ,bpaccable.PrintOptionConstants currentoption ):this(printername)
        {
            // The chained constructor first sets a default setting, which this one then replaces
            // with a setting built from the given options.
            UserSetting = new bPACEx4DORRAVEL.PrintUserSetting(currentoption);
        }

        public object Clone()
        {
            // The clone gets a fresh PrintUserSetting built from the source's Option rather than
            // the same instance, and PrintJob is not carried over, so it stays null.
            return new PrinterInfo(this.PrinterName, this.UserSetting.Option) { Port = this.Port, SupportOption = this.SupportOption,MaxPage=this.MaxPage };
        }
    }
}
