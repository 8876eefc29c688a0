/*
 * Parses one IMPORTS clause: names separated by commas up to FROM, then the module name that
 * follows, which is stored upper-cased.
 */
using System.Collections.Generic;

namespace Lextm.SharpSnmpLib.Mib
{
    internal sealed class ImportsFrom
    {
        private readonly IList<string> _types = new List<string>();
        private readonly string _module;

        public ImportsFrom(Symbol last, Lexer lexer)
        {
            // The caller already consumed the clause's first symbol, so it seeds prev.
            Symbol prev = last;
            Symbol s;
            while ((s = lexer.GetNextSymbol()) != Symbol.From)
            {
                if (s == Symbol.EOL)
                {
                    continue;
                }

                if (s == Symbol.Comma)
                {
                    prev.ValidateIdentifier();
                    _types.Add(prev.ToString());
                }

                prev = s;
            }

            s = lexer.GetNextSymbol();
            // Upper-cased invariantly, so for example "snmpv2-smi" becomes "SNMPV2-SMI" whatever
            // the current culture.
            _module = s.ToString().ToUpperInvariant();
        }

        public string Module
        {
            get { return _module; }
        }
    }
}
