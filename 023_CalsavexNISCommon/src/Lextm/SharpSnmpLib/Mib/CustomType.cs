/*
 * Stores module and name, then skips the definition up to the first blank line, seen as two EOL
 * symbols in a row.
 */
namespace Lextm.SharpSnmpLib.Mib
{
    internal class CustomType : ITypeAssignment, IConstruct
    {
        public CustomType(string module, string name, Lexer lexer)
        {
            Module = module;
            Name = name;

            Symbol previous = null;
            Symbol next;
            while ((next = lexer.GetNextSymbol()) != null)
            {
                if (previous == Symbol.EOL && next == Symbol.EOL)
                {
                    return;
                }

                previous = next;
            }

            // Input ended before a blank line, so the error is raised at the last symbol read; an
            // empty stream just returns.
            if (previous != null)
            {
                previous.Throw("end of file reached");
            }
        }

        public string Module { get; set; }

        public string Name { get; private set; }
    }
}
