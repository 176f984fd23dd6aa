/*
 * Turns a character source into PostScript objects one token at a time. ReadObject resets the
 * shared buffer and brace count and calls Token, which skips whitespace and comments and then
 * dispatches on the first character to readers for strings, hex strings, dictionary brackets,
 * literal names, procedures, numbers and plain names. All readers collect characters in the one
 * buffer field, so it must be empty when a token starts; ReadProcedure calls Token recursively and
 * clears the buffer before each element. procbalance counts open braces so a stray closing brace
 * is a syntax error, and a %%EOF or %%Trailer comment raises Quit.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace PSN
{
	public class Tokenizer
	{
		// the buffer with which we parse tokens
		List<char> buffer = new List<char>();

		// number of open procedures '{'
		int procbalance;

		/// <summary>
		/// Read a PostScript object from a character source (file or string)
		/// </summary>
		/// <param name="ps"></param>
		/// <returns></returns>
		public TAny ReadObject(ExecutionContext ps, ITokenizable src)
		{
			TAny res;
			// Each call starts with no open braces and an empty buffer, whatever a previous read
			// left behind.
			procbalance = 0;
			buffer.Clear();
			Token(ps, src, out res);
			return res;
		}

		/// <summary>
		/// return content of internal string buffer as C# char array
		/// </summary>
		char[] BufferString
		{
			get
			{
				// Copies rather than exposes the list, so the array stays valid after the buffer
				// is cleared for the next token.
				char[] ret = new char[buffer.Count];
				buffer.CopyTo(ret);
				return ret;
			}
		}


		// read a literal
		TokenizerResult ReadLiteral(ExecutionContext ps, ITokenizable src, out TAny res)
		{
			// Token has already consumed one slash; a second marks //name, which is looked up now
			// through ResolveIdentifier and returned as IMMEDIATE instead of as a literal name.
			int c = src.PeekChar();
			bool immediate = false;
			if (c == '/')
			{
				immediate = true;
				src.ReadChar();
			}
			TokenizerResult tres = ReadName(src, out res);
			if (!immediate)
			{
				res.Literal = true;
				return tres;
			}
			else
			{
				res = ps.ResolveIdentifier(res);
				return TokenizerResult.IMMEDIATE;
			}
		}

		TokenizerResult ReadName(ITokenizable src, out TAny res)
		{
			// Appends characters until a delimiter: whitespace is consumed, with CR LF taken as
			// one, while delimiters such as '(' or '/' stay unread so the next token starts with
			// them; for abc/def it returns abc and leaves /def.
			bool whitespace = false;
			while (!whitespace)
			{
				int cc = src.PeekChar();
				switch (cc)
				{
					case -1:
						whitespace = true;
						break;    // EOF
					case 0:
					case 8:
					case 9:
					case 10:
					case 12:
					case 13:
					case 32:
						src.ReadChar(); // consume it
						if (cc == 13 && src.PeekChar() == 10) src.ReadChar(); // consume it
						whitespace = true;
						break;
					case '%':
					case '(':
					case '/':
					case '<':
					case '>':
					case '[':
					case ']':
					case '{':
					case '}':
						whitespace = true;
						break;
					case ')': // PLRM ERRATA P.662 
						throw new Exception("syntaxerror");
					default:
						// Characters above space join the name; other control characters end it
						// without being consumed.
						if (cc > 32)
						{
							this.buffer.Add((char)src.ReadChar());
						}
						else
						{
							whitespace = true;
						}
						break;
				}
			}
			// The name is created non-literal from the whole buffer; ReadLiteral marks it literal
			// afterwards where needed.
			res = new TName(new string(BufferString), false);
			return TokenizerResult.NAME;
		}

		// read an escape sequence (\n) inside a string()
		void ReadEscapeSequence(ExecutionContext ps, ITokenizable src)
		{
			int c = src.ReadChar();
			switch (c)
			{
				case '0':
				case '1':
				case '2':
				case '3':
				case '4':
				case '5':
				case '6':
				case '7':
					// Up to three octal digits are taken, stopping at the first non-octal one:
					// \101 gives 65 and \12x gives 10 with x left unread; \777 is 511, which wraps
					// modulo 256 to 255.
					int val = 0;
					val = val * 8 + (c - '0');
					c = src.PeekChar();
					if (c >= '0' && c <= '7')
					{
						val = val * 8 + (c - '0');
						src.ReadChar();
						c = src.PeekChar();
						if (c >= '0' && c <= '7')
						{
							val = val * 8 + (c - '0');
							src.ReadChar();
						}
					}
					this.buffer.Add((char)(val % 256)); // wrap around
					break;
				case 'n':
					this.buffer.Add('\n');
					break;
				case 't':
					this.buffer.Add('\t');
					break;
				case 'r':
					this.buffer.Add('\r');
					break;
				case 'f':
					this.buffer.Add('\f');
					break;
				case 'b':
					this.buffer.Add('\b');
					break;
				case -1:
					throw new Exception("syntaxerror");
				// A backslash before an end of line removes both, so a string can continue on the
				// next line; CR LF counts as one end of line.
				case '\r': // a backslash before an end of line drops both
					if (src.PeekChar() == '\n') src.ReadChar();
					break;
				case '\n':
					break;
				// Any other escaped character stands for itself, e.g. \( gives a parenthesis and
				// \\ a backslash.
				default:
					this.buffer.Add((char)c);
					break;
			}
		}

		// read a string
		TokenizerResult ReadString(ExecutionContext ps, ITokenizable src, out TAny res)
		{
			// level counts unescaped parentheses nested inside the one Token consumed; the string
			// ends at the ')' that takes level below zero, so (a(b)c) keeps its inner pair.
			int level = 0;
			this.buffer.Clear();
			while (true)
			{
				int c = src.ReadChar();
				if (c < 0) throw new Exception("syntaxerror");
				if (c == ')') level--;
				else if (c == '(') level++;
				else if (c == '\\')
				{
					ReadEscapeSequence(ps, src);
					continue;
				}
				else if (c == '\r') { if (src.PeekChar() == '\n') continue; c = '\n'; } // an end of line is a newline
				if (level < 0)
				{
					char[] cs = BufferString;
					res = new TString(ps.CurrentMemory, cs, true);

					// One whitespace character after the closing parenthesis is consumed as well.
					int nc = src.PeekChar();
					if (nc >= 0)
					{
						if (Char.IsWhiteSpace((char)nc))
						{
							src.ReadChar(); // consume
						}
					}

					return TokenizerResult.STRING;
				}
				else
				{
					buffer.Add((char)c);
				}
			}
		}

		/// <summary>
		/// read radixnumber
		/// </summary>
		/// <param name="radstr"></param>
		/// <returns></returns>
		bool ParseRadix(string radstr, out int res)
		{
			// format: iiiii#nnn...

			string radm1 = "";
			// Splits base#digits: the base must be decimal digits from 2 to 36 followed by '#',
			// e.g. 16#FF gives radix 16 and the digits FF, which StringToIntBase converts.
			int pos = 0, len = radstr.Length;
			while (pos < len && char.IsDigit(radstr[pos]))
			{
				radm1 += radstr[pos++];
			}
			if (radm1 == "" || pos == len || radstr[pos] != '#')
			{
				res = 0;
				return false;
			}
			pos++; // skip # sign
			int radix = int.Parse(radm1);
			if (radix < 2 || radix > 36)
			{
				res = 0;
				return false;
			}
			if (Utilities.StringToIntBase(radstr.Substring(pos), radix, out res) == false)
			{
				return false;
			}
			return true;
		}

		// read a number
		TokenizerResult ReadNumber(ITokenizable src, out TAny res)
		{
			// A number constant must conform to the syntax of a number. 
			// Radix numbers, e.g. 2#101010, must conform to the radix syntax with the caveat that the sign must immediately precede the #.
			//
			// Integers accepts: -1 0 1 234567890
			// Reals accept: -1. 0.0 1.23 1.2e4 6.023E-20

			TokenizerResult tres = ReadName(src, out res);
			TName n = res as TName;

			// Tried in order: int first, so 42 becomes an integer; then an invariant-culture
			// double for 1.5, 1e3 or integers too large for int; then the radix form. Anything
			// else stays the name ReadName produced, e.g. -foo.
			if (int.TryParse(n.NameString, out int ival))
			{
				res = new TInt(ival);
				return TokenizerResult.NUMBER;
			}

			double dval;
			if (double.TryParse(n.NameString, System.Globalization.NumberStyles.Float,System.Globalization.CultureInfo.InvariantCulture, out dval))
			{
				res = new TReal(dval);
				return TokenizerResult.NUMBER;
			}
			// Radix form is tried only when the text starts with a digit, so a leading sign leaves
			// the text as a name.
			if (n.NameString.Length > 0 && char.IsNumber(n.NameString[0]) && this.ParseRadix(n.NameString, out ival))
			{
				res = new TInt(ival);
				return TokenizerResult.NUMBER;
			}

			return tres; // unknown
		}

		// '%' read comment
		void ReadComment(ITokenizable src)
		{
			// Token has consumed the first '%'; a second starts a %% line, collected and compared
			// case-insensitively, so %%EOF or %%Trailer ends the run by throwing Quit.
			int c = src.ReadChar();
			if (c == '%')
			{
				StringBuilder cmtbuf = new StringBuilder();
				while (c >= 0 && (c != '\n' && c != '\r'))
				{
					c = src.ReadChar();
					cmtbuf.Append((char)c);
				}
				string special = cmtbuf.ToString().Trim().ToUpper();
				if (special == "EOF" || special == "TRAILER")
				{
					throw new Quit("EOF");
				}
			}
			// Reads through the terminating CR or LF, consuming it, or stops at end of input.
			while (c >= 0 && (c != '\n' && c != '\r'))
			{
				c = src.ReadChar();
			}
		}

		// read a PostScript procedure {...}
		TokenizerResult ReadProcedure(ExecutionContext ps, ITokenizable src, out TAny res)
		{
			// Collects tokens until Token returns PROCEDURE_END for the matching '}', recursing
			// for nested braces; end of input first is a syntax error. Items are stored unexecuted
			// in a new non-literal array, so {1 2 add} yields three elements.
			List<TAny> items = new List<TAny>();
			while (true)
			{
				TAny t;
				// Cleared for every element because the name and number readers append to the
				// buffer without clearing it.
				this.buffer.Clear();
				TokenizerResult tres = this.Token(ps, src, out t);
				if (tres == TokenizerResult.EOF) throw new Exception("syntaxerror");
				if (tres == TokenizerResult.PROCEDURE_END) break;
				items.Add(t);
			}
			TArray arr = new TArray(ps.CurrentMemory, items.Count, false);
			res = arr;
			TAny[] objs = arr.RawArray;
			for (int i = 0; i < items.Count; i++)
			{
				objs[i] = items[i];
			}
			return TokenizerResult.PROCEDURE;
		}


		// get char from console/character stream discarding all whitespace characters
		int GetNextNonWhite(ITokenizable src)
		{
			// Skips whitespace so hex digits may be spread over lines; a negative end-of-input
			// value is returned unchanged.
			int c;
			do
			{
				c = src.ReadChar();
				if (c < 0) return c;
			}
			while (Char.IsWhiteSpace((char)(c)));
			return c;
		}

		// read '<' string or dictbegin
		TokenizerResult ReadDictOrHexString(ExecutionContext ps, ITokenizable src, out TAny res)
		{
			// A second '<' makes the << name, consuming one following whitespace character;
			// otherwise the text is a hex string.
			if (src.PeekChar() == '<')
			{
				src.ReadChar(); // consume
				if (Char.IsWhiteSpace((char)src.PeekChar()))
				{
					src.ReadChar(); // consume
				}
				res = new TName("<<", false);
				return TokenizerResult.NAME;
			}

			List<char> buf = new List<char>();

			while (true)
			{
				int c1, c2;
				// Digits are taken in pairs, each pair one character, e.g. <48 65> gives codes
				// 0x48 and 0x65; values of 16 or more from CharNumberValue are rejected as
				// non-hex.
				int c = GetNextNonWhite(src);
				if (c < 0) throw new Stop(PostScriptError.syntaxerror, "ReadHexString => no > termination found");
				if (c == '>') break; // => '<ab>' -> '<abxx..xx>' where x == 0
				if (Utilities.CharNumberValue((char)c, out c1) == false || c1 >= 16)
				{
					if (c == '~')
					{
						throw new Stop(PostScriptError.syntaxerror, "This file seems to contain a Base-85 encoded string which is not currently supported.");
					}
					throw new Stop(PostScriptError.syntaxerror, "ReadHexString => invalid hex string");
				}
				c = GetNextNonWhite(src);
				if (c < 0) throw new Stop(PostScriptError.syntaxerror, "ReadHexString => no > termination found");
				// An odd final digit is padded with a zero nibble: <abc> ends with the character
				// 0xC0.
				if (c == '>')
				{
					// single '<ab>' appears as '<abxx' (and x==0)
					buf.Add((char)(c1 << 4));
					break;
				}
				if (Utilities.CharNumberValue((char)c, out c2) == false || c2 >= 16)
				{
					throw new Stop(PostScriptError.syntaxerror, "ReadHexString => invalid hex string");
				}
				buf.Add((char)((c1 << 4) | c2));
			}
			res = new TString(ps.CurrentMemory, buf.ToArray(), true);
			return TokenizerResult.STRING;
		}

		// read token
		//
		// - - token array true (array obtained by reading from currentfile) 
		// | - object | true (object is obtained from string)
		TokenizerResult Token(ExecutionContext ps, ITokenizable src, out TAny res)
		{
			while (true)
			{
				// Loops only to skip whitespace, control characters and comments; every other
				// branch returns exactly one token.
				int c = src.PeekChar();
				if (c < 0)
				{
					res = null;
					return TokenizerResult.EOF;
				}
				switch (c)
				{
					case '(':
						src.ReadChar();
						return ReadString(ps, src, out res);
					case '<':
						src.ReadChar();
						return ReadDictOrHexString(ps, src, out res);
					case '>':
						src.ReadChar();
						// A lone '>' is an error; '>>' becomes the dictionary-end name, with one
						// following whitespace character consumed.
						if (src.PeekChar() != '>')
							throw new Stop(PostScriptError.syntaxerror, "> read but not >> in scanner => invalid dictionary end.");
						src.ReadChar();
						if (Char.IsWhiteSpace((char)src.PeekChar()))
						{
							src.ReadChar(); // consume
						}
						res = new TName(">>", false);
						return TokenizerResult.NAME;
					case '/':
						src.ReadChar();
						return this.ReadLiteral(ps, src, out res);
					case '{':
						src.ReadChar();
						// Counted before recursing, so the matching '}' read inside ReadProcedure
						// passes the balance check.
						procbalance++;
						return ReadProcedure(ps, src, out res);
					case '}':
						// A closing brace with no open procedure is a syntax error; otherwise it
						// ends the innermost ReadProcedure loop.
						if (procbalance <= 0) throw new Exception("syntaxerror");
						src.ReadChar();
						this.procbalance--;
						res = null;
						return TokenizerResult.PROCEDURE_END;
					case '[':
					case ']':
						// Brackets come back as one-character names rather than being built into
						// an array here.
						res = new TName(new string((char)src.ReadChar(), 1), false);
						return TokenizerResult.NAME;
					case ')':
						throw new Exception("syntaxerror");
					case '%':
						src.ReadChar();
						ReadComment(src);
						continue;
					case 0:
					case 1:
					case 2:
					case 3:
					case 4:
					case 5:
					case 6:
					case 7:
					case 8:
					case 9:
					case 10:
					case 11:
					case 12:
					case 13:
					case 14:
					case 15:
					case 16:
					case 17:
					case 18:
					case 19:
					case 20:
					case 21:
					case 22:
					case 23:
					case 24:
					case 25:
					case 26:
					case 27:
					case 28:
					case 29:
					case 30:
					case 31:
					case 32:
						src.ReadChar(); // skip     
						continue;
					case 128: // EXCEL generates chars > 128
						// Code 128 and the five characters after it, six in all, are discarded.
						for (int exl = 0; exl < 6; exl++) src.ReadChar(); // skip
						continue;
					default:
						// A leading digit, sign or period tries a number first; ReadNumber falls
						// back to the name, so +x or .foo still parse.
						if ((c >= '0' && c <= '9') || c == '+' || c == '-' || c == '.')
						{
							return ReadNumber(src, out res);
						}
						return ReadName(src, out res);
				}
			}
		}
	}
}
