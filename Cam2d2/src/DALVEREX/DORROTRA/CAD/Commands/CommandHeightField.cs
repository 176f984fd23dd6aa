namespace DALVEREX.DORROTRA.CAD.Commands
{
	/// <summary>
	/// This command runs the height field form for displaying height field settings...
	/// </summary>
	class CommandHeightField : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = Language.LTF.HeightMap;
			unique_id = ad.ajm.yme();

			// Registers the id with CommandCustom, passing false as its second argument.
			CommandCustom.Add(unique_id, false);
		}
		public void Execute()
		{
			// Stops before showing the form when the check against the ad.ajm.ksa value fails.
			if (!CoreAPI.clu(ad.ajm.ksa()))
			{
				return;
			}

			using(HeightFieldForm form = new HeightFieldForm(null))
			{
				form.ShowDialog();
			}
		}
	}
}
