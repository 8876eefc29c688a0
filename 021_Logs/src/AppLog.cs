/*
 * A Log subtype that adds no fields beyond the shared base ones.
 */
namespace Logs
{
    public class AppLog : Log { }
}
