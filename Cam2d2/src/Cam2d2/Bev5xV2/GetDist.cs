/*
 * Asks the user for a distance on top of GetPoint, either by two clicks or by typing a value into
 * a DistanceInput dialog, and leaves the result in dist. When a base point is passed in, the first
 * click already measures from it.
 */
using devDept.Eyeshot.Control;
using devDept.Geometry;
using System;
using System.Windows.Forms;
using Point = System.Drawing.Point;
using System.Drawing;
using devDept.Graphics;
using devDept.Eyeshot.Translators;
using System.Collections.Generic;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using Point3D = devDept.Geometry.Point3D;
using Line = devDept.Eyeshot.Entities.Line;
using System.Media;

namespace Cam2d2.Bev5xV2
{
    class GetDist : GetPoint
    {
        /// <summary>
        /// Set by either the mouse path or the typed-input path.
        /// </summary>
        public double dist;

        private Action<double> DrawFunc;
        public GetDist(string Caption, Point3D BasePoint = null, Action<Point2D, Point3D> DrawFunc = null, IEnumerable<EventOption> extraOptions = null) : base(Caption, BasePoint, DrawFunc, extraOptions, GetPointAccept.None, Bev5xAPI.BevForm)
        {
            SetLastPoint = false;
        }
        /// <summary>
        /// Typed text opens the distance dialog, which is disposed by the using block. On OK the
        /// distance goes to dist and a new origin point is returned; otherwise the result is null.
        /// </summary>
        protected override Point3D NumericInput(string str)
        {
            using (var distf = new DistanceInput(str))
            {
                if (distf.ShowDialog() == DialogResult.OK)
                {
                    dist = distf.Distance;
                    return new Point3D();
                }
            }
            return null;
        }
        /// <summary>
        /// The first click with no base point only fixes BasePoint at the computed position. The
        /// next click measures from it and ends the command: a base at (0,0,0) and a click at
        /// (3,4,0) give dist 5.
        /// </summary>
        public override void OnMouseDown(Point point, MouseEventArgs e)
        {
            if (BasePoint == null)
            {
                CalcPoints(point);
                BasePoint = FinalPos;
            }
            else
            {
                CalcPoints(point);
                dist = BasePoint.DistanceTo(FinalPos);
                End();
            }
        }
    }
}
