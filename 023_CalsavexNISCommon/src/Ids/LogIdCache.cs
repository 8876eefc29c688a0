/*
 * Uses the same scheme as the global id cache but over the LogId value. Clients fetch a block of
 * log ids through MessagesSender, and the server reserves them itself.
 */
using System;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Common.Ids
{
    public class LogIdCache : BaseIdCache
    {
        #region ========================== Ctor ===============================

        public LogIdCache()
        {
            path = "LogId.xml";
        }

        #endregion

        #region ========================== Methods ===============================

        protected override void LoadCache()
        {
            lock (syncRoot)
            {
                if (!ApplicationType.AmIServer)
                {
                   range = Calsavex.NIS.Common.ClientSide.MessagesSender.Instance.GetNewLogIds();
                }
                else
                {
                    range = GetNewIds();
                }

                // Resetting skip makes the next GetNewId return the new block's Minimum.
                skip = 0;
            }
        }

        public override Range<long> GetNewIds()
        {
            lock (syncRoot)
            {
                Range<long> returnValue = new Range<long>();

                long newNumber = 1;

                newNumber = SingletonServerSetting.Instance.LogId;

                // Example: a stored LogId of 0 yields ids 1..1000 and stores 1000. The setting is
                // saved before the block is returned.
                returnValue.Minimum = newNumber + 1;
                returnValue.Maximum = newNumber + 1000;

                newNumber = newNumber + 1000;

                SingletonServerSetting.Instance.LogId = newNumber;

                SingletonServerSetting.Instance.Save();

                return returnValue;
            }
        }

        #endregion
    }
}
