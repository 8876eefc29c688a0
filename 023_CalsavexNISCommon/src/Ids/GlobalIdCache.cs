/*
 * Fills the base cache with global ids. A client asks MessagesSender for a block, while the server
 * reserves one itself from the GlobalId value in SingletonServerSetting.
 */
using System;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Common.Ids
{
    public class GlobalIdCache : BaseIdCache
    {
        #region ========================== Ctor ===============================

        public GlobalIdCache()
        {
            path = "GlobalId.xml";
        }

        #endregion
        
        #region ========================== Methods ===============================

        protected override void LoadCache()
        {
            // GetNewId already holds this lock when it calls here. C# locks are reentrant, so
            // taking it again does not block.
            lock (syncRoot)
            {
                if (!ApplicationType.AmIServer)
                {
                    range = Calsavex.NIS.Common.ClientSide.MessagesSender.Instance.GetNewGlobalIds();
                }
                else
                {
                    range = GetNewIds();
                }

                skip = 0;
            }
        }

        public override Range<long> GetNewIds()
        {
            lock (syncRoot)
            {
                Range<long> returnValue = new Range<long>();

                long newNumber = 1;

                newNumber = SingletonServerSetting.Instance.GlobalId;
                
                // Example: a stored GlobalId of 5000 yields ids 5001..6000 and stores 6000, so the
                // next reservation begins at 6001.
                returnValue.Minimum = newNumber + 1;
                returnValue.Maximum = newNumber + 1000;

                newNumber = newNumber + 1000;

                SingletonServerSetting.Instance.GlobalId = newNumber;

                SingletonServerSetting.Instance.Save();

                return returnValue;
            }
        }
        
        #endregion
    }
}
