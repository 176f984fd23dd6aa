namespace PSN;
using System;
using DALVEREX.Genamo;

// Quit exception ignored, because of bad error handling. Thrown when
// the interpreter finds a /quit op. Typically used internally for
// exiting.
public class Quit : Exception
{ public Quit(String msg) : base(msg) {}
}
