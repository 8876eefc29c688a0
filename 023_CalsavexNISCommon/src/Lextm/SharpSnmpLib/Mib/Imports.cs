/*
 * Lists the modules an IMPORTS section depends on, taken from a given list or parsed clause by
 * clause up to the semicolon.
 */
using System.Collections.Generic;

namespace Lextm.SharpSnmpLib.Mib
{
    internal sealed class Imports : IConstruct
    {
        private readonly List<string> _dependents = new List<string>();
        public Imports(IEnumerable<string> dependents)
        {
            _dependents.AddRange(dependents);
        }

        public Imports(Lexer lexer)
        {
            Symbol s;
            while ((s = lexer.GetNextSymbol()) != Symbol.Semicolon)
            {
                if (s == Symbol.EOL)
                {
                    continue;
                }

                // The symbol already read is handed over as the clause's first name, and
                // ImportsFrom consumes through its module name.
                var importsFrom = new ImportsFrom(s, lexer);
                _dependents.Add(importsFrom.Module);
            }
        }

        internal IList<string> Dependents
        {
            get { return _dependents; }
        }
    }
}
