/*
 * Wraps a delegate as a metafile record, so Play just replays the captured call on the target
 * painter.
 */
using System;

namespace Turtle
{
    internal class MetafileRecord : IMetafileRecord
    {
        private readonly Action<Painter, MetafilePlayFlags> play;
        public MetafileRecord(Action<Painter, MetafilePlayFlags> play) { this.play = play; }
        public void Play(Painter target, MetafilePlayFlags flags) { play(target, flags); }
    }
}
