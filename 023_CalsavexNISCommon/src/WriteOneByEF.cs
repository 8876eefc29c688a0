/*
 * Writes each log and each piece of additional information to the database as it is added, in the
 * caller's thread, with a new TorlarenAppDBConnection per call. Nothing is queued, so Stop has
 * nothing to do.
 */
using Calsavex.NIS.Common.Entities;
using Calsavex.NIS.Common.Essential.EF_XmlToDb;
using System.Collections.Concurrent;
using System.Data.Entity;
using System.Xml.Serialization;
using Utilities;

namespace Calsavex.NIS.Common
{
    internal class WriteOneByEF : ILogWriter
    {
        public void AddAditionalInfo(AdditionalLogInformation information)
        {
            TorlarenAppDBConnection<AdditionalLogInformation> tmp = new TorlarenAppDBConnection<AdditionalLogInformation>();
            tmp.AddElement(information);
        }

        public void AddLog(Log log)
        {
            TorlarenAppDBConnection<Log> tmp = new TorlarenAppDBConnection<Log>();
            tmp.AddElement(log);
        }

        public void Stop()
        {
        }
    }
}
