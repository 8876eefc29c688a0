/*
 * Carries a file's previous, current and next indexes, filled by the three-argument constructor or
 * the setters, and is marked serializable.
 */
using System;
using Quasaren.Common;
namespace Quasaren.FileSystem.Recorder
{
    [Serializable]
    public class BackUpFileHeader
    {
        public BackUpFileHeader(int prev, int curr, int next)
        {
            this.prevIndex = prev;
            this.currentIndex = curr;
            this.nextIndex = next;
        }
        public BackUpFileHeader()
        {

        }
        /// <summary>
        /// -1 is the unset value for all three indexes; it stays in place when the parameterless
        /// constructor is used and no setter is called.
        /// </summary>
        private int nextIndex = -1;
        public int NextIndex
        {
            set { this.nextIndex = value; }
            get { return this.nextIndex; }
        }
        private int currentIndex = -1;
        public int CurrentIndex
        {
            set { this.currentIndex = value; }
            get { return this.currentIndex; }
        }
        private int prevIndex = -1;
        public int PrevIndex
        {
            set { this.prevIndex = value; }
            get { return this.prevIndex; }
        }
    }
}
