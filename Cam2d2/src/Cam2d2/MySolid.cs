namespace Cam2d2
{
	/// <summary>
	/// A solid of the bevel views, a copy of the solid given.
	/// </summary>
	public class MySolid : devDept.Eyeshot.Entities.Solid
	{
		public MySolid(devDept.Eyeshot.Entities.Solid another) : base(another)
		{
		}
	}

}
