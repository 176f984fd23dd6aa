namespace GuppyGUI
{
    /// <summary>
    /// A picture shown on a button or toggle.
    /// </summary>
    public class Image
    {
        public System.Drawing.Image NativeImage;

        public static Image FromImage(System.Drawing.Image img)
        {
            if (img == null)
                return null;
            return new Image { NativeImage = img };
        }
    }
}
