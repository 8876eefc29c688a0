/*
 * Month calendar subclass that adds nothing; its constructor only calls the base constructor.
 */
using System.Windows.Forms;

namespace Quasaren.Forms.NBase_GUI.Controls
{
    public class NCalendar : MonthCalendar
    {
        public NCalendar() : base()
        { 
        }
    }
}
