/*
 * Panel mode: DontChange 0, EditMode 1, NormalMode 2. OnEditPanel and OpenInPanels are aliases of
 * 1 and 2.
 */
namespace Calsavex.NIS.Common.ClientSide
{
    public enum TargetPanelMode
    {
        DontChange = 0,
        EditMode = 1,
        NormalMode = 2,
        [System.Xml.Serialization.XmlIgnore] OnEditPanel = EditMode,
        [System.Xml.Serialization.XmlIgnore] OpenInPanels = NormalMode
    }
}
