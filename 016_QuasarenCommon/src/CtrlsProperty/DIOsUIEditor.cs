/*
 * Drop-down property editor for a digital I/O value. It shows a DioControl below the grid, seeded
 * with the current value's owner, and returns the DIO of the control still selected when the
 * drop-down closes.
 */
using System;
using System.Drawing.Design;
using Quasaren.Common.Base.DIO;
using Quasaren.Common.Interfaces.Devices;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace Quasaren.Common.CtrlsProperty
{
    public class DIOsUIEditor : UITypeEditor
    {
        DioControl ui;

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider sp, object value)
        {
            IWindowsFormsEditorService service = (IWindowsFormsEditorService)sp.GetService(typeof(IWindowsFormsEditorService));
            // Without the editor service no drop-down can be shown, so the value is left
            // unchanged.
            if (service == null)
            {
                return value;
            }
            
            ui = new DioControl();

            if (value is Quasaren.Common.Base.DIO.DInOut)
            {
                ui.IoControl = ((Quasaren.Common.Base.DIO.DInOut)value).Owner;
            }

            ui.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            // Blocks until the drop-down closes.
            service.DropDownControl(ui);

            IDIOControl c = ui.IoControl;
            // Detaches the selected control from the editor once its reference has been read.
            ui.IoControl = null;
            if (c != null)
                return c.DIO;

            // When no control is selected, null is returned rather than the original value.
            return null;
        }

        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }
    }
}
