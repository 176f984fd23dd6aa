using System;
namespace PSN
{
	/// <summary>
	/// Arithmetic operators. Each one reads its operands with PeekOp and pops them only after every
	/// check has passed, so a thrown Stop leaves the operand stack as the program left it.
	/// </summary>
	internal static class OpMath
	{
		// int1 int2 add sum
		// int1 real2 add sum
		// real1 int2 add sum
		// real1 real2 add sum
		private static void add(ExecutionContext ps)
		{
			TNumber n1 = TNumber.Cast(ps.PeekOp(-2));
			TNumber n2 = TNumber.Cast(ps.PeekOp(-1));

			TAny sum;
			// Any real operand makes the result real, so 1 2.5 add gives 3.5. Two integers give an
			// integer, unless the sum leaves the integer range. sub and mul follow the same rule.
			if (n1.IsReal() || n2.IsReal() || (long)n1.IntValue + n2.IntValue != n1.IntValue + n2.IntValue){
				sum = new TReal(n1.RealValue + n2.RealValue);
			}else{
				sum = new TInt(n1.IntValue + n2.IntValue);
			}

			ps.PopOp(2);
			ps.PushOp(sum);
		}
		// int1 int2 sub difference
		//        int1 real2 sub difference
		//        real1 int2 sub difference
		//        real1 real2 sub difference
		private static void sub(ExecutionContext ps)
		{
			TNumber n1 = TNumber.Cast(ps.PeekOp(-2));
			TNumber n2 = TNumber.Cast(ps.PeekOp(-1));

			TAny diff;
			if (n1.IsReal() || n2.IsReal() || (long)n1.IntValue - n2.IntValue != n1.IntValue - n2.IntValue){
				diff = new TReal(n1.RealValue - n2.RealValue);
			}else{
				diff = new TInt(n1.IntValue - n2.IntValue);
			}

			ps.PopOp(2);
			ps.PushOp(diff);
		}
		// int1 int2                      mul product
		//       int1 real2                      mul product
		//       real1 int2                      mul product
		//       real1 real2                      mul product
		private static void mul(ExecutionContext ps)
		{
			TNumber n1 = TNumber.Cast(ps.PeekOp(-2));
			TNumber n2 = TNumber.Cast(ps.PeekOp(-1));

			TAny prod;
			if (n1.IsReal() || n2.IsReal() || (long)n1.IntValue * n2.IntValue != n1.IntValue * n2.IntValue){
				prod= new TReal(n1.RealValue * n2.RealValue);
			}else{
				prod= new TInt(n1.IntValue * n2.IntValue);
			}

			ps.PopOp(2);
			ps.PushOp(prod);
		}
		// int1|real1 int2|real2 div real3
		private static void div(ExecutionContext ps)
		{
			TNumber t1 = TNumber.Cast(ps.PeekOp(-2));
			TNumber t2 = TNumber.Cast(ps.PeekOp(-1));

			TAny q;
			double n1,n2;
			n1 = t1.RealValue;
			n2 = t2.RealValue;
			// Only a divisor whose magnitude is below 1e-46 counts as zero. So 1 1e-50 div raises
			// undefinedresult, while 1 1e-40 div divides.
			if (IsZero(n2)){
				throw new Stop(PostScriptError.undefinedresult, "div => division by zero");
			}
			// The quotient is always real, even for two integers: 4 2 div gives 2.0 and 7 2 div
			// gives 3.5.
			q = new TReal(n1 / n2);

			ps.PopOp(2);
			ps.PushOp(q);
		}
		private static void sqrt(ExecutionContext ps)
		{
			double num = TNumber.Cast(ps.PeekOp(-1)).RealValue;
			if (num < 0){
				throw new Stop(PostScriptError.rangecheck, "sqrt => root of negative number");
			}
			num = Math.Sqrt(num);
			ps.PopOp(1);
			ps.PushOp(new TReal(num));
		}
		private static void sin(ExecutionContext ps)
		{
			// The operand is in degrees, so 30 sin gives 0.5 within rounding.
			double a = Math.Sin(DegToRad(TNumber.Cast(ps.PeekOp(-1)).RealValue));
			ps.PopOp(1);
			ps.PushOp(new TReal(a));
		}
		private static void cos(ExecutionContext ps)
		{
			double a = Math.Cos(DegToRad(TNumber.Cast(ps.PeekOp(-1)).RealValue));
			ps.PopOp(1);
			ps.PushOp(new TReal(a));
		}
		// num num atan deg
		private static void atan(ExecutionContext ps)
		{
			double num = TNumber.Cast(ps.PeekOp(-2)).RealValue;
			double den = TNumber.Cast(ps.PeekOp(-1)).RealValue;
			// Only the pair 0 0 has no angle. A zero in just one of them is allowed, so 1 0 atan
			// gives 90.
			if (IsZero(num) && IsZero(den)){
				throw new Stop(PostScriptError.undefinedresult, 
					"atan => both numerator and denominator is zero");
			}

			double a = RadToDeg(Math.Atan2(num,den));
			// Atan2 answers in -180..180. Negative angles are shifted so the result lies in
			// 0..360, e.g. num -1 and den 1 give -45 and then 315.
			if(a < 0){
				a = a + 360;
			}
			ps.PopOp(2);
			ps.PushOp(new TReal(a));
		}
		// int1 int2 idiv int3
		private static void idiv(ExecutionContext ps)
		{
			int num = ps.ReadInt(-2);
			int den = ps.ReadInt(-1);
			if (den == 0){
				throw new Stop(PostScriptError.undefinedresult, "idiv => division by zero");
			}

			ps.PopOp(2);
			// C# integer division truncates toward zero, so -7 2 idiv gives -3.
			ps.PushOp(new TInt(num / den));
		}
		// int1 int2 mod int3
		private static void mod(ExecutionContext ps)
		{
			int num = ps.ReadInt(-2);
			int den = ps.ReadInt(-1);
			if (den == 0){
				throw new Stop(PostScriptError.undefinedresult, "mod => modulus with zero");
			}
			ps.PopOp(2);
			// The remainder takes the sign of the dividend: -7 3 mod gives -1, and 7 -3 mod gives
			// 1.
			ps.PushOp(new TInt(num % den));
		}
		// num1 abs num2
		private static void abs(ExecutionContext ps)
		{
			TNumber t = TNumber.Cast(ps.PeekOp(-1));
			TAny abs;
			if (t.IsReal() || t.IntValue == int.MinValue){
				abs = new TReal(Math.Abs(t.RealValue));
			}else{
				abs = new TInt(Math.Abs(t.IntValue));
			}
			ps.PopOp(1);
			ps.PushOp(abs);
		}
		// num1 neg num2
		private static void neg(ExecutionContext ps)
		{
			TNumber t = TNumber.Cast(ps.PeekOp(-1));
			TAny neg;
			if (t.IsReal() || t.IntValue == int.MinValue){
				neg = new TReal(-t.RealValue);
			}else{
				neg = new TInt(-t.IntValue);
			}
			ps.PopOp(1);
			ps.PushOp(neg);
		}
		// num1 floor num2
		private static void floor(ExecutionContext ps)
		{
			TNumber t = TNumber.Cast(ps.PeekOp(-1));
			TAny fl;
			if (t.IsReal()){
				fl = new TReal(Math.Floor(t.RealValue));
			}else{
				fl = new TInt(t.IntValue);
			}
			ps.PopOp(1);
			ps.PushOp(fl);
		}
		// num1 ceiling num2
		private static void ceiling(ExecutionContext ps)
		{
			TNumber t = TNumber.Cast(ps.PeekOp(-1));
			TAny cei;
			if (t.IsReal()){
				cei = new TReal(Math.Ceiling(t.RealValue));
			}else{
				cei = new TInt(t.IntValue);
			}
			ps.PopOp(1);
			ps.PushOp(cei);
		}
		// num1 round num2
		// standard mathematical rounding should apply: according blue book 
		// 3.5 will become 4, but -3.5 -> -3
		public static void round(ExecutionContext ps)
		{
			TNumber t = TNumber.Cast(ps.PeekOp(-1));
			// Integers are left on the stack unchanged. A real goes to the nearest whole number, a
			// half to the greater one: 2.4 gives 2, -3.6 gives -4 and -3.5 gives -3. The result
			// stays a real.
			if (t.IsReal()){
				double num = t.RealValue;
				num = Math.Floor(num + 0.5);
				ps.PopOp(1);
				ps.PushOp(new TReal(num));
			}
		}
		// num1 truncate num2
		// this means only after the fraction sign gets truncated
		private static void truncate(ExecutionContext ps)
		{
			TNumber t = TNumber.Cast(ps.PeekOp(-1));
			// An integer operand is left where it is, since it is already whole.
			if (t.IsReal()){
				double num = t.RealValue;
				ps.PopOp(1);
				ps.PushOp(new TReal(Math.Truncate(num)));
			}
		}
		// base exponent exp real
		private static void exp(ExecutionContext ps)
		{
			TNumber b = TNumber.Cast(ps.PeekOp(-2));
			TNumber e = TNumber.Cast(ps.PeekOp(-1));
			double num = Math.Pow(b.RealValue, e.RealValue);
			ps.PopOp(2);
			ps.PushOp(new TReal(num));
		}
		// num ln real
		private static void ln(ExecutionContext ps)
		{
			// Math.Log returns NaN for a negative operand and negative infinity for zero. No
			// PostScript error is raised here.
			double num = Math.Log(TNumber.Cast(ps.PeekOp(-1)).RealValue);
			ps.PopOp(1);
			ps.PushOp(new TReal(num));
		}
		// num log real
		private static void log(ExecutionContext ps)
		{
			double num = Math.Log10(TNumber.Cast(ps.PeekOp(-1)).RealValue);
			ps.PopOp(1);
			ps.PushOp(new TReal(num));
		}
		// - rand  int
		private static void rand(ExecutionContext ps)
		{
			// pseudo random number generator with
			// 16807      - multiplier
			// 127773     - q
			// 2836       - r
			// 2147483647 - modulo
			ps.RandomState = 16807 * (ps.RandomState % 127773) - 2836 * (ps.RandomState / 127773);

			// The step above is the multiplicative generator x = 16807·x mod 2147483647, computed
			// with q = 2147483647 / 16807 = 127773 and r = 2147483647 % 16807 = 2836 so that
			// neither product leaves Int32 range. A negative result is brought back by adding the
			// modulus, which keeps the state in 1..2147483646.
			if (ps.RandomState < 0){
				ps.RandomState += Int32.MaxValue;
			}
			ps.PushOp(new TInt(ps.RandomState));
		}
		// int srand -
		// Blue book says an int is accepted, ghostscript too, since it casts to long, 
		// i beleive that an int will do as well	
		private static void srand(ExecutionContext ps)
		{
			int seed = ps.ReadInt(-1);
			// The state must stay in 1..2147483646, because a state of zero would make rand return
			// zero forever. A seed below 1 is folded to a positive value, so 0 becomes 1 and -5
			// becomes 6. Only Int32.MaxValue is above the upper bound.
			if (seed < 1){
				seed = -(seed % 2147483646) + 1;
			}else if (seed > 2147483646){
				seed = 2147483646;
			}
			
			ps.RandomState = seed;
			ps.PopOp(1);
		}
		// - rrand  int
		private static void rrand(ExecutionContext ps)
		{
			ps.PushOp(new TInt(ps.RandomState));
		}
		// quick zero check with double 
		private static bool IsZero(double v)
		{
			if (Math.Abs(v) < 1e-46)
				return true;
			else 
				return false;
		}

