/*
 * Parses an EXPORTS list up to its semicolon, ignoring line ends and validating and storing each
 * name that a comma follows.
 */
using System.Collections.Generic;

namespace Lextm.SharpSnmpLib.Mib
{
    internal sealed class Exports
    {
        private readonly IList<string> _types = new List<string>();
        
        public Exports(Lexer lexer)
        {
            Symbol prev = null;
            Symbol s;
            while ((s = lexer.GetNextSymbol()) != Symbol.Semicolon)
            {
                if (s == Symbol.EOL)
                {
                    continue;
                }
                
                // prev is the token just before this comma; the null check covers a list that
                // opens with a comma.
                if (s == Symbol.Comma && prev != null)
                {
                    prev.ValidateIdentifier();
                    _types.Add(prev.ToString());
                }

                prev = s;
            }
        }
    }
}
