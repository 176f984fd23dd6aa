using System.Collections.Generic;

namespace Turtle
{
    /// <summary>
    /// A recorded drawing: the attribute changes and drawing calls a PainterMetafile took, played
    /// back onto any painter (through its transform, in the order they were made).
    /// </summary>
    public class PictureMetafile
    {
        internal readonly List<IMetafileRecord> Records = new List<IMetafileRecord>();

        public void Play(Painter target, MetafilePlayFlags flags)
        {
            foreach (IMetafileRecord r in Records)
                r.Play(target, flags);
        }
    }
}
