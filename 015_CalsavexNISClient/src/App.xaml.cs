using System.Windows;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// The client's start: NewUIClientApp sets the login window as the startup window and merges
    /// the theme and base style dictionaries.
    /// </summary>
    public partial class App : NewUIClientApp
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            StartupInitialization("Torlaren", ClientType.NORMAL, e, "Dark");
            base.OnStartup(e);
        }
    }
}
