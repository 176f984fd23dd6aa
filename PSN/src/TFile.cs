using System;
using System.Text;
using System.IO;

namespace PSN
{
	/// <summary>
	/// A file object: a byte source read one character at a time (bytes map to chars 0..255). Copies
	/// share the source, so reading through currentfile advances the file being executed. An eexec
	/// file reads through another file and decrypts what it reads.
	/// </summary>
	public class TFile : TAny, ITokenizable
	{
		class Source
		{
			internal Stream stream;
			internal EExecReadChar reader;
			internal int peeked = -2;
			internal bool closed;
		}

		Source src;

		TFile(Source s)
		{
			src = s;
			Literal = true;
		}

		public static TFile CreateFromString(string str)
		{
			return CreateFromStream(new MemoryStream(Encoding.GetEncoding(28591).GetBytes(str)));
		}

		public static TFile CreateFromFile(string filename)
		{
			return CreateFromStream(new FileStream(filename, FileMode.Open, FileAccess.Read));
		}

		public static TFile CreateFromStream(Stream s)
		{
			Source so = new Source();
			so.stream = s;
			return new TFile(so);
		}

		/// <summary>
		/// A file that decrypts the rest of this one with the eexec cipher (seed 55665, four
		/// leading bytes dropped). Hex input is detected from the first four bytes, as a reader must.
		/// </summary>
		internal TFile CreateEExecFile()
		{
			TFile under = this;
			// skip white space in front of the encrypted part
			while (under.PeekChar() >= 0 && Char.IsWhiteSpace((char)under.PeekChar())) under.ReadChar();

			int[] first = new int[4];
			bool hex = true;
			for (int i = 0; i < 4; i++)
			{
				first[i] = under.ReadChar();
				int v;
				if (first[i] < 0 || !Utilities.CharNumberValue((char)first[i], out v) || v >= 16) hex = false;
			}
			int pos = 0;
			// the four bytes already read are replayed first
			Func<int> nextbyte = () =>
			{
				if (!hex)
				{
					if (pos < 4) return first[pos++];
					return under.ReadChar();
				}
				int hi = -1, lo = -1;
				while (hi < 0 || lo < 0)
				{
					int c;
					if (pos < 4) c = first[pos++];
					else
					{
						c = under.ReadChar();
						while (c >= 0 && Char.IsWhiteSpace((char)c)) c = under.ReadChar();
					}
					if (c < 0) return -1;
					int v;
					if (!Utilities.CharNumberValue((char)c, out v) || v >= 16) return -1;
					if (hi < 0) hi = v; else lo = v;
				}
				return (hi << 4) | lo;
			};

			ushort r = 55665;
			int peek = -2;
			Func<int> decrypt = () =>
			{
				int cv = nextbyte();
				if (cv < 0) return -1;
				int plain = (byte)(cv ^ (r >> 8));
				r = (ushort)unchecked((cv + r) * 52845 + 22719);
				return plain;
			};
			for (int i = 0; i < 4; i++) decrypt();

			Source so = new Source();
			so.reader = (advance) =>
			{
				if (peek == -2) peek = decrypt();
				int c = peek;
				if (advance && c >= 0) peek = -2;
				return c;
			};
			return new TFile(so);
		}

		public int PeekChar()
		{
			if (src.closed) return -1;
			if (src.reader != null) return src.reader(false);
			if (src.peeked == -2) src.peeked = src.stream.ReadByte();
			return src.peeked;
		}

		public int ReadChar()
		{
			int c = PeekChar();
			if (src.reader == null) src.peeked = -2;
			else src.reader(true);
			return c;
		}

		public bool EOF()
		{
			return PeekChar() < 0;
		}

		/// <summary>
		/// Reading a closed file gives end of file; closing does not close the stream of a file
		/// that an eexec file reads through.
		/// </summary>
		public void Close()
		{
			src.closed = true;
			if (src.stream != null) src.stream.Dispose();
		}

		/// <summary>
		/// An executable file is run token by token; it stays on the execution stack meanwhile, so
		/// currentfile finds it.
		/// </summary>
		public override void Exec(ExecutionContext ps)
		{
			if (Literal)
			{
				ps.PushOp(this);
				return;
			}
			ps.PushExec(this);
			ps.ExecuteTokens(this);
			ps.PopExec();
		}

		public override object Clone()
		{
			TFile t = new TFile(src);
			CopyTo(t);
			return t;
		}

		public override bool Equals(object obj)
		{
			TFile f = obj as TFile;
			return f != null && f.src == src;
		}

		public override int GetHashCode()
		{
			return src.GetHashCode();
		}

		public override string ToString()
		{
			return "-file-";
		}

		public override string TypeString
		{
			get { return "filetype"; }
		}
	}
}
