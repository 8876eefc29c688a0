/*
 * Represents an audio input of an ambient server as a system element that also carries the
 * server-side name, id and parent id. Server finds the owning AmbientServer by climbing ParentId
 * links through the AppObjects registry, and PossibleStates puts on and Blocked ahead of the base
 * states.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using NorroTor.Interfaces;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AmbientAudioInput : SystemElem, IAmbientElem
    {
        #region IAmbientElem Members
        public string NameAmbient { get; set; }
        public uint ParentIdAmbient { get; set; }
        public uint IdAmbient { get; set; }
        #endregion IAmbientElem Members

        #region Constructors
        public AmbientAudioInput()
        {
        }

        public AmbientAudioInput(string name, long parentId, uint idAmbient, uint parentIdAmbient) : base(name,
            parentId)
        {
            NameAmbient = name;
            IdAmbient = idAmbient;
            ParentIdAmbient = parentIdAmbient;
        }
        #endregion Constructors

        #region Methods
        public AmbientServer Server
        {
            get
            {
                // A ParentId missing from the registry gives null at once, without any climbing.
                AppObject appObject = AppObjects.Instance.GetAppObjectById(ParentId);
                if (appObject != null)
                {
                    AmbientServer server =
                        AppObjects.Instance.GetAppObjectById(appObject.Id) as AmbientServer;

                    // server is overwritten at each step, so it ends as the last non-null object
                    // reached (the first CommonSystem ancestor, or the top of the chain) cast to
                    // AmbientServer, and is null if that object is not one.
                    while (appObject != null && !(appObject is CommonSystem))
                    {
                        SystemElem systemElem = appObject as SystemElem;
                        if (systemElem != null) appObject = AppObjects.Instance.GetAppObjectById(systemElem.ParentId);
                        if (appObject != null)
                            server = AppObjects.Instance.GetAppObjectById(appObject.Id) as AmbientServer;
                    }

                    return server;
                }

                return null;
            }
        }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> states = new List<State>
                {
                    State.on,
                    State.Blocked
                };
                // The base states follow on and Blocked, in a new list built on each read.
                states.AddRange(base.PossibleStates);

                return states;
            }
        }
        #endregion Methods
    }
}
