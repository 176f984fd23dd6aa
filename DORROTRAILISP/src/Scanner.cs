/*
 * Turns source text into Lisp data: Scan reads a sequence of top-level parenthesized forms, and
 * Read reads a single datum. ScanSingleList builds each list cell by cell through GrowList and
 * calls ScanAtom for its elements, which handles strings, quote, numbers, nil and symbols. The
 * text, position and line sit in fields reset by Scan and Read, so one instance reads one text at
 * a time. Parenthesis problems are thrown inside as EndParenthesisException and turned by Scan
 * into a syntax error showing the text concerned.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Globalization;

namespace DORROTRA.ILISP
{
    /// <summary>
    /// Signal from ScanSingleList: endpar true means the text ended inside a list, false means
    /// something other than '(' began a top-level form.
    /// </summary>
    class EndParenthesisException:Exception
    {
        public bool endpar;
        public readonly int Line;
        public EndParenthesisException(int line, bool missing_endpar)
        {
            Line = line;
            endpar = missing_endpar;
        }

    }

    public class Scanner
    {
        private string source;
        private int readpos;
        private int line;

        /// <summary>
        /// Skips whitespace and ';' comments up to the end of their line, counting newlines in
        /// line; the '\0' that CurrentChar returns at the end of the text stops it.
        /// </summary>
        private void SkipWhities()
        {
            char c;
            for(;;)
            {
                c=CurrentChar;
                if (c == '\n') line++;
                if (Char.IsWhiteSpace(c))
                    readpos++;
                else if (c == ';')
                    while (CurrentChar != '\n' && CurrentChar != 0)
                        readpos++;
                else break;
            }
        }
        /// <summary>
        /// Returns '\0' past the end of the text, which the loops here take as the end of input.
        /// </summary>
        private char CurrentChar
        {
            get
            {
                if (readpos >= source.Length) return '\0';
                return source[readpos];
            }
        }
        /// <summary>
        /// Starts at the opening quote and leaves readpos after the closing one; a backslash before
        /// any other character keeps that character, so \x reads as x.
        /// </summary>
        private string ScanString(string sourcedesc)
        {
            readpos++; // beginning "
            char c = CurrentChar;
            StringBuilder str = new StringBuilder();
            while (c != '"')
            {
                if (c == 0)
                {
                    Errors.SyntaxError("Unterminated string", sourcedesc, readpos);
                }
                else if (c == '\\')
                {
                    readpos++;
                    c = CurrentChar;
                    if (c == 0) Errors.SyntaxError("Unterminated string", sourcedesc, readpos);
                    switch (c)
                    {
                        case 't': c = '\t';break;
                        case 'r': c = '\r';break;
                        case 'n': c = '\n';break;
                        case 'e': c = '\x1b'; break;
                        case '\\': c = '\\'; break;
                        case '"': c = '"';break;
                    }
                }
                // A literal newline, or a \n escape, stores "\r\n"; a CR already before it (a
                // CR-LF line end, or \r\n) is that line end's own.
                if (c == '\n' && (str.Length == 0 || str[str.Length - 1] != '\r')) str.Append('\r');
                str.Append(c);
                readpos++;
                c = CurrentChar;
            }
            readpos++; // ending "
            return str.ToString();
        }

        private object ScanAtom(LispEngine L,string datadescription)
        {
            StringBuilder str = new StringBuilder();
            char c;
            c = CurrentChar;
            // Strings, quoted data and lists are read whole; a quoted datum becomes (QUOTE datum),
            // and its cells get positions so that errors inside it point into the source.
            if (c == '"') return ScanString(datadescription);
            if (c == '\'')
            {
                readpos++;
                int qpos = readpos;
                Cons qparm = new Cons(L.CreateSymbol("QUOTE"),new Cons(ScanAtom(L, datadescription))) { DebugIndex = qpos };
                (qparm.Cdr as Cons).DebugIndex = readpos;
                (qparm.Cdr as Cons).SourceDescription = datadescription;
                return qparm;
            }
            object res;
            if (c == '(')
            {
                ScanSingleList(L, out res, datadescription);
                return res;
            }
            // An atom ends at whitespace, a parenthesis, a quote, a ';' that starts a comment or
            // the end of text.
            while (c != 0 && !Char.IsWhiteSpace(c) && c != '(' && c != ')' && c!='"' && c != ';')
            {
                str.Append(c);
                readpos++;
                c = CurrentChar;
            }
            string s = str.ToString();
            int i;
            // Integers are tried first, so "12" is an int while "12.5" or "1e3" is a double;
            // anything else, uppercased, is a symbol, and NIL in any letter case reads as null.
            if (Int32.TryParse(s, out i))
                return i;
            double d;
            if (Double.TryParse(s, NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d))
                return d;

            string ups = LispEngine.ToUpper(s);
            if (ups == "NIL") return null;
            else return L.CreateSymbol(ups);
        }
        
        
        /// <summary>
        /// Returns false only at the end of the text before a form starts. res is the list head,
        /// null for "()" so an empty list reads as nil, and only a non-empty list records its start
        /// position and source description.
        /// </summary>
        private bool ScanSingleList(LispEngine L, out object res, string datadescription)
        {
            SkipWhities();
            int pos = readpos;
            char c = CurrentChar;
            if (c == 0)
            {
                res = null;
                return false;
            }
            if (c != '(')
            {
                throw (new EndParenthesisException(line, false));
            }

            readpos++;
            Cons curent=null, head = null;
            while(true)
            {
                SkipWhities();
                c = CurrentChar;
                if (c == '(')
                {
                    object current;
                    ScanSingleList(L, out current, datadescription);
                    LispEngine.GrowList(ref curent, ref head, current);
                }
                else if (c == ')')
                {
                    readpos++;
                    res = head;
                    if (head != null)
                    {
                        head.DebugIndex = pos;
                        head.SourceDescription = datadescription;
                    }
                    return true;
                }
                else if (c == 0)
                {
                    throw (new EndParenthesisException(line, true));
                }
                else
                {
                    object atom = ScanAtom(L, datadescription);
                    // "(a . b)" is a list whose last tail is b, as the printer writes a dotted pair.
                    if (curent != null && atom is Symbol && ((Symbol)atom).Name == ".")
                    {
                        // ScanAtom does not skip leading whitespace; without this, "(a . b)" would
                        // read an empty atom as the tail.
                        SkipWhities();
                        curent.Cdr = ScanAtom(L, datadescription);
                    }
                    else
                        LispEngine.GrowList(ref curent, ref head, atom);
                }
            }
        }

        /// <summary>
        /// Reads one datum of any kind from the start of str and ignores what follows; line is not
        /// reset here.
        /// </summary>
        public object Read(LispEngine L, string str, string datadescription)
        {
            source = str;
            readpos = 0;
            SkipWhities();
            return ScanAtom(L, datadescription);
        }
        /// <summary>
        /// Collects every top-level form; each must be a parenthesized list, so a bare atom at top
        /// level is a syntax error.
        /// </summary>
        public List<object> Scan(LispEngine L, string source, string data_description)
        {
            this.source = source;
            readpos = 0;
            line = 1;
            List<object> res = new List<object>();

            object onceread;
            int pos = 0;
            try{
                for(;;)
                {
                    pos = readpos;
                    if(!ScanSingleList(L, out onceread, data_description))
                        break;
                    res.Add(onceread);
                }
            }
            catch(EndParenthesisException e)
            {
                // The text shown runs from the start of the form being read; text longer than 500
                // characters is cut to its first 50 plus "....".
                string currentdef = source.Substring(pos).Trim();
                if (currentdef.Length > 500)
                {
                    currentdef = currentdef.Substring(0, 50);
                    currentdef += "....";
                }
                // A missing ')' is reported at the start of the unfinished form, and an unexpected
                // start at the current read position.
                if(e.endpar)
                    Errors.SyntaxError("Missing end parenthesis in "+data_description+" for expression starting at: \r\n"+currentdef, data_description, pos);
                else    
                    Errors.SyntaxError("Start parenthesis expected in " + data_description + " at: \r\n" + currentdef, data_description, readpos);
            }
            return res;
        }
    }
}
