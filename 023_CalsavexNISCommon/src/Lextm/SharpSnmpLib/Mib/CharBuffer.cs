/*
 * Gathers characters one at a time; Fill turns them into one Symbol at the given file, row and
 * column and empties the buffer.
 */
using System.Collections.Generic;
using System.Text;

namespace Lextm.SharpSnmpLib.Mib
{
    internal class CharBuffer
    {
        private readonly StringBuilder _builder = new StringBuilder();

        public void Fill(IList<Symbol> symbols, string file, int row, int column)
        {
            // Nothing pending means no symbol, so repeated separators add nothing.
            if (_builder.Length == 0)
            {
                return;
            }

            var current = _builder.ToString();
            _builder.Length = 0;
            symbols.Add(new Symbol(file, current, row, column));
        }

        public void Append(char current)
        {
            _builder.Append(current);
        }
    }
}
