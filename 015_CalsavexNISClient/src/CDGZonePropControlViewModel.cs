/*
 * A view model for a zone's property panel. At construction it copies the zone's name and number,
 * then gathers every CDGBaseElement under the zone's root CDGCentral whose Zone equals that
 * number. It exposes them through a filtered default collection view. SearchRequestCmd stores the
 * search text and refreshes the view, so the view keeps only elements whose Name contains that
 * text. GetNewAppObject writes the edited ZoneNb back into the zone object.
 */
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Collections;
using Calsavex.NIS.Client.Controls;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

using Translation;

using static Calsavex.NIS.Client.GlobalMethods;
using Seldelor.Utilities.Bindable;
using System.IO.Compression;

namespace Calsavex.NIS.Client
{
    class CDGZonePropControlViewModel : BasePropControlViewModel
    {
        TreeNode<AppObjectNode> appObjectsTreeNode;

        public TreeNode<AppObjectNode> AppObjectsTreeNode { 
            get
            {
                return appObjectsTreeNode;
            }
            set
            {
                SetProperty(ref appObjectsTreeNode, value);
            }
        }

        int zone;

        public int ZoneNb
        {
            get { return zone; }
            set { SetProperty(ref zone, value); }
        }

        List<AppObject> elementsInZone = new List<AppObject>();
        public ICollectionView ElementsInZone { get; set; }

        DeviceTreeBuilder<AppObjectNode> _treeBuilder;

        string _searchedText;

        public string SearchedText
        {
            get
            {
                return _searchedText;
            }
            set
            {
                SetProperty(ref _searchedText, value);
            }
        }

        bool _matchCase;

        private void GetElementsInZone()
        {
            CDGCentral central = FindRoot(MainObject) as CDGCentral;
            // If the root is not a CDGCentral, ElementsInZone stays null, which is why
            // SearchRequest checks it before refreshing.
            if (central != null)
            {

                // The comparison reads ZoneNb, so ZoneNb must be set before this runs. Each call
                // builds a new list and replaces the old one.
                elementsInZone = FindAllChildren(central, AppObjects).Where(x => x is CDGBaseElement && (x as CDGBaseElement).Zone == ZoneNb).ToList();
                // The filter is attached to the default view of this new list, so it only takes
                // effect on the view created here.
                ElementsInZone = CollectionViewSource.GetDefaultView(elementsInZone);
                ElementsInZone.Filter = ElementsInZoneFilter ;
            }
        }

        bool ElementsInZoneFilter(object ob)
        {
            AppObject appObj = ob as AppObject;
            // Items that are not AppObjects pass, and an empty search shows everything. Otherwise
            // the match is an ordinal, case-insensitive substring test, so "det" keeps "Smoke
            // Detector 3".
            return appObj == null
                    || String.IsNullOrEmpty(SearchedText)
                    || appObj.Name.IndexOf(SearchedText, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        void SearchRequest(SearchEventArgs searchArgs)
        {
            _matchCase = searchArgs.MatchCase;
            // SearchedText must be stored before Refresh, because the filter reads it when the
            // view is re-evaluated.
            SearchedText = searchArgs.Text;
            if (ElementsInZone != null)
            {
                ElementsInZone.Refresh();
            }
        }

        public RelayCommand<SearchEventArgs> SearchRequestCmd { get; private set; }

        public CDGZonePropControlViewModel(Helpers.INavigator navigator, ITorlaren torlaren, List<AppObject> objs, CDGZone sen) : base(navigator, torlaren, objs)
        {
            // OnPropChanged is subscribed before MainObject, Name and ZoneNb are assigned, so
            // those assignments already reach OnPropertyNameChanged.
            _matchCase = false;
            SearchedText = "";
            PropertyChanged += OnPropChanged;
            MainObject = sen;
            Name = sen.Name;
            ZoneNb = sen.ZoneNb;
            // This call must follow the ZoneNb assignment, because the element query filters on
            // that value.
            GetElementsInZone();
            SearchRequestCmd = new RelayCommand<SearchEventArgs>(SearchRequest);
        }

        /// <summary>
        /// Returns the same zone instance cast to T, which gives null if T is not compatible with
        /// CDGZone.
        /// </summary>
        public override T GetNewAppObject<T>()
        {            
            ((CDGZone)MainObject).ZoneNb = ZoneNb;
            return MainObject as T;
        }


        public override void InitData()
        {
            base.InitData();
            Validate("Name");
        }

        private void OnPropChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyNameChanged(sender, e);
        }

        /// <summary>
        /// Blank or whitespace names fail. With no MainObject, any existing object with the same
        /// name fails. Otherwise only a CDGBaseElement with the same name and a different
        /// RegisterAddress than MainObject counts as a repeat.
        /// </summary>
        public override RuleResult ValidateDeviceName()
        {
            if (String.IsNullOrEmpty(_name) || String.IsNullOrWhiteSpace(_name))
                return new RuleResult(dictionary.Instance["Name can not be empty"]);
            if (MainObject == null)
            {
                if (AppObjects.Where(x => x.Name == Name).FirstOrDefault() != null)
                    return new RuleResult(dictionary.Instance["Name is reapeted"]);
            }
            else
            {
                if (AppObjects.Where(x => x.Name == Name && (x is CDGBaseElement && ((CDGBaseElement)x).RegisterAddress != ((CDGBaseElement)MainObject).RegisterAddress)).FirstOrDefault() != null)
                    return new RuleResult(dictionary.Instance["Name is reapeted"]);
            }
            return RuleResult.Valid;
        }
    }
}
