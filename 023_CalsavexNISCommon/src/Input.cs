/*
 * Numbered input element that only supplies "Input" as its default name dictionary key; everything
 * else comes from its base.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class Input : SimpleElemWithNb
    {
        public Input() { }
        public Input(string name, int nb, long parentId)
            : base(name, nb, parentId)
        {
        }

        public override string DefaultNameDictionaryKey
        {
            get { return "Input"; }
        }
    }
}
