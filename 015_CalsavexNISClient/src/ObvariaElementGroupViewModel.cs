/*
 * A view model for a VaryaElementGroup that only copies the group's Name and stores the group as
 * MainObject. Its PropertyChanged handler is empty, so edits trigger no validation of their own.
 */
using Common;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.ComponentModel;

namespace Calsavex.NIS.Client
{
    internal class ObvariaElementGroupViewModel : BasePropControlViewModel
    {
        private string name = "";
        public ObvariaElementGroupViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs, VaryaElementGroup ob) : base(navigator, torlaren, objs)
        {
            PropertyChanged += OnGroupPropertyChanged;
            Name = ob.Name;
            MainObject = ob;
        }

        private void OnGroupPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }
}
