/*
 * Holds the log priorities and an optional voice setting for one element, which is identified by
 * ElementID.
 */
using System;
using System.Collections.Generic;
using Calsavex.NIS.Common.Entities;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ElementPriority : IElement, IIdentifiable, INameable
    {
         /// <summary>
        /// Initializes a new instance of the ElementPriority class.
        /// </summary>
        public ElementPriority()
        {
        }
        public VoiceSetting Voice { get; set; }
        /// <summary>
        /// Constructors that start with an empty priority list also draw a new Id from the kernel.
        /// Those that take a list keep the caller's list itself and leave Id at its default.
        /// </summary>
        public ElementPriority(long elId)
        {
            ElementID = elId;
            ElementPriorities = new List<LogPriority>();
            Id = Kernel.GetNewId();
        }
        public ElementPriority(long elId, VoiceSetting vs)
        {
            ElementID = elId;
            Voice = vs;
            ElementPriorities = new List<LogPriority>();
            Id = Kernel.GetNewId();
        }
        public ElementPriority(long elId, List<LogPriority> elPriorities)
        {
            ElementID = elId;
            ElementPriorities = elPriorities;
        }
        public ElementPriority(long elId, List<LogPriority> elPriorities, VoiceSetting vs)
        {
            ElementID = elId;
            Voice = vs;
            ElementPriorities = elPriorities;
        }

        public Int64 ElementID { get; set; }
        public List<LogPriority> ElementPriorities { get; set; }

        public long Id { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Appends to the current list, which must already be set; the parameterless constructor
        /// leaves it null.
        /// </summary>
        public void Add(LogPriority logPriority)
        {        
            this.ElementPriorities.Add(logPriority);
        }
    }
}
