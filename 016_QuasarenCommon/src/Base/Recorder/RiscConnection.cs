/*
 * Holds the previous, current and next file indexes plus an IsRisc flag as plain serializable
 * state with no logic of its own. Each index starts at -1 and the flag starts false until a caller
 * assigns them through the setters.
 */
using System;

namespace Quasaren.Common.Base.Recorder
{
    [Serializable]
    /// <summary>
    ///Class that handels all information regarding the recorder file
    /// </summary>
    public class RiscConnection
    {   
        private int prevFileIndex = -1;
        public int PrevFileIndex
        {
            get { return prevFileIndex; }
            set { prevFileIndex = value; }
        }

        private int curFileIndex = -1;
        public int CurFileIndex
        {
            get { return curFileIndex; }
            set { curFileIndex = value; }
        }

        private int nextFileIndex = -1;
        public int NextFileIndex
        {
            get { return nextFileIndex; }
            set { nextFileIndex = value; }
        }

        private bool isRisc = false;
        public bool IsRisc 
        {
            get { return isRisc; }
            set { isRisc= value; }
        }
    }
}
