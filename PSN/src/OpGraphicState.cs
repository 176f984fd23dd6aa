/*
 * Implements the PostScript graphics-state operators. Each one reads its operands from the operand
 * stack of the given ExecutionContext and changes or reports fields of ps.GraphicState. Most
 * operators peek and check their operands before popping them, so a Stop thrown on bad input
 * leaves the stack as it was. A color is always stored either as RGB components or as a gray
 * level, and the currentcolorspace tag decides how the current* operators convert it on output.
 * gsave, grestore and grestoreall share GraphicStateStack, and Register binds the operator names
 * to these methods.
 */
using System;

namespace PSN
{
	// PostScript graphic state is saved in ExecutionContext.GraphicState
	// upon gsave, it is copied to ExecutionContext.GraphicStateStack so that upon grestore, it can be restored.
	// All the graphic state ops were grouped here together for convenience.

	internal static class OpGraphicState
	{
		// -
		internal static void gsave (ExecutionContext ps)
		{
			// A snapshot made by gsave gets save level -1, which tells grestore that it may pop
			// this entry.
			GraphicState gs = new GraphicState(ps, ps.Interpreter.Device, -1);
			// The current state is copied into the snapshot, so later changes to ps.GraphicState
			// do not reach the saved entry.
			ps.GraphicState.CopyTo(gs);
			ps.GraphicStateStack.Add(gs);
		}
		// -
		internal static void grestore (ExecutionContext ps){
			// If the stack is empty, grestore does nothing and raises no error.
			if (ps.GraphicStateStack.Count <= 0) return;
			GraphicState gs = ps.GraphicStateStack[ps.GraphicStateStack.Count-1];
			gs.CopyTo(ps.GraphicState);
			// The top entry is always copied back into the current state. Only entries with a
			// negative SaveLevel, such as those made by gsave, are removed; an entry with a level
			// of 0 or more stays on top and is restored again by the next grestore.
			if (gs.SaveLevel < 0) ps.GraphicStateStack.RemoveAt(ps.GraphicStateStack.Count-1);
		}
		// -
		internal static void grestoreall (ExecutionContext ps){
			int size;
			// The loop runs grestore until the stack size stops changing. It therefore ends when
			// the stack is empty or when the top entry has a nonnegative SaveLevel, and the state
			// is left as that entry held it.
			do{
				size = ps.GraphicStateStack.Count;
				grestore(ps);
			}while(size != ps.GraphicStateStack.Count);
		}
		// num    
		internal static void setflat (ExecutionContext ps)
		{
			double num = TNumber.Cast(ps.PeekOp(-1)).RealValue;
			// Out-of-range values are clamped rather than rejected: 0 becomes 0.2 and 250 becomes
			// 100.
			if (num < 0.2) num = 0.2;
			if (num > 100) num = 100;
			ps.GraphicState.flat = num;
			ps.PopOp(1);
		}
		internal static void currentflat (ExecutionContext ps)
		{
			ps.PushOp(new TReal(ps.GraphicState.flat));
		}
		// width     
		internal static void setlinewidth (ExecutionContext ps)
		{
			// PLRM: number of 0 is implementation defined, no error
			// GHOSTVIEW: The parameter is forced to be positive
			
			double lw = TNumber.Cast(ps.PeekOp(-1)).RealValue;
			// A negative width is taken as its magnitude, so -3 gives a width of 3.
			lw = Math.Abs(lw);
			ps.GraphicState.linewidth = lw;
			ps.PopOp(1);
		}
		// gray     
		internal static void setgray (ExecutionContext ps)
		{
			double gray = TNumber.Cast(ps.PeekOp(-1)).RealValue;
			// Values outside 0..1 are clamped, so 1.5 stores 1 and -0.2 stores 0.
			if (gray < 0) gray = 0;
			if (gray > 1) gray = 1;

			ps.GraphicState.currentcolorspace = ColorSpace.DeviceGray;
			ps.GraphicState.currentgray = gray;
			ps.PopOp(1);
		}
		// red green blue     
		internal static void setrgbcolor (ExecutionContext ps)
		{
			double red = TNumber.Cast(ps.PeekOp(-3)).RealValue;
			double green = TNumber.Cast(ps.PeekOp(-2)).RealValue;
			double blue = TNumber.Cast(ps.PeekOp(-1)).RealValue;

			// Each component is clamped to 0..1 on its own: 0.5 1.7 -1 stores 0.5 1 0.
			if (red < 0) red = 0;
			if (red > 1) red = 1;
			if (green < 0) green = 0;
			if (green > 1) green = 1;
			if (blue < 0) blue = 0;
			if (blue > 1) blue = 1;

			ps.GraphicState.currentcolorspace = ColorSpace.DeviceRGB;
			ps.GraphicState.currentred = red;
			ps.GraphicState.currentgreen = green;
			ps.GraphicState.currentblue = blue;
			ps.PopOp(3);
		}
		// h s b
		internal static void sethsbcolor (ExecutionContext ps)
		{
			double h = TNumber.Cast(ps.PeekOp(-3)).RealValue;
			double s = TNumber.Cast(ps.PeekOp(-2)).RealValue;
			double f = TNumber.Cast(ps.PeekOp(-1)).RealValue;

			double r,g,b;
			// No clamping is done here. The result is stored as RGB and the space is tagged
			// DeviceRGB, so currentcolorspace reports DeviceRGB after sethsbcolor.
			ConvertColor.HSB2RGB(h,s,f,out r,out g, out b);

			ps.GraphicState.currentcolorspace = ColorSpace.DeviceRGB;
			ps.GraphicState.currentred = r;
			ps.GraphicState.currentgreen = g;
			ps.GraphicState.currentblue = b;
			ps.PopOp(3);
		}
		// -     
		internal static void initgraphics (ExecutionContext ps)
		{
			// The matrix and path are reset first. Each setter below pops its own operand, so
			// every push is paired with a call and the operand stack ends at its starting depth.
			OpMatrix.initmatrix(ps);
			OpPath.newpath(ps);
			
			// The defaults are black (gray 0), width 1, cap 0, join 0 and miter limit 10.
			ps.PushOp(new TReal(0));
			OpGraphicState.setgray(ps);
			
			ps.PushOp(new TReal(1));
			OpGraphicState.setlinewidth(ps);

			ps.PushOp(new TInt(0));
			OpGraphicState.setlinecap(ps);

			ps.PushOp(new TInt(0));
			OpGraphicState.setlinejoin(ps);

			ps.PushOp(new TReal(10));
			OpGraphicState.setmiterlimit(ps);
		}
		// int     
		internal static void setlinecap (ExecutionContext ps)
		{
			int lc = ps.ReadInt(-1);
			// Only 0, 1 and 2 are accepted; 3 or -1 raise rangecheck.
			if (lc < 0 || lc > 2){
				throw new Stop(PostScriptError.rangecheck, "setlinecap => invalid linecap:" + lc);
			}
			ps.GraphicState.linecap = lc;
			ps.PopOp(1);
		}
		// int     
		internal static void setlinejoin (ExecutionContext ps)
		{
			int lj = ps.ReadInt(-1);
			// As with linecap, only 0..2 is accepted.
			if (lj < 0 || lj > 2){
				throw new Stop(PostScriptError.rangecheck, "setlinejoin => invalid linejoin:"
					               + lj);
			}
			ps.GraphicState.linejoin = lj;
			ps.PopOp(1);
		}
		// num     
		internal static void setmiterlimit (ExecutionContext ps)
		{
			// From PLRM: If the new miterlimit value is less than 1, 
			// setmiterlimit aborts with rangecheck
			double m = TNumber.Cast(ps.PeekOp(-1)).RealValue;
			// The threshold sits just below 1, so a computed value such as 0.99999999999999 still
			// passes, while 0.5 raises rangecheck.
			if (m < 0.9999999999999) {
				throw new Stop(PostScriptError.rangecheck, 
					"setmiterlimit => miterlimit must be >= 1.0");
			}
			ps.GraphicState.miterlimit = m;
			ps.PopOp(1);
		}
		// array offset     
		internal static void setdash (ExecutionContext ps)
		{
			TArray arr = TArray.Cast(ps.PeekOp(-2));
			int dn = arr.Length;
			double pt = 0;
			// Every element must be a number and must not be negative; the first bad element stops
			// the loop with rangecheck.
			for (int i = 0; i < dn; i++){
				TNumber n = arr.Get(i) as TNumber;
				if (n == null) {
					throw new Stop(PostScriptError.rangecheck, 
						"setdash => dash array must contain numbers only");
				}
				if (n.RealValue < 0) {
					throw new Stop(PostScriptError.rangecheck, "setdash => negative dash length");
				}
				pt += n.RealValue;
			}
			// An empty array is allowed and adds nothing, but a nonempty array whose lengths total
			// almost zero is rejected: [0 0] fails and [3 0] passes with a total of 3.
			if (pt < 0.00000001 && arr.Length > 0) {
				throw new Stop(PostScriptError.rangecheck, 
					"setdash => dashpattern has zero length");
			}
			// The offset is read only after the array has passed its checks, so a bad array raises
			// its error before the offset's type is looked at.
			double doffset = TNumber.Cast(ps.PeekOp(-1)).RealValue;
			// The array object itself is stored, and currentdash hands out clones of it.
			ps.GraphicState.dashpattern = arr;
			ps.GraphicState.dashoffset = doffset;
			ps.PopOp(2);
		}
		// -     
		internal static void currentlinewidth (ExecutionContext ps)
		{
			ps.PushOp(new TReal(ps.GraphicState.linewidth));
		}
		// -     
		internal static void currentlinejoin (ExecutionContext ps)
		{
			ps.PushOp(new TInt(ps.GraphicState.linejoin));
		}
		// -     
		internal static void currentmiterlimit (ExecutionContext ps)
		{
			ps.PushOp(new TReal(ps.GraphicState.miterlimit));
		}
		// c m y k
		internal static void setcmykcolor (ExecutionContext ps)
		{
			double c = TNumber.Cast(ps.PeekOp(-4)).RealValue;
			double m = TNumber.Cast(ps.PeekOp(-3)).RealValue;
			double y = TNumber.Cast(ps.PeekOp(-2)).RealValue;
			double k = TNumber.Cast(ps.PeekOp(-1)).RealValue;

			// The space is tagged DeviceCMYK, but only the RGB converted from c m y k is kept.
			// Inputs are not clamped.
			ps.GraphicState.currentcolorspace = ColorSpace.DeviceCMYK;

			ConvertColor.CMYK2RGB(c, m, y, k, out ps.GraphicState.currentred, out ps.GraphicState.currentgreen, out ps.GraphicState.currentblue);
			ps.PopOp(4);
		}
		// - currentdash array offset
		internal static void currentdash (ExecutionContext ps)
		{
			// clone ensures there will be no sideeffects
			ps.PushOp((TArray)ps.GraphicState.dashpattern.Clone());

			// The offset is pushed above the cloned array, matching the "array offset" result
			// order.
			ps.PushOp(new TReal(ps.GraphicState.dashoffset));
		}
		// - gray
		internal static void currentgray (ExecutionContext ps)
		{
			// check in what colorspace we are
			// if there is rgb or cmyk convert them back to gray

			ColorSpace cs = ps.GraphicState.currentcolorspace;

			// A DeviceGray state returns the stored gray level unchanged. RGB and CMYK states both
			// hold RGB fields, so one RGB2Gray conversion serves both.
			if (cs == ColorSpace.DeviceGray){
				ps.PushOp(new TReal(ps.GraphicState.currentgray));
			} else if (cs == ColorSpace.DeviceRGB || cs == ColorSpace.DeviceCMYK) {
				double gray;
				ConvertColor.RGB2Gray(ps.GraphicState.currentred, ps.GraphicState.currentgreen, 
					ps.GraphicState.currentblue, out gray);
				ps.PushOp(new TReal(gray));
			} else {
				// This throws a plain System.Exception rather than a Stop.
				throw new System.Exception("unknow colorspace in currentgray");
			}

		}
		// - c m y k
		internal static void currentcmykcolor (ExecutionContext ps)
		{
			ColorSpace cs = ps.GraphicState.currentcolorspace;

			double gray,r,g,b;
			// A gray level g is passed as the RGB triple g g g, so both branches share the
			// RGB2CMYK path.
			if (cs == ColorSpace.DeviceGray){
				ConvertColor.RGB2CMYK(
					ps.GraphicState.currentgray,
					ps.GraphicState.currentgray,
					ps.GraphicState.currentgray, out gray,out r,out g,out b);
			} else if (cs == ColorSpace.DeviceCMYK || cs == ColorSpace.DeviceRGB) {
				ConvertColor.RGB2CMYK(
					ps.GraphicState.currentred,
					ps.GraphicState.currentgreen,
					ps.GraphicState.currentblue, out gray,out r,out g,out b);
			} else {
				throw new System.Exception("unknow colorspace in currentcmykcolor");
			}

			// The four outputs of RGB2CMYK are pushed in the order they are returned, so the last
			// one ends up on top.
			ps.PushOp(new TReal(gray));
			ps.PushOp(new TReal(r));
			ps.PushOp(new TReal(g));
			ps.PushOp(new TReal(b));

		}
		// name or [/DeviceRGB] or [/DeviceCMYK] or [/DeviceGray] setcolorspace -
		internal static void setcolorspace (ExecutionContext ps)
		{
			TName name;
			// The operand is either a bare name or an array whose first element is a name; any
			// further array elements are ignored.
			if (ps.PeekOp(-1) is TArray){
				TArray t = TArray.Cast(ps.PeekOp(-1));
				// An empty array raises rangecheck before any name cast.
				if (t.RawArray.Length<1) throw new Stop(PostScriptError.rangecheck, 
					"Empty array sent to 'setcolorspace'");
				name = TName.Cast(t.RawArray[0]);
			}else{
				name = TName.Cast(ps.PeekOp(-1));
			}

			// Only the colorspace tag changes; the stored color values stay as they were until
			// setcolor or another set*color call.
			switch(name.NameString) {
				case "DeviceRGB":
					ps.GraphicState.currentcolorspace = ColorSpace.DeviceRGB;
					break;
				case "DeviceCMYK":
					ps.GraphicState.currentcolorspace = ColorSpace.DeviceCMYK;
					break;
				case "DeviceGray":
					ps.GraphicState.currentcolorspace = ColorSpace.DeviceGray;
					break;
				default:
					// Unsupported spaces such as /Pattern raise invalidaccess, and the operand
					// stays on the stack.
					throw new Stop(PostScriptError.invalidaccess, "Unsupported colorspace " +
						"in 'setcolorspace' operand: " + name.NameString); 
			}
			ps.PopOp(1);
		}
		// comp1 comp2 ... compn setcolor -
		internal static void setcolor (ExecutionContext ps)
		{
			// The number of operands consumed follows the current space: 3 for RGB, 1 for gray and
			// 4 for CMYK. Values are stored without clamping.
			switch(ps.GraphicState.currentcolorspace){
				case ColorSpace.DeviceRGB:
					ps.GraphicState.currentblue = TNumber.Cast(ps.PeekOp(-1)).RealValue;
					ps.GraphicState.currentgreen = TNumber.Cast(ps.PeekOp(-2)).RealValue;
					ps.GraphicState.currentred = TNumber.Cast(ps.PeekOp(-3)).RealValue;
					ps.PopOp(3);
					break;
				case ColorSpace.DeviceGray:
					ps.GraphicState.currentgray = TNumber.Cast(ps.PeekOp(-1)).RealValue;
					ps.PopOp(1);
					break;
				case ColorSpace.DeviceCMYK:
					// The four operands are passed to CMYK2RGB in stack order, deepest first, so
					// the operand on top goes in as the last argument.
					double y = TNumber.Cast(ps.PeekOp(-1)).RealValue;          
					double m = TNumber.Cast(ps.PeekOp(-2)).RealValue; 
					double c = TNumber.Cast(ps.PeekOp(-3)).RealValue;       
					ConvertColor.CMYK2RGB(TNumber.Cast(ps.PeekOp(-4)).RealValue,c,m,y, out ps.GraphicState.currentred,
						out ps.GraphicState.currentgreen, out ps.GraphicState.currentblue);
					ps.PopOp(4);
					break;
				default:
					throw new Stop(PostScriptError.invalidaccess, "Unknow colorspace set in " +
						"graphic state (setcolor operand)");
			}
		}
		// - currentcolorspace array
		internal static void currentcolorspace (ExecutionContext ps)
		{
			string s = null;
			switch(ps.GraphicState.currentcolorspace){
				case ColorSpace.DeviceRGB:
					s = "DeviceRGB";
					break;
				case ColorSpace.DeviceCMYK:
					s = "DeviceCMYK";
					break;
				case ColorSpace.DeviceGray:
					s = "DeviceGray";
					break;
				default:
					throw new System.Exception("unknown color space in currentcolorspace");
			}
			// The result is a one-element array holding a literal name; for DeviceRGB it is
			// [/DeviceRGB].
			TArray t = new TArray(ps.CurrentMemory, 1, true);
			t.RawArray[0] = new TName(s,true);
			ps.PushOp(t);
		}
		// - r g b
		internal static void currentrgbcolor (ExecutionContext ps)
		{
			ColorSpace cs = ps.GraphicState.currentcolorspace;


			// setcmykcolor and setcolor already stored converted RGB for CMYK, so the CMYK and RGB
			// spaces share this branch.
			if (cs == ColorSpace.DeviceCMYK || cs == ColorSpace.DeviceRGB){
				ps.PushOp(new TReal(ps.GraphicState.currentred));
				ps.PushOp(new TReal(ps.GraphicState.currentgreen));
				ps.PushOp(new TReal(ps.GraphicState.currentblue));
			} else if (cs == ColorSpace.DeviceGray) {
				// A gray level g comes back as the triple g g g.
				double g = ps.GraphicState.currentgray;
				ps.PushOp(new TReal(g));
				ps.PushOp(new TReal(g));
				ps.PushOp(new TReal(g));
			} else {
				throw new System.Exception("Unknow colorspace in currentrgbcolor");
			}

		}
		// - h, s, b
		internal static void currenthsbcolor (ExecutionContext ps)
		{
			// The RGB values are pushed first as three TReal objects. The casts below depend on
			// currentrgbcolor pushing TReal.
			OpGraphicState.currentrgbcolor(ps);

			TReal b = ((TReal)ps.PeekOp(-3));
			TReal m = ((TReal)ps.PeekOp(-2));
			TReal y = ((TReal)ps.PeekOp(-1));

			double h, s, f;
			// The HSB result is written into the same three reals in place, so the stack ends with
			// h s b and no extra pushes or pops.
			ConvertColor.RGB2HSB(b.RealValue, m.RealValue, y.RealValue, out h, out s, out f);

			b.RealValue = h;
			m.RealValue = s;
			y.RealValue = f;
		}
		// - int
		internal static void currentlinecap (ExecutionContext ps)
		{
			ps.PushOp(new TInt(ps.GraphicState.linecap));
		}
		// proc     				settransfer	-
		internal static void settransfer(ExecutionContext ps)
		{
			TArray func = TArray.Cast(ps.PeekOp(-1));
			// Only an executable array (a procedure) is accepted; a literal array raises
			// invalidaccess.
			if (func.Literal) {
				throw new Stop(PostScriptError.invalidaccess, "settransfer => procedure expected");
			}
			// A clone is stored, so later changes to the caller's array do not affect the graphic
			// state.
			ps.GraphicState.currenttransfer=func.Clone() as TArray;
			ps.PopOp(1);
		}
		// -						currenttransfer	proc
		internal static void currenttransfer(ExecutionContext ps)
		{
			// A clone is pushed so that the stored procedure cannot be changed through the stack.
			ps.PushOp(ps.GraphicState.currenttransfer.Clone() as TAny);
		}

