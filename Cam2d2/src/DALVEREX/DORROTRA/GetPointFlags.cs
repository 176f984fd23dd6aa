/*
 * Bit flags for point input. PendingPerpendicular is composite: SetLastPoint | TanPoint = 0x0011.
 */
using System;

namespace DALVEREX.DORROTRA
{
    [Flags]
    public enum GetPointFlags
    {
        None = 0, SetLastPoint = 0x0001, TanCircular = 0x0002, TanElliptical = 0x0004, TanLinear = 0x0008, TanPoint = 0x0010,
        PendingPerpendicular = SetLastPoint | TanPoint     
    }
}
