// Part of the MIB reader kept with the device imports (the rest of this folder): written for
// this project from the callers, a small stand-in for the MIB compiler of the SNMP library.
// It reads the modules of a MIB file: their imports, their OID assignments and the syntax
// (integer, octet string or other) of their objects; other type assignments are skipped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Lextm.SharpSnmpLib.Mib
{
    /// <summary>
    /// Any part of a MIB module the parser reads.
    /// </summary>
    public interface IConstruct
    {
    }

    /// <summary>
    /// A type: a type assignment of a module, or the syntax of an object.
    /// </summary>
    public interface ITypeAssignment
    {
        string Name { get; }
    }

    public sealed class IntegerType : ITypeAssignment, IConstruct
    {
        public string Name { get { return Symbol.Integer.ToString(); } }
    }

    public sealed class OctetStringType : ITypeAssignment, IConstruct
    {
        public string Name { get { return Symbol.Octet.ToString(); } }
    }

    /// <summary>
    /// A name given a place in the OID tree: under Parent, with the sub-identifier Value.
    /// </summary>
    public class OidValueAssignment : IEntity
    {
        public OidValueAssignment(string module, string name, string parent, uint value)
        {
            ModuleName = module;
            Name = name;
            Parent = parent;
            Value = value;
        }

        public string ModuleName { get; private set; }

        public string Name { get; private set; }

        public string Parent { get; set; }

        public uint Value { get; private set; }
    }

    /// <summary>
    /// An OBJECT-TYPE: an OID assignment with the syntax of its value (null when it is neither an
    /// integer nor an octet string).
    /// </summary>
    public sealed class ObjectType : OidValueAssignment
    {
        public ObjectType(string module, string name, string parent, uint value, ITypeAssignment syntax)
            : base(module, name, parent, value)
        {
            Syntax = syntax;
        }

        public ITypeAssignment Syntax { get; private set; }
    }

    internal sealed class MibModule : IModule
    {
        private readonly List<IEntity> _entities = new List<IEntity>();
        private readonly List<string> _dependents = new List<string>();

        public MibModule(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public IList<IEntity> Objects { get { return _entities; } }

        public IList<IEntity> Entities { get { return _entities; } }

        public IList<string> Dependents { get { return _dependents; } }
    }

    /// <summary>
    /// Splits a MIB file into symbols: words, numbers, quoted texts (one symbol each), the
    /// punctuation of the notation, and an EOL symbol at each line end. Comments ("--" to the
    /// next "--" or the line end) are dropped.
    /// </summary>
    public sealed class Lexer
    {
        private const string Punctuation = "{}(),;|[]";
        private readonly List<Symbol> _symbols = new List<Symbol>();
        private int _index;

        public Lexer(string file, TextReader reader)
        {
            var buffer = new CharBuffer();
            string line;
            int row = 0;
            bool inText = false;
            var text = new System.Text.StringBuilder();
            while ((line = reader.ReadLine()) != null)
            {
                bool inComment = false;
                for (int column = 0; column < line.Length; column++)
                {
                    char c = line[column];
                    if (inText)
                    {
                        text.Append(c);
                        if (c == '"')
                        {
                            inText = false;
                            _symbols.Add(new Symbol(file, text.ToString(), row, column));
                        }
                        continue;
                    }
                    bool dash = c == '-' && column + 1 < line.Length && line[column + 1] == '-';
                    if (inComment)
                    {
                        if (dash)
                        {
                            inComment = false;
                            column++;
                        }
                        continue;
                    }
                    if (dash)
                    {
                        buffer.Fill(_symbols, file, row, column);
                        inComment = true;
                        column++;
                    }
                    else if (c == '"')
                    {
                        buffer.Fill(_symbols, file, row, column);
                        inText = true;
                        text.Clear().Append(c);
                    }
                    else if (char.IsWhiteSpace(c))
                    {
                        buffer.Fill(_symbols, file, row, column);
                    }
                    else if (Punctuation.IndexOf(c) >= 0)
                    {
                        buffer.Fill(_symbols, file, row, column);
                        _symbols.Add(new Symbol(file, c.ToString(), row, column));
                    }
                    else if (string.CompareOrdinal(line, column, "::=", 0, 3) == 0 || string.CompareOrdinal(line, column, "..", 0, 2) == 0)
                    {
                        buffer.Fill(_symbols, file, row, column);
                        int length = line[column] == ':' ? 3 : 2;
                        _symbols.Add(new Symbol(file, line.Substring(column, length), row, column));
                        column += length - 1;
                    }
                    else
                    {
                        buffer.Append(c);
                    }
                }
                if (inText)
                {
                    text.Append('\n');
                }
                else
                {
                    buffer.Fill(_symbols, file, row, line.Length);
                    _symbols.Add(new Symbol(file, Symbol.EOL.ToString(), row, line.Length));
                }
                row++;
            }
        }

        /// <summary>
        /// The next symbol, or null at the end of the file.
        /// </summary>
        public Symbol GetNextSymbol()
        {
            return _index < _symbols.Count ? _symbols[_index++] : null;
        }

        public Symbol GetNextNonEOLSymbol()
        {
            Symbol s;
            while ((s = GetNextSymbol()) == Symbol.EOL)
            {
            }
            return s;
        }

        public Symbol PeekNextNonEOLSymbol()
        {
            int index = _index;
            var s = GetNextNonEOLSymbol();
            _index = index;
            return s;
        }
    }

    public sealed class Parser
    {
        /// <summary>
        /// The modules of the files, in order. A file that cannot be read or parsed adds its
        /// error to errors and none of its modules.
        /// </summary>
        public IEnumerable<IModule> ParseToModules(IEnumerable<string> fileNames, out IEnumerable<MibException> errors)
        {
            var modules = new List<IModule>();
            var errorList = new List<MibException>();
            foreach (var fileName in fileNames)
            {
                try
                {
                    using (var reader = new StreamReader(fileName))
                    {
                        var lexer = new Lexer(fileName, reader);
                        var fileModules = new List<IModule>();
                        IModule module;
                        while ((module = ParseModule(lexer)) != null)
                            fileModules.Add(module);
                        modules.AddRange(fileModules);
                    }
                }
                catch (MibException e)
                {
                    errorList.Add(e);
                }
                catch (IOException e)
                {
                    errorList.Add(new MibException(fileName + ": " + e.Message));
                }
            }
            errors = errorList;
            return modules;
        }

        private static IModule ParseModule(Lexer lexer)
        {
            var name = lexer.GetNextNonEOLSymbol();
            if (name == null)
                return null;
            name.ValidateIdentifier();
            var s = lexer.GetNextNonEOLSymbol();
            if (s != Symbol.Definitions)
                Expected(s ?? name, Symbol.Definitions);
            while ((s = lexer.GetNextNonEOLSymbol()) != Symbol.Begin)
            {
                if (s == null)
                    Expected(name, Symbol.Begin);
            }

            var module = new MibModule(name.ToString());
            while (true)
            {
                s = lexer.GetNextNonEOLSymbol();
                if (s == null)
                    Expected(name, Symbol.End);
                if (s == Symbol.End)
                    return module;
                if (s == Symbol.Imports)
                {
                    foreach (var dependent in new Imports(lexer).Dependents)
                        module.Dependents.Add(dependent);
                }
                else if (s == Symbol.Exports)
                {
                    new Exports(lexer);
                }
                else
                {
                    ParseAssignment(module, s, lexer);
                }
            }
        }

        private static void ParseAssignment(MibModule module, Symbol name, Lexer lexer)
        {
            var kind = lexer.GetNextNonEOLSymbol();
            if (kind == null)
                Expected(name, Symbol.Assign);
            if (kind == Symbol.Assign)
            {
                // A type assignment: read and left out of the module.
                if (lexer.PeekNextNonEOLSymbol() == Symbol.Choice)
                    new Choice(module.Name, name.ToString(), lexer);
                else
                    new CustomType(module.Name, name.ToString(), lexer);
                return;
            }
            if (kind == Symbol.Macro)
            {
                Symbol s;
                while ((s = lexer.GetNextSymbol()) != Symbol.End)
                {
                    if (s == null)
                        Expected(name, Symbol.End);
                }
                return;
            }

            name.ValidateIdentifier();
            ITypeAssignment syntax = null;
            if (kind == Symbol.Object)
            {
                var s = lexer.GetNextNonEOLSymbol();
                if (s != Symbol.Identifier)
                    Expected(s ?? kind, Symbol.Identifier);
                if ((s = lexer.GetNextNonEOLSymbol()) != Symbol.Assign)
                    Expected(s ?? kind, Symbol.Assign);
            }
            else
            {
                // A macro use (OBJECT-TYPE, MODULE-IDENTITY, NOTIFICATION-TYPE, ...): its clauses
                // are read up to the "::=" that gives its place; only the SYNTAX is kept.
                int depth = 0;
                Symbol s;
                while ((s = lexer.GetNextSymbol()) != Symbol.Assign || depth > 0)
                {
                    if (s == null)
                        Expected(name, Symbol.Assign);
                    if (s == Symbol.OpenBracket)
                        depth++;
                    else if (s == Symbol.CloseBracket)
                        depth--;
                    else if (s == Symbol.Syntax && depth == 0)
                    {
                        var type = lexer.GetNextNonEOLSymbol();
                        if (type == Symbol.Integer || type == Symbol.Integer32)
                            syntax = new IntegerType();
                        else if (type == Symbol.Octet)
                            syntax = new OctetStringType();
                    }
                }
            }

            if (lexer.PeekNextNonEOLSymbol() != Symbol.OpenBracket)
            {
                // SMIv1 TRAP-TYPE: "::= number", no place in the OID tree.
                lexer.GetNextNonEOLSymbol();
                return;
            }
            lexer.GetNextNonEOLSymbol();
            ParseOidValue(module, name, kind == Symbol.ObjectType, syntax, lexer);
        }

        /// <summary>
        /// "{ parent n }", or a longer path such as "{ iso(1) org(3) 6 }": the names or numbers
        /// between the first and the last become entities of their own.
        /// </summary>
        private static void ParseOidValue(MibModule module, Symbol name, bool isObjectType, ITypeAssignment syntax, Lexer lexer)
        {
            var parts = new List<Tuple<string, uint?>>();
            Symbol s;
            while ((s = lexer.GetNextNonEOLSymbol()) != Symbol.CloseBracket)
            {
                if (s == null)
                    Expected(name, Symbol.CloseBracket);
                uint number;
                if (uint.TryParse(s.ToString(), out number))
                {
                    parts.Add(Tuple.Create<string, uint?>(null, number));
                }
                else if (s.ToString() == "(")
                {
                    var value = lexer.GetNextNonEOLSymbol();
                    if (parts.Count == 0 || value == null || !uint.TryParse(value.ToString(), out number))
                        (value ?? s).Throw("sub-identifier expected");
                    parts[parts.Count - 1] = Tuple.Create<string, uint?>(parts[parts.Count - 1].Item1, number);
                    lexer.GetNextNonEOLSymbol();
                }
                else
                {
                    s.ValidateIdentifier();
                    parts.Add(Tuple.Create<string, uint?>(s.ToString(), null));
                }
            }
            if (parts.Count == 0 || parts[parts.Count - 1].Item2 == null)
                name.Throw("OID value expected");

            string parent = parts.Count > 1 ? parts[0].Item1 ?? string.Empty : string.Empty;
            for (int i = 1; i < parts.Count - 1; i++)
            {
                string partName = parts[i].Item1 ?? name + "_" + i;
                if (parts[i].Item2 == null)
                    name.Throw("sub-identifier expected");
                module.Entities.Add(new OidValueAssignment(module.Name, partName, parent, parts[i].Item2.Value));
                parent = partName;
            }
            uint last = parts[parts.Count - 1].Item2.Value;
            module.Entities.Add(isObjectType
                ? new ObjectType(module.Name, name.ToString(), parent, last, syntax)
                : new OidValueAssignment(module.Name, name.ToString(), parent, last));
        }

        private static void Expected(Symbol at, Symbol expected)
        {
            at.Throw("\"" + expected + "\" expected");
        }
    }
}