		// setblackgeneration	proc	-
		internal static void setblackgeneration(ExecutionContext ps)
		{
			// This checks that the operand is a procedure and then pops it; nothing is stored.
			TArray proc = TArray.Cast(ps.PeekOp(-1));
			if (proc.Literal) {
				throw new Stop(PostScriptError.invalidaccess, "setblackgeneration => procedure expected");
			}
			ps.PopOp(1);
		}
		// -				currentblackgeneration	proc
		internal static void currentblackgeneration(ExecutionContext ps)
		{
			// The new array has length 0 and is not literal, so the result is an empty procedure
			// {}.
			ps.PushOp(new TArray(ps.CurrentMemory, 0, false));
		}
		// -				currentundercolorremoval	proc
		internal static void currentundercolorremoval(ExecutionContext ps)
		{
			ps.PushOp(new TArray(ps.CurrentMemory, 0, false));
		}
		// -				currentcolortransfer	proc_red proc_green proc_blue proc_gray
		internal static void currentcolortransfer(ExecutionContext ps)
		{
			// Four empty procedures are pushed in the order red, green, blue, gray.
			ps.PushOp(new TArray(ps.CurrentMemory, 0, false));
			ps.PushOp(new TArray(ps.CurrentMemory, 0, false));
			ps.PushOp(new TArray(ps.CurrentMemory, 0, false));
			ps.PushOp(new TArray(ps.CurrentMemory, 0, false));
		}
		// -						currentsystemparams
		internal static void currentsystemparams(ExecutionContext ps)
		{
			// The dictionary holds a single entry, keyed by a string rather than a name.
			TDict d = new TDict(ps.CurrentMemory, 5);
			d.Put(new TString(ps.CurrentMemory, "MaxPatternCache".ToCharArray(), true), new TInt(1000));
			ps.PushOp(d);
		}
		// param dict				setuserparams	-
		internal static void setuserparams(ExecutionContext ps)
		{
			// The cast only checks that the operand is a dictionary before it is popped; its
			// entries are not applied.
			TDict dict = TDict.Cast(ps.PeekOp(-1));
			ps.PopOp(1);
		}
		// bool setoverprint -
		internal static void setoverprint(ExecutionContext ps){
			// The operand is popped without a type check.
			ps.PopOp(1);
		}
		// freq angle proc    setscreen  
		// 
		// setscreen sets a spot function
		// frequency in cycles per inch
		// angle in degrees
		// proc is that spot function
		// 
		// Remark: What is the spot function? The beam scanning in the halftone cell
		// 
		internal static void setscreen(ExecutionContext ps)
		{
			// The stack order is freq angle proc, so the procedure is read from the top and the
			// frequency from the deepest slot.
			TArray proc = ps.ReadProcedure(-1);
			double angle = ps.ReadNumber(-2);
			double freq = ps.ReadNumber(-3);

			ps.GraphicState.spotfunction = proc;
			ps.GraphicState.screenangle = angle;
			ps.GraphicState.screenfrequency = freq;

			// The values are stored and popped before the trial run. If the procedure raises an
			// error, the new screen is already in place.
			ps.PopOp(3);

			// Test the function to see if a stackunderflow happen
			// Test with a plate at coorindate (0,0) to see if it works
			int currOp = ps.OpStack.Count;
			// The procedure is run once with the coordinates 0 0. Anything it leaves above the
			// recorded depth is then popped, so the stack ends where it stood after the operands
			// were removed.
			ps.PushOp(new TReal(0));
			ps.PushOp(new TReal(0));
			proc.Exec(ps);
			while (ps.OpStack.Count > currOp) ps.PopOp(1);
			
		}
		// -   currentscreen freq angle proc
		internal static void currentscreen (ExecutionContext ps)
		{
			ps.PushOp(new TReal(ps.GraphicState.screenfrequency));
			ps.PushOp(new TReal(ps.GraphicState.screenangle));
			// The spot procedure is pushed as a clone, leaving the stored one unshared.
			ps.PushOpClone(ps.GraphicState.spotfunction);
		}
		// -   currenthalftone dict
		// returns a type 1 halftone dictionary built from the screen values of the graphic state
		internal static void currenthalftone(ExecutionContext ps)
		{
			TDict d = new TDict(ps.CurrentMemory, 4);
			d.Put(new TName("Angle",true), new TReal(ps.GraphicState.screenangle));

			d.Put(new TName("HalftoneType",true), new TInt(1));

			// This stores the spot procedure object itself, not a clone.
			d.Put(new TName("SpotFunction",true), ps.GraphicState.spotfunction);
			d.Put(new TName("Frequency",true), new TReal(8.99943829));

			ps.PushOp(d);
		}

