namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class quid
	{
		public static string MfrFUtFgsur6lL8Byj() => string.Empty;
		public static string NuWycUaQfKCTllirl8yJ7() => string.Empty;
		public static string NxuTxJu4IiSjZ7Nxag7l() => string.Empty;
		public static string VP07cu3TxCoSCZZItWmN() => string.Empty;
		public static string VUL3PkUIhewiJk9irjmV() => string.Empty;
		public static string VsxNbhOReZK8vqmlzhc7() => string.Empty;
		public static string btXF0MvWKYuPWC46ARG3() => string.Empty;
		public static string hpzl0WXKLfqkjDuVB22T() => string.Empty;
		public static string vVsktwl3Q8gg4Fqg8jZ() => string.Empty;
		public static string xPd5tyrlC16jdBwbOmz3() => string.Empty;
		public static string xRcEDaZ3f5h3j1EhlGPq() => string.Empty;
		public static string zFXqoTuIqwh7DaaKB3OA() => string.Empty;
	}
}
