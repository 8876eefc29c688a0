using System;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Holds the fixed capacities of one panel model, a delegate that decides whether an input
    /// number is valid, and the reserved user numbers derived from the user count. All values are
    /// set once in the constructor and are read-only from outside.
    /// </summary>
    public class GalaxyInfoSystem
    {
        public GalaxyInfoSystem(int userCount, int groupNumber, bool needSendTwice, int templateAccess, int scheduleAccess, int keyPad, Func<int, Galaxy, bool> inputValidation)
        {
            UserCount = userCount;
            MaxGroup = groupNumber;
            NeedSendTwice = needSendTwice;
            TemplateAccess = templateAccess;
            ScheduleAccess = scheduleAccess;
            Keypad = keyPad;
            InputValidation = inputValidation;
        }

        public Func<int, Galaxy, bool> InputValidation { get; private set; }
        public int Keypad { get; private set; }
        public int ScheduleAccess { get; private set; }
        public int TemplateAccess { get; private set; }
        public int MaxGroup { get; private set; }
        public int UserCount { get; private set; }
        public bool NeedSendTwice { get; private set; }


        /// <summary>
        /// With UserCount 999: manager 997, engineer 998, remote 999, and 995 normal users.
        /// </summary>
        public int GetManagerUserNumber { get { return UserCount - 2; } }

        public int GetEngineerUserNumber { get { return UserCount - 1; } }


        public int NormalUserCount { get { return UserCount - 4; } }

        public int GetRemoteUserNumber { get { return UserCount; } }

        /// <summary>
        /// True when the given group number is within MaxGroup; 17 with MaxGroup 16 gives false.
        /// </summary>
        public bool HasGroups(int firstGroupNumber)
        {
            return firstGroupNumber <= MaxGroup;
        }
    }
}
