/*
 * Implements the PostScript font and text operators for the interpreter. Each operator reads
 * operands with PeekOp, acts on the font directory or the graphics state, then pops its operands
 * and pushes any result. findfont returns a font stored by definefont or builds an emulated font
 * dictionary. setfont turns a font dictionary into the FontDecoder held in the graphics state. The
 * show variants, stringwidth, kshow, cshow, charpath and currentfont all read that decoder, so
 * setfont must run before them. scalefont and makefont copy a font with a new FontMatrix,
 * selectfont chains findfont with one of them and setfont, and Register binds every operator to
 * its name.
 */
namespace PSN {
    using DALVEREX.Genamo;
    using System;
    using System.Collections;

    public static class OpFont {
        #region operators

        /// <summary>
        /// key font definefont font: the dictionary is made read-only, stored in FontDirectory
        /// under key, and the same dictionary object replaces both operands as the result.
        /// </summary>
        internal static void definefont(ExecutionContext ps) {
            TAny key = ps.PeekOp(-2);
            TDict fontdict = TDict.Cast(ps.PeekOp(-1));

            fontdict.Access = AccessType.ReadOnly;
            ps.FontDirectory.Put(key, fontdict);

            ps.PopOp(2);
            ps.PushOp(fontdict);
        }

        /// <summary>
        /// Pops the name or string and returns a directory entry stored under that exact operand if
        /// there is one. Otherwise it builds a new global-memory font with FontType 99, an identity
        /// FontMatrix, a TrueTypeName mapped from the font name, and systemdict's StandardEncoding.
        /// </summary>
        public static void findfont(ExecutionContext ps) {
            // FontID obj.  =>  font

            TAny fid = ps.PeekOp(-1);
            TDict newFont = null;

            ps.PopOp(1);

            string fontname;
            if (fid is TName) {
                fontname = ((TName) fid).NameString;
            } else if (fid is TString) {
                fontname = ((TString) fid).ToNetString();
            } else {
                throw new Stop(PostScriptError.typecheck, "findfont wants name or string object for id");
            }

            // A font registered by definefont is returned as it was defined.
            newFont = ps.FontDirectory.TryGet(fid) as TDict;
            // The lookup uses the operand as given, before the name mapping below, so a font
            // registered with definefont takes precedence over the built-in name table.
            if (newFont != null) {
                ps.PushOp(newFont);
                return;
            }

            // Global memory is used here, while scalefont and makefont build their copies in
            // CurrentMemory; the capacity of 10 covers the four entries put below.
            newFont = new TDict(ps.GlobalMemory, 10);

            // An emulated font is marked with the FontType value 99,
            // which no font program defines.
            newFont.Put(new TName("FontType", true), new TInt(99));

            // Positions 0 and 3 hold the diagonal of the a b c d tx ty layout, so with one there
            // and zero elsewhere this is the identity matrix that scalefont and makefont later
            // multiply.
            TArray FMPS = new TArray(ps.GlobalMemory, 6, true);
            FMPS.Put(0, OpMatrix.one);
            FMPS.Put(1, OpMatrix.zero);
            FMPS.Put(2, OpMatrix.zero);
            FMPS.Put(3, OpMatrix.one);
            FMPS.Put(4, OpMatrix.zero);
            FMPS.Put(5, OpMatrix.zero);
            newFont.Put(new TName("FontMatrix", true), FMPS);

            // map the standard PostScript font names onto installed typefaces
            fontname = fontname.Replace('-', ' ').ToUpper();

            // After the hyphen-to-space and upper-case step above, for example "Times-BoldItalic"
            // becomes "TIMES BOLDITALIC", which the chain below turns into a family name with both
            // flags set.
            bool bold = false;
            bool oblique = false;

            // Each branch compares the whole normalised name, so there is no partial matching;
            // style words such as ITALIC, OBLIQUE, DEMI or BOLD only act through the exact names
            // listed.
            if (fontname == "COURIER") { // core14 set
                fontname = "Courier New";
            } else if (fontname == "COURIER BOLD") {
                fontname = "Courier New";
                bold = true;
            } else if (fontname == "COURIER OBLIQUE") {
                fontname = "Courier New";
                oblique = true;
            } else if (fontname == "COURIER BOLDOBLIQUE") {
                fontname = "Courier New";
                bold = true;
                oblique = true;
            } else if (fontname == "TIMES ROMAN") {
                fontname = "Times New Roman";
            } else if (fontname == "TIMES BOLD") {
                fontname = "Times New Roman";
                bold = true;
            } else if (fontname == "TIMES ITALIC") {
                fontname = "Times New Roman";
                oblique = true;
            } else if (fontname == "TIMES BOLDITALIC") {
                fontname = "Times New Roman";
                bold = true;
                oblique = true;
            } else if (fontname == "HELVETICA") {
                fontname = "Arial";
            } else if (fontname == "HELVETICA BOLD") {
                fontname = "Arial";
                bold = true;
            } else if (fontname == "HELVETICA OBLIQUE") {
                fontname = "Arial";
                oblique = true;
            } else if (fontname == "HELVETICA BOLDOBLIQUE") {
                fontname = "Arial";
                bold = true;
                oblique = true;
            } else if (fontname == "SYMBOL") {
                // Symbol and the two dingbat-style names below set neither flag, so they never get
                // a style suffix.
                fontname = "Symbol";
            } else if (fontname == "PALATINO ROMAN") {
                fontname = "Book Antiqua";
            } else if (fontname == "PALATINO BOLD") {
                fontname = "Book Antiqua";
                bold = true;
            } else if (fontname == "PALATINO BOLDITALIC") {
                fontname = "Book Antiqua";
                bold = true;
                oblique = true;
            } else if (fontname == "PALATINO ITALIC") {
                fontname = "Book Antiqua";
                oblique = true;
            } else if (fontname == "HELVETICA NARROW") {
                fontname = "Arial Narrow";
            } else if (fontname == "HELVETICA NARROW BOLD") {
                fontname = "Arial Narrow";
                bold = true;
            } else if (fontname == "HELVETICA NARROW OBLIQUE") {
                fontname = "Arial Narrow";
                oblique = true;
            } else if (fontname == "HELVETICA NARROW BOLDOBLIQUE") {
                fontname = "Arial Narrow";
                bold = true;
                oblique = true;
            } else if (fontname == "BOOKMAN LIGHT") {
                fontname = "Bookman Old Style";
            } else if (fontname == "BOOKMAN DEMI") {
                fontname = "Bookman Old Style";
                bold = true;
            } else if (fontname == "BOOKMAN DEMIITALIC") {
                fontname = "Bookman Old Style";
                bold = true;
                oblique = true;
            } else if (fontname == "BOOKMAN LIGHTITALIC") {
                fontname = "Bookman Old Style";
                oblique = true;
            } else if (fontname == "AVANTGARDE BOOK") {
                fontname = "Century Gothic";
            } else if (fontname == "AVANTGARDE DEMI") {
                fontname = "Century Gothic";
                bold = true;
            } else if (fontname == "AVANTGARDE DEMIOBLIQUE") {
                fontname = "Century Gothic";
                bold = true;
                oblique = true;
            } else if (fontname == "AVANTGARDE BOOKOBLIQUE") {
                fontname = "Century Gothic";
                oblique = true;
            } else if (fontname == "NEWCENTURYSCHLBK ROMAN") {
                fontname = "Century Schoolbook";
            } else if (fontname == "NEWCENTURYSCHLBK BOLD") {
                fontname = "Century Schoolbook";
                bold = true;
            } else if (fontname == "NEWCENTURYSCHLBK BOLDITALIC") {
                fontname = "Century Schoolbook";
                bold = true;
                oblique = true;
            } else if (fontname == "NEWCENTURYSCHLBK ITALIC") {
                fontname = "Century Schoolbook";
                oblique = true;
            } else if (fontname == "ZAPFCHANCERY MEDIUMITALIC") {
                fontname = "Monotype Corsiva";
            } else if (fontname == "ZAPFDINGBATS") {
                fontname = "Monotype Sorts";
            } else {
                // fallback
                fontname = "Arial";
            }

            // The flags become suffixes on the family name, bold before italic, e.g. COURIER
            // BOLDOBLIQUE yields its family followed by ",B,I". An unlisted name such as "Optima"
            // reaches the fallback with both flags false and stays a bare family.
            if (bold) {
                fontname += ",B";
            }

            if (oblique) {
                fontname += ",I";
            }

            // StandardEncoding is fetched by resolving systemdict as an identifier and reading its
            // StandardEncoding entry, then stored in the new font as its Encoding.
            TArray Encoding = ((ps.ResolveIdentifier(new TName("systemdict", true)) as TDict).Get(new TName("StandardEncoding", true)) as TArray);
            // The mapped name, including any ",B" or ",I" suffix, is stored as a name object, e.g.
            // HELVETICA BOLD gives the fallback family's name plus ",B".
            newFont.Put(new TName("TrueTypeName", true), new TName(fontname, true));
            newFont.Put(new TName("Encoding", true), Encoding);

            ps.PushOp(newFont);
        }

