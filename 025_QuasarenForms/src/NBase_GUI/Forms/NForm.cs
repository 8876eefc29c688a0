/*
 * Declares setup, colour, text and data-transfer steps that a form implements. The interface
 * itself fixes no order in which the steps are called.
 */
namespace Quasaren.Forms.NBase_GUI.Forms
{
    public interface NForm
    {
        void InitializeControls();
        void InitializeControlsColors();
        void SetTexts();
        void VersionTypesInitialize();
        void InitializeFormMode();
        void InitializeAndDataConnection();
        void ConnectMetodToButtons();
        void SetValues();
        void GetValues();
        void UpdateData();
    }
}
