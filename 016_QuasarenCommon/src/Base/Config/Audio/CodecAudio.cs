/*
 * Audio codec entry, built like any Codec from its owner, name and id.
 */
using System;

namespace Quasaren.Common.Base.Config.Audio
{
    [Serializable]
    public class CodecAudio : Codec
    {
        public CodecAudio(CodecCollection owner, string name, int id) : base(owner, name, id) { }
    }
}