        /// <summary>
        /// font setfont -: the decoder is created while the font is still on the stack and the
        /// operand is popped only afterwards, so an exception from CreateDecoder leaves the operand
        /// in place.
        /// </summary>
        public static void setfont(ExecutionContext ps) {
            TDict font = TDict.Cast(ps.PeekOp(-1));
            ps.GraphicState.FontDecoder = FontDecoder.CreateDecoder(font);
            ps.PopOp(1);
        }

        /// <summary>
        /// string show -: each character code goes to BuildChar with true. The loop never moves the
        /// current point itself, so any advance comes from BuildChar. With no decoder set, nothing
        /// is drawn but the string is still popped, and an empty string only pops.
        /// </summary>
        public static void show(ExecutionContext ps) {
            TString targetString = TString.Cast(ps.PeekOp(-1));

            for (int i = 0; i < targetString.Length; i++) {
                int ch = targetString.Get(i);
                if (ps.GraphicState.FontDecoder != null) {
                    ps.GraphicState.FontDecoder.BuildChar(ps, ch, true);
                }
            }

            ps.PopOp(1);
        }

        /// <summary>
        /// Draws each character at the current point, then sets the point to where it was before
        /// that glyph plus the next x y pair from the array. For example, at (100,200) with (ab)
        /// [10 0 12 0], a is drawn at 100,200 and b at 110,200, and the point ends at 122,200.
        /// </summary>
        public static void xyshow(ExecutionContext ps) // string [x0 y0 ... xn-1 yn-1] xyshow -
        {
            TString s = TString.Cast(ps.PeekOp(-2));
            TArray a = TArray.Cast(ps.PeekOp(-1));

            // ip walks the array two numbers per character, independent of i; numbers past 2 x the
            // string length are never read.
            int ip = 0;
            for (int i = 0; i < s.Length; i++) {
                double c1 = TNumber.Cast(a.Get(ip++)).RealValue;
                double c2 = TNumber.Cast(a.Get(ip++)).RealValue;
                int ch = s.Get(i);

                // The point is saved before BuildChar so that MoveTo replaces whatever advance the
                // glyph produced with the explicit displacement.
                Point2d save = ps.GraphicState.CurrentPoint;
                ps.GraphicState.FontDecoder.BuildChar(ps, ch, true);

                ps.GraphicState.MoveTo(save.x + c1, save.y + c2);
            }

            ps.PopOp(2); // pops array and string
        }

