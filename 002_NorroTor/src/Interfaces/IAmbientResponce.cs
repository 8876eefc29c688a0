/*
 * A response's error flag together with its error message text.
 */
namespace NorroTor.Interfaces
{
    public interface IAmbientResponce
    {
        bool hasError { get; set; }
        string errorMssg { get; set; }
    }
}
