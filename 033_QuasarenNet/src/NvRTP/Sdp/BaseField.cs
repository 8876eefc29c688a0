using System;

namespace Quasaren.Net.NvRTP.Sdp
{
    /// <summary>
    /// Base class for any SDP field.
    /// </summary>
    abstract public class BaseField : IDisposable, ICloneable
    {
        /// <summary>
        /// Each subclass sets this in its constructor. Lookups in SdpMessage and SdpMedia cast on
        /// this value, so it must match the concrete class or the cast throws.
        /// </summary>
        private FieldTypes fieldType;

        /// <summary>
        /// Parse the string and try to construct the SDP field.
        /// </summary>
        /// <param name="stringToParse">The string to be parse.</param>
        /// <returns>True if the string is in the correct format.</returns>
        abstract public bool Parse(string stringToParse);

        /// <summary>
        /// Gets the type of the SDP field.
        /// </summary>
        public FieldTypes FieldType
        {
            get { return fieldType; }
            set { fieldType = value; }
        }

        /// <summary>
        /// Clone all the element of the Attribute.
        /// </summary>
        /// <returns></returns>
        abstract public object Clone();

        /// <summary>
        /// The constructor.
        /// </summary>
        public BaseField()
        {
        }

        /// <summary>
        /// Gets SDP field as a string.
        /// </summary>
        public override string ToString()
        {
            // The base writes nothing. Every concrete field overrides this to write its full line,
            // ending with CRLF.
            return "";
        }

        /// <summary>
        /// Dispose the SDP field object.
        /// </summary>
        public void Dispose()
        {
            // Nothing is held here to release. Suppressing finalization completes the dispose
            // pattern for subclasses that override Dispose(bool).
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose the SDP field object.
        /// </summary>
        /// <param name="dispoing">Dispose if true.</param>
        protected virtual void Dispose(bool dispoing)
        {
        }
    }
}
