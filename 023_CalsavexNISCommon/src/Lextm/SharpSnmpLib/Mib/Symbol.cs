// Part of the MIB reader kept with the device imports (the rest of this folder): written for
// this project from the callers, a small stand-in for the MIB compiler of the SNMP library.
using System;
using System.Text.RegularExpressions;

namespace Lextm.SharpSnmpLib.Mib
{
    /// <summary>
    /// One token of a MIB file with the place it was read from. Two symbols are equal when their
    /// texts are, so a token can be compared with the keywords below.
    /// </summary>
    public sealed class Symbol : IEquatable<Symbol>
    {
        private static readonly Regex IdentifierPattern = new Regex("^[a-zA-Z][a-zA-Z0-9-_]*$");

        private readonly string _text;

        public static readonly Symbol Definitions = new Symbol("DEFINITIONS");
        public static readonly Symbol Begin = new Symbol("BEGIN");
        public static readonly Symbol End = new Symbol("END");
        public static readonly Symbol Imports = new Symbol("IMPORTS");
        public static readonly Symbol Exports = new Symbol("EXPORTS");
        public static readonly Symbol From = new Symbol("FROM");
        public static readonly Symbol Object = new Symbol("OBJECT");
        public static readonly Symbol Identifier = new Symbol("IDENTIFIER");
        public static readonly Symbol ObjectType = new Symbol("OBJECT-TYPE");
        public static readonly Symbol Syntax = new Symbol("SYNTAX");
        public static readonly Symbol Macro = new Symbol("MACRO");
        public static readonly Symbol Choice = new Symbol("CHOICE");
        public static readonly Symbol Assign = new Symbol("::=");
        public static readonly Symbol OpenBracket = new Symbol("{");
        public static readonly Symbol CloseBracket = new Symbol("}");
        public static readonly Symbol Semicolon = new Symbol(";");
        public static readonly Symbol Comma = new Symbol(",");
        public static readonly Symbol EOL = new Symbol(Environment.NewLine);
        public static readonly Symbol Integer = new Symbol("INTEGER");
        public static readonly Symbol Integer32 = new Symbol("Integer32");
        public static readonly Symbol Octet = new Symbol("OCTET");
        public static readonly Symbol DefVal = new Symbol("DEFVAL");

        private Symbol(string text) : this(null, text, -1, -1)
        {
        }

        public Symbol(string file, string text, int row, int column)
        {
            File = file;
            _text = text;
            Row = row;
            Column = column;
        }

        public string File { get; private set; }

        public int Row { get; private set; }

        public int Column { get; private set; }

        /// <summary>
        /// Throws a MibException naming this token and its place.
        /// </summary>
        public void Throw(string message)
        {
            throw new MibException(string.Format("{0}: \"{1}\" at {2} ({3}, {4})", message, _text, File, Row + 1, Column + 1));
        }

        public void ValidateIdentifier()
        {
            if (!IdentifierPattern.IsMatch(_text))
                Throw("invalid identifier");
        }

        public override string ToString()
        {
            return _text;
        }

        public bool Equals(Symbol other)
        {
            return !ReferenceEquals(other, null) && _text == other._text;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Symbol);
        }

        public override int GetHashCode()
        {
            return _text == null ? 0 : _text.GetHashCode();
        }

        public static bool operator ==(Symbol left, Symbol right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(Symbol left, Symbol right)
        {
            return !(left == right);
        }
    }

    public class MibException : Exception
    {
        public MibException(string message) : base(message)
        {
        }
    }
}
