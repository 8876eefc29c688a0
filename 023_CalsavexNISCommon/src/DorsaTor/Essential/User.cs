using System;
using System.Collections.Generic;
using Calsavex.NIS.Common;
using Seldelor.Utilities.Bindable;

namespace DorsaTor.Essential
{
    /// <summary>
    /// An operator account: login, encoded password with its history, and the operator's own
    /// alarm bar settings. Rights come from the group that holds the user (GroupWithUsers).
    /// </summary>
    [Serializable]
    public class User : BindableBase, Calsavex.NIS.Common.Entities.IIdentifiable, IGroupOrUserViewModel
    {
        private string _login;
        private List<PasswordEntry> _previousPasswords;
        [NonSerialized]
        private bool _isDirectlySelected;

        public User()
        {
        }

        /// <summary>
        /// A new operator, added to a group on the users screen.
        /// </summary>
        public User(string login)
        {
            _login = login;
        }

        /// <summary>
        /// The account of a user of the older configuration, whose rights now go to his group.
        /// </summary>
        public User(Calsavex.NIS.Common.User oldUser)
        {
            Id = oldUser.Id;
            _login = oldUser.Login;
            EncodedPass = oldUser.EncodedPass;
            FirstLoginDate = oldUser.FirstLoginDate;
            _previousPasswords = oldUser.PreviousPasswords;
        }

        public long Id { get; set; }

        public string Login
        {
            get { return _login; }
            set
            {
                if (SetProperty(ref _login, value))
                {
                    OnPropertyChanged(nameof(DisplayName));
                }
            }
        }

        public string EncodedPass { get; set; }

        public string DisplayName => Login;

        /// <summary>
        /// The users screen marks the group or user that its commands work on.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsDirectlySelected
        {
            get { return _isDirectlySelected; }
            set { SetProperty(ref _isDirectlySelected, value); }
        }

        /// <summary>
        /// When the current password was first used; the group's password duration counts from
        /// it.
        /// </summary>
        public DateTime FirstLoginDate { get; set; }

        public bool HasFirstLoginDate => FirstLoginDate != default(DateTime);

        public List<PasswordEntry> PreviousPasswords
        {
            get { return _previousPasswords ?? (_previousPasswords = new List<PasswordEntry>()); }
            set { _previousPasswords = value; }
        }

        public List<AlarmBarSortSettings> AlarmBarSortSettings { get; set; }

        /// <summary>
        /// The alarm bar columns shown, as EnumLogField flags.
        /// </summary>
        public EnumLogField AlarmBarFieldsVisibility { get; set; }

        public long StentofonStationId { get; set; }
    }
}
