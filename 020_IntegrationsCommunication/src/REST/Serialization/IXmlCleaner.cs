/*
 * Declares one transformation of XML text, taking and returning strings.
 */
namespace IntegrationsCommunication.REST.Serialization
{
    public interface IXmlCleaner
    {
       string RemoveComaSeparatedEnums(string xml);
    }
}
