/*
 * Base for permissions; XmlInclude lets the listed subtypes serialize through this type. TableId
 * selects the link kind that GetPermissionType shows in parentheses, and Priority selects a label
 * from AvailablePriorities. PriorityName joins the two, and ToolTipText stacks labelled lines from
 * the filled display fields. CompareTo, which subclasses extend, is a change test returning 1 or
 * 0.
 */
using Seldelor.Utilities.Bindable;
using System;
using System.Collections.Generic;
using System.Linq;
using Translation;

namespace Calsavex.NIS.Common
{
    [Serializable]
    [System.Xml.Serialization.XmlInclude(typeof(SaikPermissionKey))]
    [System.Xml.Serialization.XmlInclude(typeof(SaikPermissionTimezone))]
    [System.Xml.Serialization.XmlInclude(typeof(SaikPermissionKeyEmployee))]
    public class SaikPermission : BindableBase, IComparable<SaikPermission>
    {
        private int priority = 0;
        public SaikPermission()
        {
        }
        [System.Xml.Serialization.XmlIgnore]
        public virtual string ToolTipText
        {
            get
            {
                // Each non-empty value adds a "label: value" line ending in Environment.NewLine.
                // ShowStartDate formats a non-nullable DateTime, so its line is always present;
                // the end date line appears only when ShowEndDate is not empty.
                string result = "";

                if (!string.IsNullOrEmpty(this.Code))
                    result = result + Translation.dictionary.Instance["Code"] + ": " + this.Code + Environment.NewLine;

                if (!string.IsNullOrEmpty(this.Membership))
                    result = result + Translation.dictionary.Instance["Membership"] + ": " + this.Membership + Environment.NewLine;

                if (!string.IsNullOrEmpty(this.ShowStartDate))
                    result = result + Texts.StartDate + ": " + this.ShowStartDate + Environment.NewLine;

                if (!string.IsNullOrEmpty(this.ShowEndDate))
                    result = result + Texts.EndDate + ": " + this.ShowEndDate + Environment.NewLine;

                if (!string.IsNullOrEmpty(this.PriorityName))
                    result = result + Texts.Priority + ": " + this.PriorityName + Environment.NewLine;

                if (!string.IsNullOrEmpty(this.Name))
                    result = result + Texts.Name + ": " + this.Name + Environment.NewLine;

                return result;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string Code { get; set; }
        [System.Xml.Serialization.XmlIgnore]
        public string Membership { get; set; }
        [System.Xml.Serialization.XmlIgnore]
        public string ShowStartDate
        {
            // "HH" is the 24-hour clock, so 09:00 and 21:00 display as 09 and 21.
            get { return this.StartDate.ToString("yyyy-MM-dd HH:mm:ss"); }
        }
        [System.Xml.Serialization.XmlIgnore]
        public string ShowEndDate
        {
            get
            {
                // A null EndDate and default(DateTime) both mean no end date and display as an
                // empty string, which also drops the end date line from ToolTipText.
                if (this.EndDate != null && this.EndDate.Value != default(DateTime))
                    return this.EndDate.Value.ToString("yyyy-MM-dd HH:mm:ss");
                else
                    return "";
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public Dictionary<int, string> AvailablePriorities
        {
            get
            {
                // Built anew on every read with translated labels. The keys are listed out of
                // numeric order and run 0 to 7, so any other Priority has no label.
                return new Dictionary<int, string>()
                {
                    { 0, Translation.dictionary.Instance["Normal"] },
                    { 1, Translation.dictionary.Instance["Priority"] },
                    { 3, Translation.dictionary.Instance["Commision Collecting"] },
                    { 6, Translation.dictionary.Instance["Commsion subordinate"] },
                    { 7, Translation.dictionary.Instance["Commision required"] },
                    { 2, Translation.dictionary.Instance["Multiple using"] },
                    { 4, Translation.dictionary.Instance["Key reservation"] },
                    { 5, Translation.dictionary.Instance["Readonly"] }
                };
            }
        }

        public int Id { get; set; }

        public string PriorityName
        {
            get
            {
                string retVal = "";
                // Timezone permissions show only the link kind, without a priority label.
                if (this is SaikPermissionTimezone)
                {
                    return GetPermissionType();
                }
                var d = this.AvailablePriorities;
                // A Priority missing from the dictionary yields null and leaves retVal empty. For
                // example, Priority 4 with TableId 100 gives the "Key reservation" label followed
                // by "(Employee<->Key)", while Priority 9 gives only the part in parentheses.
                var val = d?.Where(x => x.Key == this.Priority).Select(x => x.Value).FirstOrDefault();
                if (!String.IsNullOrEmpty(val))
                {
                    retVal = val;
                }
                return retVal + GetPermissionType();
            }
        }

        private string GetPermissionType()
        {
            string value = "";
            // TableId values 100 to 106 each map to one pairing, for example 105 to employee group
            // and key group. Any other TableId gives an empty string, and no two of the separate
            // if blocks can match the same value.
            if (TableId == 100)
            {
                value = "(" + Translation.dictionary.Instance["Employee"] + "<->" + Translation.dictionary.Instance["Key"] + ")";
            }
            if (TableId == 101)
            {
                value = "(" + Translation.dictionary.Instance["Employee group"] + "<->" + Translation.dictionary.Instance["Key"] + ")";

            }
            if (TableId == 102)
            {
                value = "(" + Translation.dictionary.Instance["Employee"] + "<->" + Translation.dictionary.Instance["Timezone"] + ")";
            }
            if (TableId == 103)
            {
                value = "(" + Translation.dictionary.Instance["Employee group"] + "<->" + Translation.dictionary.Instance["Timezone"] + ")";
            }
            if (TableId == 104)
            {
                value = "(" + Translation.dictionary.Instance["Employee"] + "<->" + Translation.dictionary.Instance["Key group"] + ")";
            }
            if (TableId == 105)
            {
                value = "(" + Translation.dictionary.Instance["Employee group"] + "<->" + Translation.dictionary.Instance["Key group"] + ")";
            }
            if (TableId == 106)
            {
                value = "(" + Translation.dictionary.Instance["Key"] + "<->" + Translation.dictionary.Instance["Key group"] + ")";
            }
            return value;
        }
        public int Priority
        {
            get
            {
                return this.priority;
            }
            set
            {
                // PriorityName is derived from Priority, so its change is raised as well for
                // bindings that show the label.
                SetProperty(ref priority, value, "Priority");
                OnPropertyChanged("PriorityName");
            }
        }
        public int TableId { get; set; }
        public DateTime StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public string Name { get; set; }
        public virtual int CompareTo(SaikPermission obj)
        {
            // Returns 1 when Id, TableId, Priority, StartDate or EndDate differ and 0 otherwise,
            // including for a null argument. Name, Code and Membership are not compared.
            int result = 0;

            if (obj != null)
                if (obj != null)
                {
                    if (this.Id != obj.Id ||
                        this.TableId != obj.TableId ||
                        this.Priority != obj.Priority ||
                        this.StartDate != obj.StartDate ||
                        this.EndDate != obj.EndDate)
                        result = 1;
                }

            return result;
        }
    }
}
