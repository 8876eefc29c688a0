/*
 * Holds only the ambient name, id and parent id of an audio input, with no application object
 * base, so it has no application Id, ParentId or states.
 */
using NorroTor.Interfaces;
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AmbientAudioInputsHiden : IAmbientElem
    {
        #region IAmbientElem Members
        public string NameAmbient { get; set; }
        public uint ParentIdAmbient { get; set; }
        public uint IdAmbient { get; set; }
        #endregion IAmbientElem Members

        #region Constructors
        /// <summary>
        /// Leaves the name null and both ids at zero.
        /// </summary>
        public AmbientAudioInputsHiden()
        {
        }

        public AmbientAudioInputsHiden(string name, uint idAmbient, uint parentIdAmbient)
        {
            NameAmbient = name;
            IdAmbient = idAmbient;
            ParentIdAmbient = parentIdAmbient;
        }
        #endregion Constructors
    }
}
