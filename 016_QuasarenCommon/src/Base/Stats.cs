/*
 * Records when the object was created, taken from DateTime.Now at construction; ToString returns
 * an empty string.
 */
using System;

namespace Quasaren.Common.Base
{
    public class Stats
    {
        private DateTime timeStampObjectCreated = DateTime.Now;


        public DateTime TimeStampObjectCreated
        {
            get { return timeStampObjectCreated; }
            set { timeStampObjectCreated = value; }
        }


        public override string ToString()
        {
            return "";
        }
    }
}
