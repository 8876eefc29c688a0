/*
 * Holds the module version, grid-division and screen-resolution enums, and a settable reference to
 * a WinForms form. It also has a mouse click handler that shows the click's X position, and an
 * angle helper.
 */
using System;
using System.Windows.Forms;

using Quasaren.Common.Base;
using Quasaren.Common.Enums;

namespace Quasaren.PTZcontrol
{
    [Serializable]
    public class PTZcontrol
    {
        #region  Static Property

        private static ModuleVersion version = new ModuleVersion(1, 0, 0, 0);

        public enum Division
        {
            UNKNOWN,

            _2x2,
            _3x3,
            _4x4,
            _5x5,
            _6x6,
            _7x7,
            _8x8

        }

        public enum ScreenResolution
        {
            UNKNOWN,

            _800x600,
            _1024x768 = 2,
            _1280x1024 = 3
        }
        #endregion

        #region  PTZ Controller 스태틱 변수
        public static ModuleVersion Version
        {
            get { return version; }
        }

        private Form form1;
        #endregion

        #region PTZ Controller 기존 변수

        public Form Form1
        {
            get { return form1; }
            set { form1 = value; }
        }
        #endregion

        private void getMessage()
        {
        }

        private void button_Click(object sender, MouseEventArgs e)
        {
            MessageBox.Show(e.X.ToString());
        }


        /// <summary>
        /// Converts a vector to a compass-style bearing in degrees: 0 along positive y, growing
        /// clockwise through 90 at positive x, and staying within 0 to 360. For example, (1, 1)
        /// gives 45, (1, -1) gives 180 - 45 = 135, (-1, -1) gives 225 and (-1, 1) gives 315. The
        /// zero vector returns 0.
        /// </summary>
        double GetDirection(float x, float y)
        {
            double angle = 0;
            if (x > 0 && y == 0) { angle = 90; }
            else if (x < 0 && y == 0) { angle = 270; }
            else if (x == 0 && y > 0) { angle = 0; }
            else if (x == 0 && y == 0) { angle = 0; }
            else if (x == 0 && y < 0) { angle = 180; }
            else if (x > 0 && y > 0) { angle = Math.Atan(x / y) * 180 / Math.PI; }
            else if (x > 0 && y < 0) { angle = (Math.PI + Math.Atan(x / y)) * 180 / Math.PI; }
            else if (x < 0 && y < 0) { angle = (Math.PI + Math.Atan(x / y)) * 180 / Math.PI; }
            else { angle = (2 * Math.PI + Math.Atan(x / y)) * 180 / Math.PI; }
            return angle;


        }
    }
}
