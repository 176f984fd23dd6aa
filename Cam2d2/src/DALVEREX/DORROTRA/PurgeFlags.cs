/*
 * Purge flags. All is 0x0FFFFFFF, which covers the three defined bits along with every other low
 * bit.
 */
using System;

namespace DALVEREX.DORROTRA
{
    [Flags]
    public enum PurgeFlags{None = 0,  AnonymousBlocks = 0x0001, Blocks = 0x0002, Layers = 0x0004, All = 0x0FFFFFFF  };
}
