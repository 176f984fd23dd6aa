namespace Cam2d2
{
	/// <summary>
	/// Names of the attributes that the 3D and bevel parts carry, as the post-processor reads them.
	/// </summary>
	internal static class Vars
	{
		public const string ATTR_3DMAT_OFS = "ATTR_3DMAT_OFS";
		public const string ATTR_3DMAT_TCP = "ATTR_3DMAT_TCP";
		public const string ATTR_CAD_FREE_NAV = "ATTR_CAD_FREE_NAV";
		public const string ATTR_FEATURES_LIST = "ATTR_FEATURES_LIST";
		public const string ATTR_MATERIAL_ANGLE = "ATTR_MATERIAL_ANGLE";
		public const string ATTR_MATERIAL_ANORMAL = "ATTR_MATERIAL_ANORMAL";
		public const string ATTR_MATERIAL_WIDTH = "ATTR_MATERIAL_WIDTH";
	}
}
