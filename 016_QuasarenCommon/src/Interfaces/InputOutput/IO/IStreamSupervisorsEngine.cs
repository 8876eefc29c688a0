/*
 * Engine contract with a single Save call and no other members.
 */
namespace Quasaren.Common.Interfaces.InputOutput.IO
{
    public interface IStreamSupervisorsEngine
    {
        void Save();
    }
}
