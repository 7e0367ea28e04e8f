/*
 * Re-indents JSON-like text: outside quoted strings it drops whitespace, breaks lines after
 * opening brackets and commas and before closing brackets, and pads colons; inside strings every
 * character is copied unchanged. A single quote state and a depth counter drive the whole pass,
 * with IsEscaped deciding when a quote closes a string.
 */
using System;
using System.Text;

namespace FenleNix.fastJSON
{
    internal static class Formatter
    {
        public static string PrettyPrint( string input )
        {
            var output = new StringBuilder( input.Length * 2 );
            // Holds the character that opened the current string, of either quote kind, or null
            // outside strings.
            char? quote = null;
            int depth = 0;

            // Example: {"a":[1,2]} becomes { on its own line, "a" : [ indented once, 1, and 2 each
            // indented twice, then ] indented once and } unindented.
            for (int i = 0; i < input.Length; ++i)
            {
                char ch = input[i];

                switch (ch)
                {
                    case '{':
                    case '[':
                        output.Append( ch );
                        if (quote != null) continue;
                        output.AppendLine();
                        AppendIndent( output, ++depth );
                        break;

                    case '}':
                    case ']':
                        if (quote != null)
                        {
                            output.Append( ch );
                            continue;
                        }
                        output.AppendLine();
                        AppendIndent( output, --depth );
                        output.Append( ch );
                        break;

                    case '"':
                    case '\'':
                        output.Append( ch );
                        if (quote != null)
                        {
                            // A quote closes the string only when it is the one that opened it and
                            // is preceded by an even number of backslashes. In \\" the quote closes,
                            // but in \" it does not, nor does ' inside "..." or " inside '...'.
                            if (ch == quote && !IsEscaped( output, output.Length - 1 )) quote = null;
                        }
                        else quote = ch;
                        break;

                    case ',':
                        output.Append( ch );
                        if (quote != null) continue;
                        output.AppendLine();
                        AppendIndent( output, depth );
                        break;

                    case ':':
                        if (quote != null) output.Append( ch );
                        else output.Append( " : " );
                        break;

                    default:
                        if (quote != null || !char.IsWhiteSpace( ch )) output.Append( ch );
                        break;
                }
            }
            return output.ToString();
        }

        /// <summary>
        /// A zero or negative count appends nothing.
        /// </summary>
        public static void AppendIndent( StringBuilder sb, int count )
        {
            for (; count > 0; --count) sb.Append( Indent );
        }

        /// <summary>
        /// Walks back from the character before index over consecutive backslashes, flipping the
        /// flag for each, so an odd count means escaped.
        /// </summary>
        public static bool IsEscaped( StringBuilder sb, int index )
        {
            bool escaped = false;
            while (index > 0 && sb[--index] == '\\') escaped = !escaped;
            return escaped;
        }

        /// <summary>
        /// Public and mutable; changing it alters the indent unit of every later PrettyPrint call.
        /// </summary>
        public static string Indent = "    ";
    }
}
