using System;
using System.Linq;
using System.Windows;
using System.Drawing.Text;

namespace JalneLor
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // Code page 0 (the system ANSI code page) that CSV files and the printer's file names
            // are read and written in.
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);

            // Init either returns true or ends the process, so base startup runs only after config
            // and fonts pass.
            if (!Init())
            {
                Environment.Exit(0);
            }

            base.OnStartup(e);
        }

        private bool Init()
        {
            if (!ConfigInfoMgr.Initial())
            {
                Environment.Exit(0);
            }
            InstalledFontCollection iFont = new InstalledFontCollection();
            // With no installed font family, an error is shown and the process exits with code 0.
            if( iFont == null || iFont.Families.Count() == 0)
            {
                Message.ErrMsg(ConfigInfoMgr.ErrorMsg.UsableFontFamilyNotFound);
                Environment.Exit(0);
            }
            iFont = null;
            return true;
        }
    }
}
