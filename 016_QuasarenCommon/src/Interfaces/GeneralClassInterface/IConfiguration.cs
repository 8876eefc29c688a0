/*
 * Generic settings contract: copy as T, compare with another T, then load and save.
 */
namespace Quasaren.Common.Interfaces.GeneralClassInterface
{
    public interface IConfiguration<T>
    {
        T Copy();
        bool DifferentContent(T IQuasarenServerSettings);
        bool LoadConfigure();
        bool SaveConfigure();
    }
}
