/*
 * Evaluates arithmetic text by recursive descent: Solve adds and subtracts terms, SolveMulDiv
 * multiplies and divides factors, and SolveSubExpression reads a bracketed group or a number
 * through Format.ParseReal. Each level takes the string by ref and consumes what it reads, so on
 * return data holds the unparsed remainder. Precedence comes from the call nesting, and
 * equal-precedence operators fold left to right; for "2+3*4", the first term is 2, then '+' adds
 * SolveMulDiv's 12, giving 14.
 */
using System;

namespace DALVEREX.DORROTRA {
	public static class ExpressionSolver
	{
		[System.Runtime.InteropServices.DllImport( "msvcrt.dll" )]		
		private static extern double strtod(string val, out string remenant);

		static char PeekChar(string data) {
			// Returning char 0 for an empty string makes every loop stop, since 0 is neither
			// whitespace nor an operator.
			if (data=="") {
				return (char)0;
			}

			return data[0];
		}

		static void DropChar(ref string data) {
			if (data.Length>0) {
				data = data.Substring(1);
			}
		}

		public static double Solve(ref string data) {
			double val = 0.0;

			val = SolveMulDiv(ref data);

			while (true) {
				char c = PeekChar(data);
				if (char.IsWhiteSpace(c)) {
					DropChar(ref data);
					continue;
				}

				if (c=='+') {
					DropChar(ref data);
					val = val + SolveMulDiv(ref data);
					continue;
				}

				if (c=='-') {
					DropChar(ref data);
					val = val - SolveMulDiv(ref data);
					continue;
				}

				break;
			}

			return val;
		}

		static double SolveMulDiv(ref string data) {
			double val = 0.0;

			val = SolveSubExpression(ref data);

			while (true) {
				char c = PeekChar(data);
				if (char.IsWhiteSpace(c)) {
					DropChar(ref data);
					continue;
				}

				if (c=='*') {
					DropChar(ref data);
					val = val * SolveSubExpression(ref data);
					continue;
				}

				if (c=='/') {
					DropChar(ref data);
					// Division follows double rules, so dividing by zero gives infinity or NaN
					// rather than throwing.
					val = val / SolveSubExpression(ref data);
					continue;
				}

				break;
			}

			return val;		}

		public static void SelfTest() {
		}

		static char SkipWhities(ref string data) {
			char c;
			while (true) {
				c = PeekChar(data);
				if (char.IsWhiteSpace(c))
				{
					DropChar(ref data);					
					continue;
				}

				break;
			}

			return c;
		}

		static double SolveSubExpression(ref string data) {
			if (SkipWhities(ref data)=='(') {
				DropChar(ref data);
				double val = Solve(ref data);
				// A '(' with no matching ')' after its inner expression throws instead of
				// returning a partial value.
				if (SkipWhities(ref data)!=')') {
					throw new System.Exception("Expected a right bracket!");
				}
				DropChar(ref data);

				return val;
			}
			else {
				string rem;
				// read a number
				double val = Format.ParseReal(data, out rem);
				data = rem;

				return val;
			}
		}
	}
}
