/*
 * Holds a Command together with an untyped object payload as a serializable message, with
 * unchecked read/write properties.
 */
using System;

namespace Quasaren.FileSystem.Recorder
{
    [Serializable]
    public class Message
    {
        private Command cmd;
        /// <summary>
        /// Typed as Object, so readers must cast the payload themselves.
        /// </summary>
        private Object value;

        public Message() { }

        public Command Cmd
        {
            get { return cmd; }
            set { cmd = value; }
        }

        public Object Value
        {
            get { return value; }
            set { this.value = value; }
        }

    }

}
