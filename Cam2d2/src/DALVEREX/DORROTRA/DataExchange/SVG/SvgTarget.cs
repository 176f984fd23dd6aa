/*
 * Defines the drawing sink that SVG objects render into, plus a collector that only gathers
 * geometry. Rendering code pushes transforms and clips and emits fill and stroke paths. The
 * collector transforms each path by the top of its matrix stack and, depending on its flags,
 * appends it to one combined Path or grows Box. Clips and bitmaps are ignored, and strokes are
 * collected exactly like fills. Push and pop calls must balance.
 */
using System;
using DALVEREX.Genamo;
using System.Collections.Generic;
using System.IO;

namespace DALVEREX.DORROTRA.DataExchange.SVG
{
    public abstract class SvgTarget
    {
        public abstract Matrix2d Transform { get; }
        public abstract void FillPath(SvgPathGeometry path, SvgColor color, double opacity=1);
        public abstract void StrokePath(SvgPathGeometry path, SvgColor color, double opacity=1);
        public abstract void PushClip(SvgPathGeometry clip);
        public abstract void PopClip();
        public abstract void PushTransform(Matrix2d transform, bool multiply=true);
        public abstract void PopTransform();
        public abstract void InsertBitmap(MemoryStream mstream, double x, double y, double width, double height);
    }
    public class SvgTargetCollector : SvgTarget
    {
        public readonly SvgCollectFlags Flags;
        public SvgPathGeometry Path = new SvgPathGeometry();
        public Extents2d Box = new Extents2d();
        /// <summary>
        /// Transforms accumulated from outer elements, with the current one on top; an empty stack
        /// yields a default-constructed matrix.
        /// </summary>
        Stack<Matrix2d> transStack = new Stack<Matrix2d>();
        public SvgTargetCollector(SvgCollectFlags flags)
        {
            Flags = flags;
        }

        public override void InsertBitmap(MemoryStream stream, double x, double y, double width, double height)
        {
        }
        public override void FillPath(SvgPathGeometry path, SvgColor color, double opacity=1)
        {
            // Paths are stored in target coordinates, so geometry from different nesting levels
            // combines in one space.
            path = path.GetTransformed(Transform);
            if (Flags.HasFlag(SvgCollectFlags.Path))
            {
                Path.AddPath(path);
            }
            if (Flags.HasFlag(SvgCollectFlags.BoundingBox))
            {
                Box.Append(path.Box);
            }
        }

        public override void PopClip()
        {
        }

        public override void PushClip(SvgPathGeometry clip)
        {
        }

        public override void PushTransform(Matrix2d tr, bool multiply=true)
        {
            if (multiply)
            {
                // Combining with the current matrix lets nested transforms accumulate; with
                // multiply false the pushed matrix replaces the current one until it is popped.
                Matrix2d mat = tr * Transform;
                transStack.Push(mat);
            }
            else
            {
                transStack.Push(tr);
            }
        }

        public override void PopTransform()
        {
            // Popping an empty Stack throws InvalidOperationException, so each pop needs a
            // matching earlier push.
            transStack.Pop();
        }

        public override Matrix2d Transform
        {
            get 
            {
                if (transStack.Count == 0)
                {
                    return new Matrix2d();
                }
                else
	            {
                    return transStack.Peek();
	            }
            }
        }

        public override void StrokePath(SvgPathGeometry path, SvgColor color, double opacity=1)
        {
            // Only the path geometry is collected, with no stroke width, so a stroke adds the same
            // shape as a fill.
            FillPath(path, color, opacity);
        }
    }
}