		// - currentstrokeadjust bool
		internal static void currentstrokeadjust(ExecutionContext ps)
		{
			ps.PushOp(new TBool(ps.GraphicState.strokeadjust));
		}
		// bool      setstrokeadjust -
		internal static void setstrokeadjust(ExecutionContext ps)
		{
			// The cast runs before the pop, so a non-boolean operand raises typecheck and stays on
			// the stack.
			TBool strokeadjust = TBool.Cast(ps.PeekOp(-1));

			ps.PopOp(1);

			ps.GraphicState.strokeadjust = strokeadjust.Value;

		}

		public static void Register(Interpreter i)
		{
			// Each call binds a PostScript operator name to one of the methods above on the given
			// interpreter.
			i.RegisterSystemOp("gsave", OpGraphicState.gsave);

			i.RegisterSystemOp("grestore", OpGraphicState.grestore);

			i.RegisterSystemOp("grestoreall", OpGraphicState.grestoreall);

			i.RegisterSystemOp("setflat", OpGraphicState.setflat);

			i.RegisterSystemOp("currentflat", OpGraphicState.currentflat);

			i.RegisterSystemOp("setlinewidth", OpGraphicState.setlinewidth);

			i.RegisterSystemOp("initgraphics", OpGraphicState.initgraphics);



			i.RegisterSystemOp("setgray", OpGraphicState.setgray);
			i.RegisterSystemOp("setrgbcolor", OpGraphicState.setrgbcolor);

			i.RegisterSystemOp("setlinecap", OpGraphicState.setlinecap);
			i.RegisterSystemOp("setlinejoin", OpGraphicState.setlinejoin);

			i.RegisterSystemOp("setmiterlimit", OpGraphicState.setmiterlimit);

			i.RegisterSystemOp("setdash", OpGraphicState.setdash);

			i.RegisterSystemOp("currentlinewidth", OpGraphicState.currentlinewidth);

			i.RegisterSystemOp("currentlinejoin", OpGraphicState.currentlinejoin);

			i.RegisterSystemOp("currentmiterlimit", OpGraphicState.currentmiterlimit);
			i.RegisterSystemOp("currentcmykcolor", OpGraphicState.currentcmykcolor);

			i.RegisterSystemOp("currentcolorspace", OpGraphicState.currentcolorspace);
			i.RegisterSystemOp("setcolorspace", OpGraphicState.setcolorspace);

			i.RegisterSystemOp("setcolor", OpGraphicState.setcolor);

			i.RegisterSystemOp("currentrgbcolor", OpGraphicState.currentrgbcolor);

			i.RegisterSystemOp("sethsbcolor", OpGraphicState.sethsbcolor);

			i.RegisterSystemOp("currentdash", OpGraphicState.currentdash);

			i.RegisterSystemOp("currentgray", OpGraphicState.currentgray);

			i.RegisterSystemOp("currentrgbcolor", OpGraphicState.currentrgbcolor);

			i.RegisterSystemOp("currenthsbcolor", OpGraphicState.currenthsbcolor);

			i.RegisterSystemOp("currentlinecap", OpGraphicState.currentlinecap);

			i.RegisterSystemOp("settransfer", OpGraphicState.settransfer);

			i.RegisterSystemOp("currenttransfer", OpGraphicState.currenttransfer);

			i.RegisterSystemOp("currentscreen", OpGraphicState.currentscreen);
			i.RegisterSystemOp("setscreen", OpGraphicState.setscreen);

			i.RegisterSystemOp("setblackgeneration", OpGraphicState.setblackgeneration);

			i.RegisterSystemOp("currentblackgeneration", OpGraphicState.currentblackgeneration);

			i.RegisterSystemOp("currentundercolorremoval", OpGraphicState.currentundercolorremoval);

			i.RegisterSystemOp("setoverprint", OpGraphicState.setoverprint);

			i.RegisterSystemOp("currentcolortransfer", OpGraphicState.currentcolortransfer);
			i.RegisterSystemOp("currentsystemparams", OpGraphicState.currentsystemparams);

			i.RegisterSystemOp("setuserparams", OpGraphicState.setuserparams);

			i.RegisterSystemOp("currenthalftone", OpGraphicState.currenthalftone);

			i.RegisterSystemOp("setcmykcolor", OpGraphicState.setcmykcolor);
			i.RegisterSystemOp("setstrokeadjust", OpGraphicState.setstrokeadjust);
			i.RegisterSystemOp("currentstrokeadjust", OpGraphicState.currentstrokeadjust);
		}
	}

}
