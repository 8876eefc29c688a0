/*
 * Supplies the view model for editing a Varya element group: it copies the group's Name into the
 * form, keeps the group as MainObject, and subscribes a property-change handler whose body does
 * nothing.
 */
namespace Calsavex.NIS.Client;

using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Common;
using Helpers;
using Translation;

internal class VaryaElementGroupViewModel : BasePropControlViewModel
{
    private string name = "";

    public VaryaElementGroupViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs, VaryaElementGroup ob)
        : base(navigator, torlaren, objs)
    {
        PropertyChanged += OnGroupPropertyChanged;
        Name = ob.Name;
        MainObject = ob;
    }

    private void OnGroupPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
    }

}
