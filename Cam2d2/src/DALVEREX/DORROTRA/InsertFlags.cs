/*
 * Combinable insert flags; None is zero and each of the other flags is its own bit.
 */
using System;

namespace DALVEREX.DORROTRA
{
    [Flags]
    public enum InsertFlags { None = 0, OnScreenPosition = 0x0001, OnScreenScale = 0x0002, OnScreenAngle = 0x0004, Explode = 0x0008 }
}
