/*
 * Event payloads for the library's messages: a base type carrying an action code and a
 * description, one subclass adding a connection result and another adding an exception and the
 * time it was captured. Every subclass constructor chains down to the base constructor, so the
 * same description default applies to all three types.
 */
using System;

namespace CalreVan.Common
{
    [System.Serializable]
    public class OAPEventArgs: EventArgs
    {
        
        public OAPMessageAction Action { get; set; }
        public string Descritption { get; set; }

        public OAPEventArgs(OAPMessageAction ac, string desc="") 
        {
            // A null or empty description becomes "Unknown error", so Descritption is never empty
            // after construction; for example, new OAPEventArgs(ac) ends with Descritption equal
            // to "Unknown error".
            if (string.IsNullOrEmpty(desc))
            {
                desc = "Unknown error";
            }
            Action = ac;
            Descritption = desc;
            
        }

        public OAPEventArgs(string desc="") : this(OAPMessageAction.Unknown, desc) { }

    }
    [System.Serializable]
    public class OAPConnectionEventArgs : OAPEventArgs
    {
        
        public OapConnectionResult ConnResult { get; set; }
        public OAPConnectionEventArgs(OapConnectionResult c,
                                      OAPMessageAction ac,
                                      string desc = "") : base(ac, desc) 
        {
            
            ConnResult = c;
        }

        public OAPConnectionEventArgs(OapConnectionResult c, string desc = ""): this(c, OAPMessageAction.Unknown, desc) { }


    }

    [System.Serializable]
    public class OAPExceptionEventArgs : OAPEventArgs
    {
        public DateTime ExceptionDate { get; set; }
        public Exception Exception { get; set; } = null;
        public OAPExceptionEventArgs(OAPMessageAction ac, string desc) : base(ac, desc)
        {
            // Both exception overloads chain here, so ExceptionDate is always the local time at
            // which the args object was built, not when the exception was thrown.
            ExceptionDate = System.DateTime.Now;
        }

        public OAPExceptionEventArgs(Exception ex,string desc = "") : this(OAPMessageAction.Unknown, desc) 
        {
            Exception = ex;
        }

        public OAPExceptionEventArgs(Exception ex,OAPMessageAction ac, string desc = "") : this(ac, desc)
        {
            Exception = ex;
        }
    }
}
