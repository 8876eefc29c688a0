/*
 * Holds the settings for creating a report: its name, the time, filter, category and trigger ids,
 * whether PDF, CSV and email output are wanted, and the SMTP settings and recipients used for
 * email. The constructor copies each argument into its property without checks.
 */
using System.Collections.Generic;

namespace Calsavex.NIS.Client
{
    public class CreateReport
    {
        public string Name { get; set; }
        public long TimeId { get; set; }
        public long FilterId { get; set; }
        public long CategoryId { get; set; }
        public long TriggerId { get; set; }
        public bool PDF { get; set; }
        public bool CSV { get; set; }
        public bool Email { get; set; }
        public string E_SMTP { get; set; }
        public bool E_SSL { get; set; }
        public int E_SMTPPort { get; set; }
        public string E_From { get; set; }
        public string E_Subject { get; set; }
        public string E_Text { get; set; }
        public string E_UserName { get; set; }
        public string E_Password { get; set; }
        public List<string> E_ListViewEmail { get; set; }

        /// <summary>
        /// The trigger id comes before the category id here, unlike the property order, so
        /// positional callers must pass the trigger id fourth and the category id fifth.
        /// </summary>
        public CreateReport(string name, long timeId, long filterId, long triggerId, long catId, bool pdf, bool csv, bool email,
                            string e_SMTP, bool e_SSL, int e_SMTPPort, string e_From, string e_Subject, string e_Text, string e_UserName, string e_Password, List<string> e_ListViewEmail)
        {
            Name = name;
            CategoryId = catId;
            TimeId = timeId;
            FilterId = filterId;
            TriggerId = triggerId;
            PDF = pdf;
            CSV = csv;
            Email = email;
            E_SMTP = e_SMTP;
            E_SSL = e_SSL;
            E_SMTPPort = e_SMTPPort;
            E_From = e_From;
            E_Subject = e_Subject;
            E_Text = e_Text;
            E_UserName = e_UserName;
            E_Password = e_Password;
            // The caller's list is stored by reference, so later changes to it show here.
            E_ListViewEmail = e_ListViewEmail;
        }
    }
}
