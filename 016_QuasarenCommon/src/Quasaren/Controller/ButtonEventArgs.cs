/*
 * Event arguments that carry the Button a handler is notified about.
 */
namespace Quasaren.Controller
{
    using System;

    public class ButtonEventArgs : EventArgs
    {
        public Button button;
        public ButtonEventArgs(Button button)
        {
            this.button = button;
        }
    }

}
