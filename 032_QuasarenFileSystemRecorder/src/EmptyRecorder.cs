/*
 * A Recorder whose parameterless constructor passes a null owner, and whose OpenInit ignores its
 * command and passes null to the base.
 */
namespace Quasaren.FileSystem.Recorder
{
    using Quasaren.Common.Base;
    using Quasaren.Common.Interfaces;
    using System;

    [Serializable]
    public class EmptyRecorder : Recorder
    {
        public EmptyRecorder() : this(null)
        {
        }

        public EmptyRecorder(QuasarenObject owner) : base(owner)
        {
        }

        public override string OpenInit(ICmd cmd) =>
            base.OpenInit(null);
    }
}
