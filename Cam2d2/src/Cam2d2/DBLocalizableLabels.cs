namespace Cam2d2
{
	/// <summary>
	/// The sheet database's names (its folders, files and the custom machine entry), a
	/// hidden-string holder like ad.ajm: their source is not part of the program's files, so each
	/// is empty.
	/// </summary>
	internal class DBLocalizableLabels
	{
		static readonly DBLocalizableLabels labels = new DBLocalizableLabels();

		public static DBLocalizableLabels Get()
		{
			return labels;
		}

		public string Custom { get { return string.Empty; } }
		public string Data { get { return string.Empty; } }
		public string DataInch { get { return string.Empty; } }
		public string SheetDB { get { return string.Empty; } }
		public string SheetDBName { get { return string.Empty; } }
	}
}
