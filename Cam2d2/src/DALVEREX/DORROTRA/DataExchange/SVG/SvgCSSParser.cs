using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DALVEREX.DORROTRA.DataExchange.SVG
{
    /// <summary>
    /// Static parser class of .css files similar to the style sheet for SVG-Like objects.
    /// </summary>
    static class SvgCSSParser
    {
        public static void Parse(string cssdatain, SvgClasses classes)
        {
            // Empty pieces, such as the text after the final '}', are dropped here; RemoveComments
            // runs first so that braces inside comments do not split rules.
            string[] segments = RemoveComments(cssdatain).Split(new char[] { '}' }, StringSplitOptions.RemoveEmptyEntries);
            TrimAll(segments);
            
            foreach (var segment in segments)
            {
                // A block with no '{', or with more than one, splits into a different count and is
                // skipped by the check below.
                var fib = segment.Split(new char[] { '{' });
                if (fib.Length == 2)
                {
                    // For example, ".a, .b { fill: red; stroke: blue }" gives the names ".a" and
                    // ".b" and the values "fill: red" and "stroke: blue", which are added as four
                    // entries.
                    var names = fib[0].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    var values = fib[1].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                    TrimAll(names);
                    TrimAll(values);
                    foreach (var name in names)
                    {
                        foreach (var value in values)
                        {
                            // A declaration must contain exactly one ':'; one with none or with
                            // several is skipped.
                            var pair = value.Split(new char[] { ':' });
                            if (pair.Length == 2)
                            {
                                TrimAll(pair);
                                string keyname = pair[0];
                                string keyval = pair[1];
                                string conname = name;
                                // Only one leading dot is removed, so ".a" is stored under "a"
                                // while a selector such as "rect" is kept unchanged.
                                if (conname.StartsWith("."))
                                {
                                    conname = conname.Remove(0, 1);
                                }
                                if (keyname == "font")
                                {
                                    ExpandFontProperty(classes, conname, keyval);
                                }
                                else
                                {
                                    classes.AddClassValue(conname, keyname, keyval);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Trims each entry in place, so callers see the trimmed strings in their own array.
        /// </summary>
        private static void TrimAll(string[] v)
        {
            for(int i=0; i<v.Length;i++)
            {
                v[i] = v[i].Trim();
            }
        }

        /// <summary>
        /// For example, the value bold 12px "Times New Roman", serif adds font-weight bold and
        /// font-size 12px, and the leftover tokens become the font-family value Times New Roman
        /// serif.
        /// </summary>
        private static void ExpandFontProperty(SvgClasses classes, string cname, string indata)
        {
            List<string> unidentified = new List<string>();
            int readpos = 0;
            while(TryReadOneEntry(indata, ref readpos, out string entry))
            {
                // A token that trims to nothing, such as a lone comma between family names, is
                // skipped; any token whose first character is a digit is taken as the size,
                // whatever unit follows it.
                if (entry.Length == 0)
                    continue;
                else if (char.IsNumber(entry[0]))
                    classes.AddClassValue(cname, "font-size", entry);
                else
                {
                    switch (entry)
                    {
                        case "":
                            continue;
                        case "italic": case "oblique":
                            classes.AddClassValue(cname, "font-style", entry);
                            break;
                        case "bold": case "bolder": case "normal":
                            classes.AddClassValue(cname, "font-weight", entry);
                            break;
                        case "super": case "sub": case "baseline":
                            classes.AddClassValue(cname, "baseline-shift", entry);
                            break;
                        default:
                            // Unmatched tokens keep their order and are joined below with single
                            // spaces into one font-family value.
                            unidentified.Add( entry);
                            break;
                    }
                }
            }
            // font-family is set only when at least one token was not classified.
            if (unidentified.Count > 0)
            {
                var button = string.Join(" ", unidentified);
                classes.AddClassValue(cname, "font-family", button);
            }
        }
        

        /// <summary>
        /// Reads one token starting at readpos and leaves readpos just after it. A token that opens
        /// with a double quote runs to the next quote, so spaces inside it are kept; otherwise it
        /// runs to the next space. The terminating character is consumed, and an unterminated quote
        /// reads to the end of the string. Returns false only when nothing but whitespace is left.
        /// </summary>
        private static bool TryReadOneEntry(string indata, ref int readpos, out string entry)
        {
            SkipWhities(indata, ref readpos);
            if (readpos >= indata.Length)
            {
                entry = null;
                return false;
            }
            char sentinel = ' ';
            if (indata[readpos] == '\"')
            {
                sentinel = '\"';
                readpos++;
            }
            var sb = new StringBuilder();
            while (readpos < indata.Length)
            {
                if (indata[readpos] == sentinel)
                {
                    readpos++; 
                    break;
                }
                sb.Append(indata[readpos++]);
            }

            // Surrounding commas and whitespace are stripped, so "serif," becomes serif and a lone
            // "," becomes empty.
            entry = sb.ToString().Trim(new char[] { ' ', '\n', '\t', ',' });
            return true;
        }
        private static void SkipWhities(string indata, ref int readpos)
        {
            while (readpos < indata.Length && char.IsWhiteSpace(indata[readpos]))
            {
                readpos++;
            }
        }

        private static string  RemoveComments(string data)
        {
            bool inside = true;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                var ch1 = Peek(data,i);
                var ch2 = Peek(data, i+1);
                if(ch1 == '/' && ch2 == '*')
                {
                    inside = false;
                }
                else if(ch1 == '*' && ch2 == '/')
                {
                    i++;
                    inside = true;
                    continue;
                }
                if (inside)
                {
                    sb.Append(ch1);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns '\0' past the end, so the one-character lookahead at the last index needs no
        /// bounds check.
        /// </summary>
        private static char Peek(string data, int v)
        {
            if (v >= data.Length)
                return '\0';
            return data[v];
        }
    }
}
