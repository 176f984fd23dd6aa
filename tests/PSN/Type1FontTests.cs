using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PSN;
using Xunit;

namespace Tests.PSN
{
    /// <summary>
    /// A one-glyph Type 1 font, built here with the charstring (4330) and eexec (55665) ciphers.
    /// </summary>
    public class Type1FontTests
    {
        static byte[] Encrypt(byte[] plain, int r)
        {
            var res = new List<byte>();
            foreach (byte p in new byte[4].Concat(plain))
            {
                int c = p ^ (r >> 8);
                res.Add((byte)c);
                r = ((c + r) * 52845 + 22719) & 0xFFFF;
            }
            return res.ToArray();
        }

        // numbers -107..107 are one byte; hsbw 13, rmoveto 21, rlineto 5, closepath 9, endchar 14, callsubr 10, return 11
        static byte[] CharString(params int[] code) { return Encrypt(code.Select(b => (byte)b).ToArray(), 4330); }
        static byte[] Latin1(string s) { return Encoding.GetEncoding(28591).GetBytes(s); }

        static byte[] Font(bool hex)
        {
            byte[] subr = CharString(139 + 40, 139, 5, 11);                                   // 40 0 rlineto return
            byte[] glyph = CharString(139, 139 + 50, 13, 139 + 5, 139, 21, 139, 10,           // 0 50 hsbw 5 0 rmoveto 0 callsubr
                                      139 - 20, 139 + 70, 5, 9, 14);                          // -20 70 rlineto closepath endchar
            var priv = new MemoryStream();
            foreach (var part in new object[] {
                "dup /Private 8 dict dup begin /RD {string currentfile exch readstring pop} executeonly def\n",
                "/Subrs 1 array dup 0 " + subr.Length + " RD ", subr, " put def\n",
                "2 index /CharStrings 1 dict dup begin /A " + glyph.Length + " RD ", glyph, " def end end\n",
                "readonly put noaccess put dup /FontName get exch definefont pop mark currentfile closefile\n" })
            {
                byte[] b = part as byte[] ?? Latin1((string)part);
                priv.Write(b, 0, b.Length);
            }
            byte[] body = Encrypt(priv.ToArray(), 55665);
            if (hex) body = Latin1(string.Concat(body.Select(b => b.ToString("x2"))) + "\n");
            string head = "%!PS-AdobeFont-1.0: T1 001\n10 dict begin /FontName /T1 def /FontType 1 def\n" +
                "/FontMatrix [0.01 0 0 0.01 0 0] def /Encoding 256 array dup 65 /A put def\ncurrentdict end currentfile eexec\n";
            string tail = string.Concat(Enumerable.Repeat(new string('0', 64) + "\n", 8)) + "cleartomark\n" +
                "FontDirectory /T1 get 10 scalefont setfont 100 100 moveto (AA) show currentpoint (A) stringwidth\n" +
                "0 0 moveto 2 0 (AA) ashow currentpoint 0 0 moveto 3 1 65 (AA) widthshow currentpoint\n";
            return Latin1(head).Concat(body).Concat(Latin1(tail)).ToArray();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void EexecFontDrawsItsGlyphsAndAdvances(bool hex)
        {
            var dev = new RecordingDevice();
            var ctx = new ExecutionContext(new Interpreter(dev));
            ctx.DoStream(new MemoryStream(Font(hex)));

            // glyph units are 1/10 point at 10 scalefont: advance 5, outline from x+0.5 to x+4.5, 7 high
            Assert.Equal("110 100 5 0 14 0 16 2", string.Join(" ", ctx.OpStack.Select(t => ((TNumber)t).RealValue.ToString("0.###"))));
            Assert.Equal(6, dev.Fills.Count);
            var second = dev.Fills[1].SubPaths[0].Points;
            Assert.Equal(new[] { 105.5, 109.5, 107.5 }, second.Select(p => System.Math.Round(p.x, 6)).ToArray());
            Assert.Equal(107, second[2].y, 6);
        }
    }
}
