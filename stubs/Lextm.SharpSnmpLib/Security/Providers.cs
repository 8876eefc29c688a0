// Stand-in for Lextm.SharpSnmpLib (not served by the registry): SNMPv3 (USM) is not part of this
// replacement. SNMPClient only declares fields of these two types and never sets or uses them.
namespace Lextm.SharpSnmpLib.Security
{
    public sealed class SHA1AuthenticationProvider
    {
    }

    public sealed class DESPrivacyProvider
    {
    }
}