        /// <summary>
        /// Same as xyshow but with one number per character, used as the x displacement, while y
        /// stays 0. For example, at (0,0) with (ab) [5 7], b is drawn at 5,0 and the point ends at
        /// 12,0.
        /// </summary>
        public static void xshow(ExecutionContext ps) // string [x0 ... xn-1] xshow -
        {
            TString s = TString.Cast(ps.PeekOp(-2));
            TArray a = TArray.Cast(ps.PeekOp(-1));

            int ip = 0;
            for (int i = 0; i < s.Length; i++) {
                double c1 = TNumber.Cast(a.Get(ip++)).RealValue;
                double c2 = 0;

                int ch = s.Get(i);

                Point2d save = ps.GraphicState.CurrentPoint;
                ps.GraphicState.FontDecoder.BuildChar(ps, ch, true);
                ps.GraphicState.MoveTo(save.x + c1, save.y + c2);
            }

            ps.PopOp(2); // pops array and string
        }

        /// <summary>
        /// Mirror of xshow: one number per character, used as the y displacement, with x fixed at
        /// 0.
        /// </summary>
        public static void yshow(ExecutionContext ps) // string [y0 ... yn-1] yshow -
        {
            TString s = TString.Cast(ps.PeekOp(-2));
            TArray a = TArray.Cast(ps.PeekOp(-1));

            int ip = 0;
            for (int i = 0; i < s.Length; i++) {
                double c1 = 0;
                double c2 = TNumber.Cast(a.Get(ip++)).RealValue;

                int ch = s.Get(i);

                Point2d save = ps.GraphicState.CurrentPoint;
                ps.GraphicState.FontDecoder.BuildChar(ps, ch, true);
                ps.GraphicState.MoveTo(save.x + c1, save.y + c2);
            }

            ps.PopOp(2); // pops array and string
        }

