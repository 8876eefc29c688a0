/*
 * Holds CentralServer, an internal class with no fields, methods or base type.
 */
namespace Obvaria
{
    class CentralServer
    {
    }
}
