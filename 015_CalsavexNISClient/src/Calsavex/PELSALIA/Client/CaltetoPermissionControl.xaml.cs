using System;
using System.Threading.Tasks;
using Calsavex.PELSALIA.Client.Controls;
using Calsavex.PELSALIA.Common;

namespace Calsavex.PELSALIA.Client;

public partial class CaltetoPermissionControl : CfgControlWithSimpleValidation
{
    public CaltetoPermissionControl(Calteto calteto)
    {
        InitializeComponent();
        ViewModel = new CaltetoPermissionViewModel(calteto);
        DataContext = ViewModel;
        // The view model must be set first, because the refresh reads it.
        RefreshPersons();
    }

    public override EnumButtons WindowButtons => EnumButtons.Exit;

    private async void RefreshPersons()
    {
        await Task.Run(() => {
            // Dispatcher.Invoke runs the command on the UI thread, so Task.Run only delays it
            // until the constructor has returned.
            Dispatcher.Invoke(() => {
                if (ViewModel != null)
                {
                    var m = (CaltetoPermissionViewModel)ViewModel;
                    if (m.RefreshCommand.CanExecute(null))
                    {
                        m.RefreshCommand.Execute(null);
                    }

                    return;
                }
            });
        });
    }
}
