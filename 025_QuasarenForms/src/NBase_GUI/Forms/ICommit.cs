/*
 * Requires implementers to provide an AddCommitEvent method with no arguments.
 */
namespace Quasaren.Forms.NBase_GUI.Forms
{
    public interface ICommit
    {
        void AddCommitEvent();
    }
}
