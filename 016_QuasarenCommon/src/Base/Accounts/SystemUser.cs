using System;

namespace Quasaren.Common.Base.Accounts
{
    /// <summary>
    /// The account the system acts under by itself (scenarios, schedules); it takes no control
    /// away from a person.
    /// </summary>
    [Serializable]
    public class SystemUser : User
    {
    }
}