        /// <summary>
        /// proc string cshow -: nothing is drawn here. For each character the code, width and
        /// height are pushed and the procedure runs, so the procedure decides what to do with them.
        /// </summary>
        public static void cshow(ExecutionContext ps) // proc string cshow -
        {
            TArray aa = TArray.Cast(ps.PeekOp(-2));

            // Only an executable array is accepted, checked through its Literal flag before the
            // string is even cast.
            if (aa.Literal) {
                throw new Stop(PostScriptError.invalidaccess, "cshow => invalid procedure (not an executable array)");
            }

            TString ash = TString.Cast(ps.PeekOp(-1));

            // Both operands are popped before the loop, so the procedure sees just the three
            // values pushed for the current character on top of whatever lay below.
            ps.PopOp(2);

            // for each character push its code and its width, then run the procedure
            for (int i = 0; i < ash.Length; i++) {
                char c = ash.Get(i);
                ps.PushOp(new TInt((int) c));

                // Without a current font both metrics are pushed as 0 0 so the procedure still
                // receives three operands.
                if (ps.GraphicState.FontDecoder == null) {
                    ps.PushOp(new TReal(0));
                    ps.PushOp(new TReal(0));
                } else {
                    ps.GraphicState.FontDecoder.CharWidth(ps, (int) c, out double width, out double height);
                    ps.PushOp(new TReal(width));
                    ps.PushOp(new TReal(height));
                }
                aa.Exec(ps);
            }
        }

        // ax ay string ashow -
        internal static void ashow(ExecutionContext ps) {
            // ax ay string ashow: after each glyph, ax ay are pushed and rmoveto runs, so the
            // spacing is added on top of wherever BuildChar left the point. The final PopOp(3)
            // relies on rmoveto consuming the pair pushed for it, leaving the original operands on
            // top.
            double cx = TNumber.Cast(ps.PeekOp(-3)).RealValue;
            double cy = TNumber.Cast(ps.PeekOp(-2)).RealValue;

            TString str = TString.Cast(ps.PeekOp(-1));

            // The offsets are wrapped once and the same objects are pushed on every iteration.
            TNumber cx1 = new TReal(cx);
            TNumber cy1 = new TReal(cy);

            for (int i = 0; i < str.Length; i++) {
                int ch = str.Get(i);
                ps.GraphicState.FontDecoder.BuildChar(ps, ch, true);

                ps.PushOp(cx1);
                ps.PushOp(cy1);
                OpPath.rmoveto(ps);
            }

            ps.PopOp(3);
        }

