using System;
using System.Collections.Generic;
using Logs.Enum;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// QUASAREN input point; it keeps the server's ids and path so it can be matched with server data.
    /// </summary>
    [Serializable]
    public class QUASARENInput : Input, INMSElem
    {

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // State.on is put first, ahead of the base states; GotRemoteInputStateChange
                // reports inputs in this state.
                var val = new List<State> { State.on };
                val.AddRange(base.PossibleStates);
                return val;
            }
        }
        public int QUASARENId { get; set; }

        public int OwnerQUASARENId { get; set; }

        public string Path { get; set; }

        public QUASARENInput() : base() { }
        public QUASARENInput(string name, int nb, long parentId, int quasaRenId, int ownerQUASARENId, string path) : base(name, nb, parentId)
        {
            QUASARENId = quasaRenId;
            OwnerQUASARENId = ownerQUASARENId;
            Path = path;
        }

    }
}
