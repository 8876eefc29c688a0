/*
 * Counts calls to Update. Once more than a second has passed since the current window began, it
 * turns the count into calls per second and starts a new window; between windows it returns the
 * last rate.
 */
using System;


namespace Quasaren.Common.Base
{
    public class FPS
    {
        #region Public properties
        public double Result { get { return result; } private set { result = value; } }
        #endregion
        #region private fields
        private double result;
        private int counter;
        private DateTime timeBegin;
        #endregion
        #region public methods
        public double Update()
        {
            DateTime timeNow = DateTime.Now;
            counter++;
            if (counter > 1 && (timeNow - timeBegin).TotalMilliseconds > 1000)
            {
                // Example: 30 calls over 1200 ms gives 25.
                result = counter * 1000 / (timeNow - timeBegin).TotalMilliseconds;
                counter = 0;
                timeBegin = timeNow;
            }
            return result;
        }
        #endregion
    }
}
