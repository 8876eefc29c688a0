/*
 * Edits one employee group: Load copies the wrapped Group's values into the bindable properties,
 * and each property setter writes a changed value back to Group when one is present. The
 * constructor stores the group and the server's group list, then registers the name rule and calls
 * Load. Parent choices come from the server list as pairs of id text and name. Validation and load
 * failures are logged, then turned into translated messages.
 */
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Saik;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Calsavex.NIS.Client.Permissions.Saik.GroupsAndTimezones
{
    class SaikEmployeeGroupViewModel : SaikManageGroupBaseViewModel
    {
        public Calsavex.NIS.Common.Saik.SaikEmployeeGroup Group { get; set; }

        int groupId;

        private Tuple<string, string> parent;

        /// <summary>
        /// Builds one line per non-empty value among name, external id and parent name, each ending
        /// in a newline, so with no values set it returns an empty string.
        /// </summary>
        public string ToolTipText
        {
            get
            {
                var s = "";
                if (!string.IsNullOrEmpty(Name))
                    s += Translation.Texts.Name + ": " + Name + System.Environment.NewLine;
                if (!string.IsNullOrEmpty(ExternallId))
                    s += Translation.Texts.ExternallId + ": " + ExternallId + System.Environment.NewLine;
                if (Parent != null && !string.IsNullOrEmpty(Parent.Item2))
                    s += Translation.Texts.ParentGroup + ": " + Parent.Item2 + System.Environment.NewLine;
                return s;
            }
        }


        /// <summary>
        /// Group and oldGroupsFromServer are assigned before Load runs, because Load and
        /// MakeParents read both.
        /// </summary>
        public SaikEmployeeGroupViewModel(INavigator n, Calsavex.NIS.Common.Saik.SaikEmployeeGroup gr,long id,string name, System.Collections.Generic.List<Calsavex.NIS.Common.Saik.SaikEmployeeGroup> oldgroups) : base(n ,id,name)
        {
            Group = gr;
            oldGroupsFromServer = oldgroups;

            AddRule("Name", () => ValidateGroupName());

            Load();
        }



        private RuleResult ValidateGroupName()
        {
            try
            {

            
            if (string.IsNullOrEmpty(Name) || string.IsNullOrWhiteSpace(Name))

            {
                return new RuleResult(Translation.dictionary.Instance["Field cannot be empty"]);
            }
            // Another entry with the same name counts as a duplicate if its GroupId differs or its
            // Group is not equal to this one, so only an entry matching on both is taken to be
            // this group itself.
            if (Groups != null && Groups.Where(x => x.Name == name && ((x.GroupId != GroupId) || !x.Group.Equals(Group))).FirstOrDefault() != null)
            {
                return new RuleResult(Translation.dictionary.Instance["Name is reapeted"]);
            }

            }
            catch (System.Exception e)
            {

                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("SaikEmployeeGroupViewModel ", e);
                return new RuleResult(Translation.dictionary.Instance["Error"]);
            }
            return RuleResult.Valid;
        }

        /// <summary>
        /// A new collection is built on every read, so a bound list picks up the current GroupId
        /// once PossibleParents change is raised.
        /// </summary>
        public ObservableCollection<Tuple<string, string>> PossibleParents { get => MakeParents(); }
        
        private ObservableCollection<Tuple<string, string>> MakeParents()
        {
            var result = new ObservableCollection<Tuple<string, string>>();
            // The "-1" key means no parent; choosing it stores -1 in ParentGroupId through the
            // Parent setter.
            result.Add(new Tuple<string, string>("-1", Translation.dictionary.Instance["None"]));
            if (oldGroupsFromServer != null)
                foreach (SaikEmployeeGroup sg in oldGroupsFromServer)
                    if (sg.GroupId != GroupId)
                        result.Add(new Tuple<string, string>(sg.GroupId.ToString(), sg.Name));
            return result;
        }
        string name="";
        /// <summary>
        /// Like the other setters, this writes to Group only when SetProperty reports a change and
        /// Group is set.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                if (SetProperty(ref name, value, "Name"))
                {
                    if (Group != null)
                    {
                        Group.Name = value;
                    }

                }
            }
        }
        string extid="";
        public string ExternallId
        {
            get
            {
                return extid;
            }
            set
            {
                if (SetProperty(ref extid, value, "ExternallId"))
                {
                    if (Group != null)
                    {
                        Group.ExternallGroupId = value;
                    }
                }
            }
        }
        string extparrentid="";
        public string ExternallParrentId
        {
            get
            {
                return extparrentid;
            }
            set
            {
                if (SetProperty(ref extparrentid, value, "ExternallParrentId"))
                {
                    if (Group != null)
                    {
                        Group.ExternallGroupParent = value;
                    }
                }
            }
        }
        public int GroupId
        {
            get
            {
                return groupId;
            }
            set
            {
                if (SetProperty(ref groupId, value, "GroupId"))
                {
                    if (Group != null)
                    {
                        Group.GroupId = value;
                    }
                }
            }
        }
        public Tuple<string, string> Parent
        {
            get
            {
                return parent;
            }
            set
            {
                if (SetProperty(ref parent, value, "Parent"))
                {
                    if (Group != null)
                    {
                        // Item1 carries the parent id as text and is parsed back to an int here.
                        Group.ParentGroupId = Convert.ToInt32(value.Item1);
                    }
                }
            }
        }



        public void Load()
        {
            try
            {
                Name = Group != null? Group.Name : "";
                // GroupId is set before PossibleParents change is raised, so the rebuilt list
                // already leaves this group out when the parent is looked up by its id text.
                GroupId = Group != null?Group.GroupId:0;
                this.OnPropertyChanged("PossibleParents");
                Parent = GetTupleFromList<string>(Group.ParentGroupId.ToString(), PossibleParents);
                ExternallId = Group != null ? Group.ExternallGroupId : "";
                ExternallParrentId = Group != null ? Group.ExternallGroupParent : "";
                // Runs the name rule once all values are loaded, so an empty or repeated name
                // shows at once.
                Validate("Name");
            }
            catch (System.Exception e)
            {

                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("SaikEmployeeGroup load ", e);
                // Any failure while loading is written to the log file with inner exceptions and
                // shown as a generic error.
                ShowError(Translation.dictionary.Instance["Unknown error"]);
            }
        }
    }
}
