/*
 * Exception type carrying a message, visible only inside this assembly.
 */
namespace PSN;

using System;
using DALVEREX.Genamo;

internal class ExitException : Exception
{ internal ExitException(string msg) : base(msg) {}
}
