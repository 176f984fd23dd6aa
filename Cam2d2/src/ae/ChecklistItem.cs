namespace ae
{
	/// <summary>
	/// One product of the licence checklist: its code and the version it is licensed for.
	/// </summary>
	public class ChecklistItem
	{
		public string mCode;

		public int mMajorVersion;

		public int mMinorVersion;

		public ChecklistItem(string code, int majorVersion, int minorVersion)
		{
			mCode = code;
			mMajorVersion = majorVersion;
			mMinorVersion = minorVersion;
		}
	}
}
