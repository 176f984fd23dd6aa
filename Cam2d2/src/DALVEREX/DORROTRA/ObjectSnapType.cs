/*
 * Snap kind flags, each a distinct power of two from 0x01 to 0x2000, so several kinds can be
 * combined with bitwise OR.
 */
using System;
using DALVEREX.Genamo;
using System.Drawing.Design;

namespace DALVEREX.DORROTRA
{
     [Flags]
    public enum ObjectSnapType
    {  
        None = 0, Point = 0x01,
        EndPoint = 0x02, MidPoint = 0x04, Center = 0x08, Intersection = 0x10, Nearest = 0x0020, Perpendicular = 0x0040,
        Quadrant = 0x080, Tangent = 0x100, Grip = 0x0200, Centroid = 0x0400, PendingIntersection = 0x0800, PendingTangent = 0x1000, PendingPerpendicular = 0x2000       
    }
}
