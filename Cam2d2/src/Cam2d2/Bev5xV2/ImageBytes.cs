namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// An image as the bytes of a PNG file (the form materials and pictures take textures in).
	/// </summary>
	public static class ImageBytes
	{
		public static byte[] ToByteArray(this System.Drawing.Image img)
		{
			using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
			{
				img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
				return ms.ToArray();
			}
		}
	}
}
