/*
 * Shows the Name and Nb of an IMoxaElement in a name box and a numeric up-down, whose localized
 * titles are set by the parameterless constructor. The constructor that takes an element fills
 * both controls through the private property and makes the element the DataContext.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for MoxaComponent.xaml
    /// </summary>
    public partial class MoxaComponent : UserControl
    {
        private IMoxaElement moxaComponent;
        /// <summary>
        /// Assigning copies Name and Nb into the two controls once; this property copies nothing
        /// back to the element.
        /// </summary>
        private IMoxaElement _moxaComponent
        {
            get
            {
                return moxaComponent;
            }
            set
            {
                moxaComponent = value;
                nTextBoxName.Value = moxaComponent.Name;
                nUpDownNb.Value = moxaComponent.Nb;
            }
        }

        public MoxaComponent()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nUpDownNb.Title = Translation.dictionary.Instance["Number"];
        }

        public MoxaComponent(IMoxaElement mx)
            : this()
        {
            _moxaComponent = mx;
            this.DataContext = mx;
        }
    }
}
