/*
 * Represents a PostScript string as a window, a start index plus a length, onto the character
 * array held as composite data. Clone and SubString copy the window and take everything else from
 * CopyTo, so Get, Put and the text methods always index relative to that window. ReadChar advances
 * the window in place, which lets a string act as a character source for the tokenizer. ToString
 * builds escaped PostScript syntax, while CVSString and ToNetString return the raw window
 * characters.
 */
using System;
using System.Collections.Generic;

namespace PSN
{
	// Strings...
	public class TString : TComposite, ITokenizable
	{
		/// <summary>
		/// Start of this view inside RawString; ReadChar moves it forward while shrinking length by
		/// the same amount.
		/// </summary>
		int index;
		int length;

		public TString(VirtualMemory where, char[] data, bool literal)
		{
			Literal = literal;
			RegisterCompositeData(where, data);
			this.index = 0;
			this.length = data.Length;
		}

		// non-public constructor
		TString() { }

		public char[] RawString
		{
			get
			{
				return (char[])this.CompositeData;
			}
		}

		public override void Exec(ExecutionContext ps)
		{
			if (this.Literal)
			{
				ps.PushOpClone(this);
			}
			else
			{
				// ReadChar shrinks the window of whatever object it reads from, so tokenizing a
				// clone leaves this string's index and length unchanged for later runs.
				TString t = this.Clone() as TString;
				ps.ExecuteTokens(t);
			}
		}

		public static TString Cast(TAny t)
		{
			TString subj = t as TString;
			if (t is TString == false)
			{
				throw new Exception("typecheck");
			}
			return subj;
		}

		// put a character at a given (relative) index position inside its string substring
		public void Put(int idx, char c)
		{
			if (IsWriteable() == false)
			{
				throw new Exception("invalidaccess");
			}
			if (idx < 0 || idx >= this.length)
			{
				throw new Stop(PostScriptError.rangecheck, "StringType.Put => index out of bounds");
			}
			// idx is relative to the window, so it is offset by index; for a substring starting at
			// 4, Put(1, c) writes RawString[5].
			this.RawString[this.index + idx] = c;
		}

		public TString SubString(int start, int sublength)
		{
			TString t = this.Clone() as TString;
			t.index = this.index + start;
			t.length = sublength;

			// The bounds check runs on the clone, so a bad range throws rangecheck without
			// altering this string; e.g. index 2, length 5, SubString(3, 3) gives index 5 and end
			// 8, past 7, so it fails.
			if (t.index < this.index || (t.index + t.length) > (this.index + this.length))
			{
				throw new Stop(PostScriptError.rangecheck, "StringType.SubString => string limit out of bounds");
			}

			return t;
		}

		public override string ToString()
		{
			// characters must be print escaped
			int idx = this.index;
			List<char> buf = new List<char>();
			char[] data = RawString;

			buf.Add('(');
			for (int i = 0; i < this.length; i++)
			{
				char dc = data[idx++];
				// Printable ASCII other than parentheses is copied as is; everything else is
				// written as a backslash escape.
				if (dc >= ' ' && dc <= '~' && dc != '(' && dc != ')')
				{
					buf.Add(dc);
				}
				else
				{
					buf.Add('\\');
					switch (dc)
					{
						case '\n': buf.Add('n'); break;
						case '\r': buf.Add('r'); break;
						case '\t': buf.Add('t'); break;
						case '\b': buf.Add('b'); break;
						case '\f': buf.Add('f'); break;
						case '\\': buf.Add('\\'); break;
						case '(': buf.Add('('); break;
						case ')': buf.Add(')'); break;
						default:
							{
								// Remaining characters become octal digits left-padded with zeros
								// to three, e.g. code 7 gives \007 and code 200 gives \310.
								char[] octal = Utilities.IntToStringRadix(dc, 8);
								for (int fill = Math.Max(0, 3 - octal.Length), fidx = 0; fidx < fill; fidx++)
								{
									buf.Add('0');
								}
								foreach (char c in octal)
								{
									buf.Add(c);
								}
							}
							break;
					}
				}

			}
			buf.Add(')');
			return new string(buf.ToArray());
		}

		// number of characters
		public int Length
		{
			get
			{
				// Clamped so a negative window length reports zero.
				return Math.Max(this.length, 0);
			}
		}

		// get a character at a given (relative) index positoin inside its string substring
		public char Get(int idx)
		{
			if (idx < 0 || idx >= this.length)
			{
				throw new Stop(PostScriptError.rangecheck, "StringType.Get => index out of bounds");
			}

			return RawString[this.index + idx];
		}

		// get a character at a given key
		public char Get(TAny key)
		{
			TInt idx = key as TInt;
			if (idx == null)
			{
				throw new Stop(PostScriptError.typecheck, "TString.Get => integer index expected but got " + key.TypeString);
			}
			return Get(idx.IntValue);
		}

		public int PeekChar()
		{
			// Returns -1 on an empty window, the negative end-of-input value the Tokenizer tests
			// for.
			if (this.length <= 0) return -1;
			return RawString[this.index];
		}

		public int ReadChar()
		{
			if (this.length <= 0) return -1;
			char c = RawString[this.index];
			// Consuming shrinks the window from the front, so the string itself serves as the read
			// cursor.
			this.length--;
			this.index++;
			return c;
		}

		public override object Clone()
		{
			TString n = new TString();
			CopyTo(n);
			n.index = this.index;
			n.length = this.length;
			return n;
		}

		public override string CVSString()
		{
			// Only the window's characters, unescaped; GetHashCode and Equals compare this text.
			return new string(this.RawString, this.index, this.length);
		}

		public override string TypeString
		{
			get
			{
				return "stringtype";
			}
		}

		public override int GetHashCode()
		{
			// Hashing the text keeps strings with equal characters hashing alike, matching Equals.
			return this.CVSString().GetHashCode();
		}

		public override bool Equals(object obj)
		{
			// A name with the same characters counts as equal to this string.
			TName nobj = obj as TName;
			if (nobj != null)
			{
				return nobj.NameString == CVSString();
			}

			TString sobj = obj as TString;
			if (sobj != null)
			{
				if (sobj.CVSString() == this.CVSString())
					return true;
			}

			return false;
		}

		public string ToNetString()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			for (int i = 0; i < this.length; i++)
			{
				char c = this.RawString[this.index + i];
				builder.Append(c);
			}
			return builder.ToString();
		}
	}
}
