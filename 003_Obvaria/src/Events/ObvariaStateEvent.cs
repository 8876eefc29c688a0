/*
 * Carries one state update as event data: the element, a Request OID, a Response list of
 * SharpSnmpLib Variables and a completion flag.
 */
using Obvaria.Interfaces;
using Lextm.SharpSnmpLib;
using System;
using System.Collections.Generic;

namespace Obvaria.Events
{
    public class ObvariaStateEvent : EventArgs
    {
        public IObvariaElement Element { get; set; }
        public ObvariaOID Request { get; set; }
        public IList<Variable> Response { get; set; }
        public bool IsComplete { get; set; }

        /// <summary>
        /// Stores each argument as given, keeping the caller's list reference rather than a copy.
        /// </summary>
        public ObvariaStateEvent(IObvariaElement el, ObvariaOID req, IList<Variable> resp, bool iscomplete)
        {
            Element = el;
            Request = req;
            IsComplete = iscomplete;
            Response = resp;
        }
    }
}
