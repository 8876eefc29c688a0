/*
 * Receives a selected object together with its sender, and reports whether the receiver has been
 * disposed.
 */
namespace Quasaren.Common.Interfaces
{
    public interface ISelectedElement
    {
        void SelectObject(object sender, object obj);
        bool IsDisposedObject { get; }
    }
}
