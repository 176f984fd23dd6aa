using System;

namespace PSN
{
	/// <summary>
	/// A PostScript error. It unwinds the interpreter up to the nearest stopped, or out of DoString,
	/// DoFile and DoStream to the caller; the error kind is kept in Error.
	/// </summary>
	public class Stop : Exception
	{
		PostScriptError error;

		public Stop(PostScriptError error, string msg) : base(msg)
		{
			this.error = error;
		}

		public PostScriptError Error
		{
			get { return error; }
		}
	}
}