        // like ashow but only adds the gap after the target char
        internal static void widthshow(ExecutionContext ps) {
            // cx cy char string widthshow -

            double cx = TNumber.Cast(ps.PeekOp(-4)).RealValue;
            // cx cy char string widthshow: for example, 5 0 32 (a b) widthshow adds 5 in x only
            // after the space (code 32), and a and b get no extra shift. Matching compares the
            // integer value of char with each code.
            double cy = TNumber.Cast(ps.PeekOp(-3)).RealValue;
            int targetch = TNumber.Cast(ps.PeekOp(-2)).IntValue;

            TString str = TString.Cast(ps.PeekOp(-1));

            TNumber cx1 = new TReal(cx);
            TNumber cy1 = new TReal(cy);

            for (int i = 0; i < str.Length; i++) {
                int ch = str.Get(i);

                ps.GraphicState.FontDecoder.BuildChar(ps, ch, true);

                if (ch == targetch) {
                    ps.PushOp(cx1);
                    ps.PushOp(cy1);
                    OpPath.rmoveto(ps);
                }
            }

            ps.PopOp(4);
        }

        // cx cy char ax ay string awidthshow -
        // After each character the point moves by ax ay; if the character equals char,
        // it additionally moves by cx cy.
        internal static void awidthshow(ExecutionContext ps) {
            // With 2 0 32 1 0 (a b) awidthshow, the point moves an extra 1 after a, 3 after the
            // space (2 from cx plus 1 from ax), and 1 after b. The cx cy move comes before the ax
            // ay move, but both are relative, so only their sum matters.
            double cx = TNumber.Cast(ps.PeekOp(-6)).RealValue;
            double cy = TNumber.Cast(ps.PeekOp(-5)).RealValue;
            int target = TNumber.Cast(ps.PeekOp(-4)).IntValue;

            double ax = TNumber.Cast(ps.PeekOp(-3)).RealValue;
            double ay = TNumber.Cast(ps.PeekOp(-2)).RealValue;

            TString str = TString.Cast(ps.PeekOp(-1));

            TNumber cx1 = new TReal(cx);
            TNumber cy1 = new TReal(cy);

            TNumber ax1 = new TReal(ax);
            TNumber ay1 = new TReal(ay);

            for (int i = 0; i < str.Length; i++) {
                int ch = str.Get(i);

                ps.GraphicState.FontDecoder.BuildChar(ps, ch, true);

                if (ch == target) {
                    ps.PushOp(cx1);
                    ps.PushOp(cy1);
                    OpPath.rmoveto(ps);
                }

                ps.PushOp(ax1);
                ps.PushOp(ay1);
                OpPath.rmoveto(ps);
            }

            ps.PopOp(6);
        }

        /// <summary>
        /// font scale scalefont font': only the scale is popped, so the old font and a new empty
        /// dictionary sit on the stack for copy. In the dict dict copy form, copy fills the new
        /// dictionary from the old one and leaves it as the single result.
        /// </summary>
        public static void scalefont(ExecutionContext ps) {
            TDict oldFont = TDict.Cast(ps.PeekOp(-2));
            double scale = TNumber.Cast(ps.PeekOp(-1)).RealValue;

            ps.PopOp(1);

            TName fontName = new TName("FontMatrix", true);

            // The capacity equals the old font's entry count, so the copy fits without growing.
            TDict newFont = new TDict(ps.CurrentMemory, oldFont.Hashtable.Count);
            ps.PushOp(newFont);
            OpStack.copy(ps);

            Matrix2d scaleFactor = Matrix2d.CreateScaling(scale);

            // The FontMatrix is pushed temporarily so that ReadMatrix, which reads from the stack,
            // can decode it; popping it again restores the stack to just the new font.
            TArray oldFontMatrix = TArray.Cast(oldFont.Get(fontName));

            ps.PushOp(oldFontMatrix);

            Matrix2d mat = OpMatrix.ReadMatrix(ps, -1);

            ps.PopOp(1);

            // With the identity FontMatrix from findfont and a scale of 12, this gives [12 0 0 12
            // 0 0].
            Matrix2d mat2 = scaleFactor * mat;

            TArray newMat = new TArray(ps.CurrentMemory, 6, true);

            // The six elements are written straight into RawArray as reals, so integer entries in
            // the old matrix become reals too.
            for (int i = 0; i < 6; i++) {
                newMat.RawArray[i] = new TReal(mat2[i]);
            }

            // Replaces the FontMatrix that copy brought over from the old font by writing to the
            // hashtable directly.
            newFont.Hashtable[fontName] = newMat;
        }

