/*
 * Evaluates an arithmetic expression by recursive descent, reading from a string passed by ref so
 * that each level consumes what it parses and leaves the rest for its caller. Solve enters
 * SolveAddSub, which chains terms from SolveMulDiv, which in turn chains factors from
 * SolveSubExpression. That layering gives * and / higher precedence than + and -, and both loops
 * fold left to right. Whitespace between tokens is skipped, and parsing stops at the first
 * character no level accepts, which stays in data.
 */
using System;

using System.Runtime.InteropServices;

namespace Cam2d2.Bev5xV2
{
  public static class ExpressionSolver
  {
    [DllImport("msvcrt.dll", EntryPoint="strtod")]
    private static extern double strtod(string val, out string remenant);

    private static char PeekChar(string data)
    {
      // When data equals AD.kvm._ the result is char 0; char.IsWhiteSpace is false for it and it
      // matches no operator, so every loop breaks on it.
      if (data == AD.kvm._)
        return (char)0;
      else
        return data[0];
    }

    private static void DropChar(ref string data)
    {
      // Dropping from an empty string leaves it unchanged.
      if (data.Length > 0)
        data = data.Substring(1);
    }

    /// <summary>
    /// Parse a simple math expression
    /// </summary>
    /// <param name="data">string with data,
    /// remainder of string will be returned to this option</param>
    /// <returns></returns>
    public static double Solve(ref string data)
    {
      return SolveAddSub(ref data);
    }

    public static double SolveAddSub(ref string data)
    {
      double left = SolveMulDiv(ref data);
      // Folds left to right: with terms 8, 2 and 1, 8-2-1 becomes (8-2)-1 = 5, not 8-(2-1).
      while (true)
      {
        char c = PeekChar(data);
        // Whitespace is dropped one character per pass, then the loop peeks again.
        if (char.IsWhiteSpace(c))
          DropChar(ref data);
        else if (c == '+')
        {
          DropChar(ref data);
          left += SolveMulDiv(ref data);
        }
        else if (c == '-')
        {
          DropChar(ref data);
          left -= SolveMulDiv(ref data);
        }
        else
          break;
      }
      return left;
    }

    private static double SolveMulDiv(ref string data)
    {
      double left = SolveSubExpression(ref data);
      // Same loop shape as SolveAddSub, one precedence level down, so 2+3*4 multiplies before
      // adding.
      while (true)
      {
        char c = PeekChar(data);
        if (char.IsWhiteSpace(c))
          DropChar(ref data);
        else if (c == '*')
        {
          DropChar(ref data);
          left *= SolveSubExpression(ref data);
        }
        else if (c == '/')
        {
          DropChar(ref data);
          // Division follows double rules, so dividing by zero yields an infinity or NaN instead
          // of throwing.
          left /= SolveSubExpression(ref data);
        }
        else
          break;
      }
      return left;
    }


    public static void SelfTest ()
    {

    }

    /// <summary>
    /// Consumes whitespace only and returns the first other character without removing it.
    /// </summary>
    private static char SkipWhities(ref string data)
    {
      char c;
      while (true)
      {
        c = PeekChar(data);
        if (char.IsWhiteSpace(c))
          DropChar(ref data);
        else
          break;
      }
      return c;
    }


    /// <summary>
    /// A parenthesis restarts at the lowest precedence; a minus negates the term after it (so
    /// 2*-(3) is -6); anything else is handed to Format.ParseReal, and its remainder replaces data.
    /// </summary>
    private static double SolveSubExpression(ref string data)
    {
      if (SkipWhities(ref data) == '(')
      {
        DropChar(ref data);
        double d = Solve(ref data);
        // An unclosed parenthesis throws, with AD.kvm.cqx as the message.
        if (SkipWhities(ref data) != ')')
          throw new Exception(AD.kvm.cqx);
        DropChar(ref data);
        return d;
      }
      if (SkipWhities(ref data) == '-')
      {
        DropChar(ref data);
        return -SolveSubExpression(ref data);
      }

      string remt;
      double d2 = Format.ParseReal(data, out remt);
      data = remt;
      return d2;
    }

  }
}
