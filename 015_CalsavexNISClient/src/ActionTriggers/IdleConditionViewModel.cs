/*
 * Edits an idle condition: one selectable adapter per user and a direction flag, exposed both as
 * FalseToTrue and as its inverse TrueToFalse. Initialize checks the stored user and restores the
 * flag. GetConditions emits one IdleCondition per checked user, joined by the selected operator.
 */
using Calsavex.NIS.Common;
using System.Collections.Generic;
using DorsaTor.Essential;
using User = DorsaTor.Essential.User;

namespace Calsavex.NIS.Client.ActionTriggers
{
    class IdleConditionViewModel : ConditionViewModelBase
    {
        private bool _falseToTrue;

        public List<UserAdapter> UsersAdapters { get; private set; }

        /// <summary>
        /// The direction starts as false-to-true until Initialize or the view changes it.
        /// </summary>
        public IdleConditionViewModel(List<User> users)
        {
            this.UsersAdapters = IdleConditionViewModel.CreateUserAdapters(users);
            this.FalseToTrue = true;
        }

        /// <summary>
        /// Checks the matching user without unchecking the others, then copies the stored value
        /// into FalseToTrue.
        /// </summary>
        public void Initialize(IdleCondition condition)
        {
            foreach (UserAdapter ua in this.UsersAdapters)
            {
                if (ua.Id == condition.IdUser)
                {
                    ua.IsChecked = true;
                }
            }
            this.FalseToTrue = condition.Value;
        }

        /// <summary>
        /// Has no field of its own: reading or writing it goes through FalseToTrue, so the two
        /// always hold opposite values.
        /// </summary>
        public bool TrueToFalse
        {
            get { return !FalseToTrue; }
            set { this.FalseToTrue = !value; }
        }

        public bool FalseToTrue
        {
            get { return this._falseToTrue; }
            // Raises TrueToFalse's change notification only when SetProperty reports an actual
            // change, which keeps bindings to both properties in step.
            set { if (SetProperty(ref _falseToTrue, value)) OnPropertyChanged(nameof(TrueToFalse)); }
        }

        private static List<UserAdapter> CreateUserAdapters(List<User> usersList)
        {
            List<UserAdapter> userAdapterList = new List<UserAdapter>();
            if (usersList != null && usersList.Count > 0)
            {
                foreach (User u in usersList)
                {
                    userAdapterList.Add(new UserAdapter(u));
                }
            }
            return userAdapterList;
        }

        /// <summary>
        /// Uses the same token layout as the application editor. For checked users A and B with an
        /// operator, the tokens are cond(A), op, cond(B). A single checked user is followed by the
        /// operator, and no checked users adds nothing. Every condition carries the current
        /// FalseToTrue value.
        /// </summary>
        public void SaveUsers(List<ConditionToken> tokens)
        {
            List<UserAdapter> userAdapters = new List<UserAdapter>();
            if (this.UsersAdapters != null)
            {
                foreach (UserAdapter ua in this.UsersAdapters)
                {
                    if (ua.IsChecked)
                    {
                        userAdapters.Add(ua);
                    }
                }
                if (userAdapters != null)
                {
                    int userAdapterCount = userAdapters.Count;
                    if (userAdapterCount > 0)
                    {
                        for (int i = 0; i < userAdapterCount; i++)
                        {
                            IdleCondition evCond = new IdleCondition(userAdapters[i].Id, (this.FalseToTrue) ? true : false);
                            tokens.Add(evCond);

                            if (i < userAdapterCount - 1 || userAdapterCount == 1)
                            {
                                if (this.SelectedOperator != null)
                                {
                                    tokens.Add(this.SelectedOperator.Item1);
                                }
                            }
                        }
                    }
                }
            }
        }

        public override List<ConditionToken> GetConditions()
        {
            List<ConditionToken> tokens = new List<ConditionToken>();

            this.SaveUsers(tokens);

            return tokens;
        }
    }
}