        /// <summary>
        /// font matrix makefont font': the matrix operand is decoded and popped first, then the
        /// font is copied into a new dictionary exactly as in scalefont, and only the FontMatrix
        /// entry of that copy is changed.
        /// </summary>
        public static void makefont(ExecutionContext ps) {
            TDict oldFont = TDict.Cast(ps.PeekOp(-2));
            Matrix2d mat = OpMatrix.ReadMatrix(ps, -1);
            ps.PopOp(1);

            TName fontName = new TName("FontMatrix", true);

            TDict newFont = new TDict(ps.CurrentMemory, oldFont.Hashtable.Count);
            ps.PushOp(newFont);
            OpStack.copy(ps);

            // The old matrix is decoded through the same push, ReadMatrix and pop sequence as in
            // scalefont.
            TArray oldFontMatrix = TArray.Cast(oldFont.Get(fontName));

            ps.PushOp(oldFontMatrix);

            Matrix2d mat1 = OpMatrix.ReadMatrix(ps, -1);

            ps.PopOp(1);

            // The font's own matrix comes first and the supplied one after it (FontMatrix x
            // matrix), so for an identity FontMatrix the result equals the supplied matrix, e.g.
            // [10 0 0 20 0 0] makefont gives [10 0 0 20 0 0].
            Matrix2d mat2 = mat1 * mat;

            // The product is stored element by element as reals in a fresh six-element array,
            // which then replaces the copied FontMatrix.
            TArray newMat = new TArray(ps.CurrentMemory, 6, true);

            for (int i = 0; i < 6; i++) {
                newMat.RawArray[i] = new TReal(mat2[i]);
            }

            newFont.Hashtable[fontName] = newMat;
        }

        internal static void currentfont(ExecutionContext ps) {
            // Pushes the dictionary that the decoder installed by setfont exposes as Font; there
            // is no branch for a missing decoder.
            ps.PushOp(ps.GraphicState.FontDecoder.Font);
        }

        // string stringwidth width height
        internal static void stringwidth(ExecutionContext ps) {
            // Sums each character's CharWidth outputs without drawing anything. For example, three
            // characters with advance 0.6 0 each give 1.8 0, and an empty string gives 0 0.
            TString str = TString.Cast(ps.PeekOp(-1));

            double width = 0;
            double height = 0;

            for (int i = 0; i < str.Length; i++)
            {
                int ch = str.Get(i);
                ps.GraphicState.FontDecoder.CharWidth(ps, ch, out double cx, out double cy);
                width = width + cx;
                height = height + cy;
            }

            ps.PopOp(1);
            ps.PushOp(new TReal(width));
            ps.PushOp(new TReal(height));
        }

        // proc string kshow -
        // Between each pair of adjacent characters the procedure is executed with
        // the two character codes on the stack.
        internal static void kshow(ExecutionContext ps) {
            // proc string kshow -: for (abc), a is drawn, then the procedure runs with 97 98, then
            // b is drawn, then it runs with 98 99, then c is drawn. The procedure runs before the
            // second character of each pair is drawn, so it can move the point between them.
            TArray aa = TArray.Cast(ps.PeekOp(-2));

            if (aa.Literal) {
                throw new Stop(PostScriptError.invalidaccess, "kshow => invalid procedure (not an executable array)");
            }

            TString str = TString.Cast(ps.PeekOp(-1));

            // Both operands are popped before the loop, so the procedure sees only the pushed
            // character pair.
            ps.PopOp(2);

            // old is not read on the first iteration, because the procedure only runs from the
            // second character onward, so its initial 0 never reaches the stack.
            int old = 0;

            for (int i = 0; i < str.Length; i++) {
                int ch = str.Get(i);

                if (i != 0) {
                    ps.PushOp(new TInt(old));
                    ps.PushOp(new TInt(ch));

                    aa.Exec(ps);
                }

                ps.GraphicState.FontDecoder.BuildChar(ps, ch, true);
                old = ch;
            }
        }

