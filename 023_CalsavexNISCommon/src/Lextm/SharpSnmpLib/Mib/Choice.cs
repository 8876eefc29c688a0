/*
 * Records a CHOICE type's name and skips its body by reading symbols up to the first opening
 * bracket, then up to the first closing bracket after it.
 */
namespace Lextm.SharpSnmpLib.Mib
{
    internal sealed class Choice : ITypeAssignment, IConstruct
    {
        private string _name;

        public Choice(string module, string name, Lexer lexer)
        {
            _name = name;
            while (lexer.GetNextSymbol() != Symbol.OpenBracket)
            {
                // do nothing here
            }

            while (lexer.GetNextSymbol() != Symbol.CloseBracket)
            {
                // do nothing here
            }
        }

        public string Name
        {
            get { return _name; }
        }
    }
}
