/*
 * Writes an object as one CSV line and fills it back from such a line.
 */
namespace Calsavex.NIS.Common.Convertibles
{
    public interface ICsvConvertible
    {
        string ToCsv();
        void FromCsv(string line);
    }
}
