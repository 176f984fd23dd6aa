/*
 * Groups the string constants that the post-processing code references by name; being const, each
 * value is built into the calling code when it is compiled.
 */
namespace Cam2d2.PostProcess
{
	// The post-processors' string resources; their table is not in the sources, so each string
	// that the callers name is empty (as with the hidden-string holders ad.ajm and Lex).
	internal static class Cam2d2ResStr
	{
		public const string N_ = "";
		public const string dot_ = "";
		public const string doubleformat0_ = "";
		public const string empty = "";
		public const string semicolon_ = "";
		public const string kmk_0t4rv8 = "";
		public const string kmk_1yss9_ = "";
		public const string kmk_37pwa1 = "";
		public const string kmk_37twgk = "";
		public const string kmk_3hmscu = "";
		public const string kmk_4_v40j = "";
		public const string kmk_4n5wgf = "";
		public const string kmk_6_qywe = "";
		public const string kmk_75p0x1 = "";
		public const string kmk_7iwjoa = "";
		public const string kmk_9kn8wq = "";
		public const string kmk__qc4if = "";
		public const string kmk__u2xska = "";
		public const string kmk_em0_pa = "";
		public const string kmk_fipbs_ = "";
		public const string kmk_h5i51o = "";
		public const string kmk_hgtct2 = "";
		public const string kmk_jmrxwu = "";
		public const string kmk_kprduv = "";
		public const string kmk_makx9x = "";
		public const string kmk_om0vyb = "";
		public const string kmk_otenqr = "";
		public const string kmk_s8whdx = "";
		public const string kmk_sds5jx = "";
		public const string kmk_sv3zke = "";
		public const string kmk_t_agww = "";
		public const string kmk_thspek = "";
		public const string kmk_tm7oqr = "";
		public const string kmk_u271p7 = "";
		public const string kmk_ut_8xg = "";
		public const string kmk_vglejf = "";
		public const string kmk_vsiruu = "";
		public const string kmk_wj3fp7 = "";
		public const string kmk_x_6on_ = "";
		public const string kmk_xdzrx4 = "";
		public const string kmk_xdzrx5 = "";
		public const string kmk_xe_g7i = "";
		public const string kmk_xoewv9 = "";
		public const string kmk_ynqc_3 = "";
		public const string kmk_yymjwl = "";
		public const string kmk_z8hcly = "";
	}
}
