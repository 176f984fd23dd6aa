/*
 * Gathers string keys whose values equal their own identifiers, so callers write
 * BEVELP3ATTLIST.HEADORIGINX instead of the literal, and a misspelt name fails at compile time
 * rather than at lookup.
 */
namespace Cam2d2
{
	internal static class BEVELP3ATTLIST
	{
		public const string AUTOTOOLCENTERX = "AUTOTOOLCENTERX";
		public const string AUTOTOOLCENTERY = "AUTOTOOLCENTERY";
		public const string AUTOTOOLCENTERZ = "AUTOTOOLCENTERZ";
		public const string HEADBOXBUFFMAX = "HEADBOXBUFFMAX";
		public const string HEADDRILLBUFFMAX = "HEADDRILLBUFFMAX";
		public const string HEADDRILLSAFEHEIGHTMIN = "HEADDRILLSAFEHEIGHTMIN";
		public const string HEADDRILLYPOSMAX = "HEADDRILLYPOSMAX";
		public const string HEADDRILLYPOSMIN = "HEADDRILLYPOSMIN";
		public const string HEADORIGINX = "HEADORIGINX";
		public const string HEADORIGINY = "HEADORIGINY";
		public const string HEADORIGINZ = "HEADORIGINZ";
	}
}