		public static double RadToDeg(double rad)
		{
			// The factor is 180/π, so π gives 180.
			return rad * 57.29577951308232;
		}
		public static double DegToRad(double rad)
		{
			// The input is in degrees, so 180 gives π.
			return rad / 180 * Math.PI;
		}
		public static void Register (Interpreter i)
		{
			i.RegisterSystemOp("add", OpMath.add);
			i.RegisterSystemOp("sub", OpMath.sub);
			i.RegisterSystemOp("mul", OpMath.mul);
			i.RegisterSystemOp("div", OpMath.div);
			i.RegisterSystemOp("sqrt", OpMath.sqrt);
			i.RegisterSystemOp("sin", OpMath.sin);
			i.RegisterSystemOp("cos", OpMath.cos);
			i.RegisterSystemOp("atan", OpMath.atan);
			i.RegisterSystemOp("idiv", OpMath.idiv);
			i.RegisterSystemOp("mod", OpMath.mod);
			i.RegisterSystemOp("abs", OpMath.abs);
			i.RegisterSystemOp("neg", OpMath.neg);
			i.RegisterSystemOp("floor", OpMath.floor);
			i.RegisterSystemOp("ceiling", OpMath.ceiling);
			i.RegisterSystemOp("round", OpMath.round);
			i.RegisterSystemOp("truncate", OpMath.truncate);
			i.RegisterSystemOp("exp", OpMath.exp);
			i.RegisterSystemOp("ln", OpMath.ln);
			i.RegisterSystemOp("log", OpMath.log);
			i.RegisterSystemOp("rand", OpMath.rand);
			i.RegisterSystemOp("srand", OpMath.srand);
			i.RegisterSystemOp("rrand", OpMath.rrand);
		}
	}
}
