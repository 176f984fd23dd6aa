namespace Cam2d2
{
	/// <summary>
	/// A face of the bevel views, a copy of the quad given.
	/// </summary>
	public class MyQuad : devDept.Eyeshot.Entities.Quad
	{
		public MyQuad(devDept.Eyeshot.Entities.Quad another) : base(another)
		{
		}
	}

}