        // combines findfont, scalefont or makefont, and setfont
        internal static void selectfont(ExecutionContext ps) // key matrix OR key scale
        {
            // The second operand is set aside so that findfont sees the key on top. It is pushed
            // back afterwards, so the stack is font followed by matrix or number, as makefont and
            // scalefont expect.
            TAny o = ps.PeekOp(-1);
            ps.PopOp(1);

            // Rather than calling findfont directly, the name findfont is pushed and run through
            // OpControl.exec.
            ps.PushOp(new TName("findfont", false));

            OpControl.exec(ps);

            ps.PushOp(o);

            // The type of the saved operand selects makefont or scalefont; either result is then
            // installed with setfont, leaving nothing on the stack.
            if (o is TArray) {
                makefont(ps);
                setfont(ps);
                return;
            } else if (o is TNumber) {
                scalefont(ps);
                setfont(ps);
                return;
            }

            throw new Stop(PostScriptError.typecheck, "findfont => unknow second operand needs matrix or number");
        }

        // string bool charpath -
        internal static void charpath(ExecutionContext ps) {
            // Same loop as show, but BuildChar gets false instead of true. The bool operand is
            // cast but does not take part in the loop.
            TString str = TString.Cast(ps.PeekOp(-2));
            TBool stroke = TBool.Cast(ps.PeekOp(-1));

            for (int i = 0; i < str.Length; i++) {
                int ch = str.Get(i);
                ps.GraphicState.FontDecoder.BuildChar(ps, ch, false);
            }

            ps.PopOp(2);
        }

        // NOTE strictly this operator is avaiable only within a charstring procedure in a font def
        internal static void setcachedevice(ExecutionContext ps) {
            // Each of the six top operands is cast to a number before any is popped, so a
            // non-number operand raises an error while all six are still on the stack.
            TNumber wx = TNumber.Cast(ps.PeekOp(-1));
            TNumber wy = TNumber.Cast(ps.PeekOp(-2));
            TNumber llx = TNumber.Cast(ps.PeekOp(-3));
            TNumber lly = TNumber.Cast(ps.PeekOp(-4));
            TNumber urx = TNumber.Cast(ps.PeekOp(-5));
            TNumber ury = TNumber.Cast(ps.PeekOp(-6));

            ps.PopOp(6);
        }

        internal static void setcharwidth(ExecutionContext ps) {
            // Both operands are read as numbers before the two are popped.
            ps.ReadNumber(-1);
            ps.ReadNumber(-2);

            ps.PopOp(2);
        }

        #endregion

        /// <summary>
        /// Binds all twenty operators of this class to their PostScript names; an operator added
        /// above takes effect only once it is registered here.
        /// </summary>
        internal static void Register(Interpreter i) {
            i.RegisterSystemOp("ashow", new OperandDelegate(ashow));
            i.RegisterSystemOp("definefont", new OperandDelegate(definefont));
            i.RegisterSystemOp("findfont", new OperandDelegate(findfont));
            i.RegisterSystemOp("setfont", new OperandDelegate(setfont));
            i.RegisterSystemOp("show", new OperandDelegate(show));
            i.RegisterSystemOp("scalefont", new OperandDelegate(scalefont));
            i.RegisterSystemOp("makefont", new OperandDelegate(makefont));
            i.RegisterSystemOp("currentfont", new OperandDelegate(currentfont));
            i.RegisterSystemOp("widthshow", new OperandDelegate(widthshow));
            i.RegisterSystemOp("awidthshow", new OperandDelegate(awidthshow));
            i.RegisterSystemOp("stringwidth", new OperandDelegate(stringwidth));
            i.RegisterSystemOp("kshow", new OperandDelegate(kshow));
            i.RegisterSystemOp("charpath", new OperandDelegate(charpath));
            i.RegisterSystemOp("setcachedevice", new OperandDelegate(setcachedevice));
            i.RegisterSystemOp("setcharwidth", new OperandDelegate(setcharwidth));

            i.RegisterSystemOp("xyshow", new OperandDelegate(xyshow));
            i.RegisterSystemOp("xshow", new OperandDelegate(xshow));
            i.RegisterSystemOp("yshow", new OperandDelegate(yshow));
            i.RegisterSystemOp("cshow", new OperandDelegate(cshow));
            i.RegisterSystemOp("selectfont", new OperandDelegate(selectfont));
        }
    }
}
