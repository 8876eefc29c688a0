using Calsavex.NIS.Common;
using Calsavex.NIS.Client.CustomValidation;
using System.Collections.Generic;
using System.Windows;
using Translation;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for KaDeSystemPropControl.xaml
    /// </summary>
    public partial class KaDeSystemPropControl : UserControlWithValidationInfo, INewDevice, IUndeletableElement, ISetProp
    {
        KaDeSystem kadeSystemm;
        /// <summary>
        /// Reading this has side effects. The first read creates a KaDeSystem from the name field,
        /// and later reads copy the field values into the existing object through SetProp. It never
        /// returns null.
        /// </summary>
        public KaDeSystem KaDeSystem
        {
            get
            {
                if (kadeSystemm == null)
                {
                    kadeSystemm = new KaDeSystem(nTextBoxName.Value);
                }
                else
                {
                    SetProp();
                }
                return kadeSystemm;
            }
            set
            {
                // DataContext and the backing field are set before the name box, so the box shows
                // the assigned system's name.
                this.DataContext = value;
                kadeSystemm = value;
                nTextBoxName.Value = kadeSystemm.Name;
            }
        }
        IsNewDevice IsNewDevice { get; set; }

        public List<AppObject> NewDevices
        {
            get
            {
                List<AppObject> ret = new List<AppObject>();
                // The getter never returns null, so this list always holds exactly one system.
                if (KaDeSystem != null)
                    ret.Add(KaDeSystem);
                return ret;
            }
        }

        //Konstruktor klase sa prosledjenom vrednoscu da li je kontroler novi ili ne
        public KaDeSystemPropControl(IsNewDevice isnew)
        {
            InitializeComponent();
            #region Locale
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            #endregion
                        
            this.IsNewDevice = isnew;

            // LAN search is offered only when isnew is not IsNewDevice.THIS.
            if (isnew == IsNewDevice.THIS)
            {
                buttonLANSearch.Visibility = Visibility.Collapsed;
            }
            else
            {
                buttonLANSearch.Visibility = Visibility.Visible;
            }

            setBinding(nTextBoxName);
        }
        //Konstruktor klase sa prosledjenom listom objekata i novim kontrolerom
        public KaDeSystemPropControl(List<AppObject> appObjects, IsNewDevice isnew)
            : this(isnew)
        {
            // No system is given here, so -1 goes to the name validation; the other constructor
            // passes the system's Id.
            nTextBoxName.validation = new AppObjectNameValidation(-1, appObjects);
        }
        //Konstruktor klase sa prosledjenim KaDe sistemom i objekatima za proveru imena u oblasti
        public KaDeSystemPropControl(KaDeSystem kadeSystem, List<AppObject> appObjects, IsNewDevice isnew)
            : this(isnew)
        {
            KaDeSystem = kadeSystem;
            nTextBoxName.validation = new AppObjectNameValidation(kadeSystem.Id, appObjects);
        }

        //Pomocna funkcija za postavljanje vrednosti elemenata nakon obavljene akcije izmena
        public void SetProp()
        {
            kadeSystemm.Name = nTextBoxName.Value;
        }
        /// <summary>
        /// Event za dugme buttonLanSearch, koji trazi kontrolere u LAN mreznom okruzenju
        /// </summary>
        /// <param name="sender">Kontrola koja je pokrenula event</param>
        /// <param name="e"></param>
        private void buttonLANSearch_Click(object sender, RoutedEventArgs e)
        {
            // The search control replaces everything in mainStackPanel. It is built with the
            // parameterless constructor, so its SystemID stays 0 and it gets no object list.
            mainStackPanel.Children.Clear();
            //Instanciranje novog objekta na Window-u
            mainStackPanel.Children.Add(new KaDeLocalSearchControl()); 

        }
    }
}
