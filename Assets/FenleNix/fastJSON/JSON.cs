/*
 * Recursive-descent JSON reader. Parse builds a JsonParser over the text, reads one value, and
 * rejects anything but whitespace after it. JsonParser keeps a single cursor, Index, shared by all
 * its methods. Next skips whitespace and peeks without moving, and Expect checks one character and
 * consumes it. ParseValue dispatches on the peeked character, and the object and array readers
 * call back into it for nested values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace FenleNix.fastJSON
{
    public class JSON
    {
        /// <summary>
        /// Parsing state lives only in the JsonParser that each Parse call creates, so one shared
        /// instance can serve every caller.
        /// </summary>
        public readonly static JSON Instance = new JSON();

        private JSON()
        {
        }

        /// <summary>
        /// Parses JSON text into Dictionary&lt;string, object&gt; for objects, List&lt;object&gt; for
        /// arrays, long for integers, double for other numbers, bool, string or null. Malformed
        /// text throws an Exception.
        /// </summary>
        public object Parse(string json)
        {
            var parser = new JsonParser(json);
            object value = parser.ParseValue();
            // For "1 2" the number stops at Index 1 and whitespace moves Index to 2, which is
            // below the length of 3, so Parse throws.
            parser.SkipWhitespace();
            if (parser.Index < json.Length)
                throw new Exception("Unexpected character at " + parser.Index);
            return value;
        }

        private sealed class JsonParser
        {
            private readonly string _json;
            public int Index;

            public JsonParser(string json)
            {
                _json = json;
            }

            public void SkipWhitespace()
            {
                while (Index < _json.Length && char.IsWhiteSpace(_json[Index]))
                    Index++;
            }

            private char Next()
            {
                SkipWhitespace();
                // Because Next throws at the end of the text, every reader that peeks fails on
                // truncated input instead of indexing past it.
                if (Index >= _json.Length)
                    throw new Exception("Unexpected end of JSON");
                return _json[Index];
            }

            private void Expect(char ch)
            {
                if (Next() != ch)
                    throw new Exception("Expected '" + ch + "' at " + Index);
                Index++;
            }

            public object ParseValue()
            {
                char ch = Next();
                switch (ch)
                {
                    case '{':
                        return ParseObject();
                    case '[':
                        return ParseArray();
                    case '"':
                        return ParseString();
                }
                // A leading '+' or '.' is not taken as a number; it falls through to the throw
                // below.
                if (ch == '-' || char.IsDigit(ch))
                    return ParseNumber();
                if (Word("true"))
                    return true;
                if (Word("false"))
                    return false;
                if (Word("null"))
                    return null;
                throw new Exception("Unexpected character '" + ch + "' at " + Index);
            }

            private bool Word(string word)
            {
                // The word is compared at the position Next left after whitespace, and it is
                // consumed only on a match.
                if (string.CompareOrdinal(_json, Index, word, 0, word.Length) != 0)
                    return false;
                Index += word.Length;
                return true;
            }

            private Dictionary<string, object> ParseObject()
            {
                var table = new Dictionary<string, object>();
                Expect('{');
                // "{}" returns at once. In {"a":1,} the comma loops back, the peek finds '}'
                // instead of a quote, and the parser throws "Expected a name".
                if (Next() == '}')
                {
                    Index++;
                    return table;
                }
                while (true)
                {
                    if (Next() != '"')
                        throw new Exception("Expected a name at " + Index);
                    string name = ParseString();
                    Expect(':');
                    // A repeated name keeps the last value.
                    table[name] = ParseValue();
                    if (Next() == ',')
                    {
                        Index++;
                        continue;
                    }
                    Expect('}');
                    return table;
                }
            }

            private List<object> ParseArray()
            {
                var array = new List<object>();
                Expect('[');
                // In "[1,]" the comma loops back and ParseValue meets ']', which it rejects.
                if (Next() == ']')
                {
                    Index++;
                    return array;
                }
                while (true)
                {
                    array.Add(ParseValue());
                    if (Next() == ',')
                    {
                        Index++;
                        continue;
                    }
                    Expect(']');
                    return array;
                }
            }

            private string ParseString()
            {
                // Only the whitespace before the opening quote is skipped; inside the string,
                // characters are read raw.
                Expect('"');
                var sb = new StringBuilder();
                while (true)
                {
                    if (Index >= _json.Length)
                        throw new Exception("Unterminated string");
                    char ch = _json[Index++];
                    if (ch == '"')
                        return sb.ToString();
                    if (ch != '\\')
                    {
                        sb.Append(ch);
                        continue;
                    }
                    if (Index >= _json.Length)
                        throw new Exception("Unterminated string");
                    ch = _json[Index++];
                    switch (ch)
                    {
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'u':
                            sb.Append((char)int.Parse(_json.Substring(Index, 4), NumberStyles.HexNumber));
                            Index += 4;
                            break;
                        // Any other escaped character stands for itself, which covers \", \\ and
                        // \/.
                        default: sb.Append(ch); break;
                    }
                }
            }

            private object ParseNumber()
            {
                int start = Index;
                bool isDecimal = false;
                // The scan takes any run of these characters and leaves checking to the parse
                // calls: "-12" has no '.', 'e' or 'E', so it becomes long -12, while "1.5e3"
                // becomes double 1500.
                while (Index < _json.Length && "0123456789+-.eE".IndexOf(_json[Index]) >= 0)
                {
                    if (".eE".IndexOf(_json[Index]) >= 0)
                        isDecimal = true;
                    Index++;
                }
                string number = _json.Substring(start, Index - start);
                if (isDecimal)
                    return double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture);
                // Only a leading sign is allowed, so text like "1-2" or a value beyond long's
                // range makes long.Parse throw.
                return long.Parse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
            }
        }
    }
}
