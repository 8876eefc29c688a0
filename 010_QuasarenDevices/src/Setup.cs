using System;
using System.Xml.Serialization;

using Quasaren.Common;
using Quasaren.Common.Base;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Enums;
using Quasaren.Globalizator;
using System.Configuration;


namespace Quasaren.Devices
{
    /// <summary>
    /// Base Configuration object
    /// </summary>
    [Serializable()]
    public abstract class Setup : QuasarenObject, ISetup
    {
        /// <summary>Connected channel to setup</summary>
        public ICamera Channel { get { return parent as ICamera; } }

        /// <summary>Variables</summary>
        [Serializable()]
        public class VariablesSetup { }
        /// <summary>
        /// Created at construction so derived setups can use it without a null check. Setup is
        /// Serializable, so this field's type, the nested class, is marked Serializable as well.
        /// </summary>
        protected VariablesSetup varSetup = new VariablesSetup();

        /// <summary>Constructor.</summary>
        /// <param name="owner">Object owner.</param>
        public Setup(QuasarenObject owner) : base(owner) { }

        /// <summary>Reloads configuration</summary>
        public virtual ReturnCode ReloadConfiguration() { return ReturnCode.CommandNotSupported; }

        /// <summary>Gets access to QUASAREN OPEN operation</summary>
        /// <param name="cmd">Command.</param>
        /// <returns>A string containing error description or empty string otherwise.</returns>
        public override string OpenInit(ICmd cmd) { return ""; }

        /// <summary>Gets access to QUASAREN CLOSE operation</summary>
        /// <param name="cmd">Command.</param>
        /// <returns>A string containing error description or empty string otherwise.</returns>
        public override string CloseInit(ICmd cmd) { return ""; }
    }
}
