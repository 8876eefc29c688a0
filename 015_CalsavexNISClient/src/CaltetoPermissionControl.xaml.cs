/*
 * Shows a permissions view for the given calteto: the constructor builds a
 * CaltetoPermissionViewModel, binds it as DataContext, then starts a person refresh through its
 * RefreshCommand.
 */
using System;
using System.Threading.Tasks;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client;

public partial class CaltetoPermissionControl : CfgControlWithSimpleValidation
{
    public CaltetoPermissionControl(Common.Calteto calteto)
    {
        InitializeComponent();
        ViewModel = new CaltetoPermissionViewModel(calteto);
        DataContext = ViewModel;
        RefreshPersons();
    }

    /// <summary>
    /// Only an Exit button is offered.
    /// </summary>
    public override EnumButtons WindowButtons => EnumButtons.Exit;

    private async void RefreshPersons()
    {
        await Task.Run(() => {
            // Dispatcher.Invoke sends the work back to the UI thread, so the command runs there
            // and the background task only waits.
            Dispatcher.Invoke(() => {
                if (ViewModel != null)
                {
                    var m = (CaltetoPermissionViewModel)ViewModel;
                    // The refresh is skipped when the command reports it cannot run.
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
