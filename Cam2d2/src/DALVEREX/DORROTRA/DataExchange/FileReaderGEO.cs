/*
 * Imports a line-based geometry format into the target drawing. The stream is split into rows and
 * scanned for keyword rows; each keyword hands the index of the following row to a loader that
 * reads a fixed number of payload rows. Point rows fill an index-to-coordinate table, and lines,
 * circles and arcs refer to those points by index, so a point must be defined in an earlier row
 * than any entity that uses it. Entities get one of two colors and are added under the given root
 * block.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.DataExchange.Util;

namespace DALVEREX.DORROTRA.DataExchange {
    public class FileReaderGEO : IFileReader {
        /// <summary>
        /// Point table keyed by the file's own point number; a repeated number overwrites the
        /// earlier point. It is rebuilt on each ReadStream call, together with rows.
        /// </summary>
        private Dictionary<int, Point2d> points;
        private string[]                 rows;
        private Drawing                  target;
        private LinkListNode<BlockDefinition> rootblock;

        /// <summary>
        /// Fields are set in order (target and rootblock, then rows, then a fresh point table)
        /// before LoadEntities reads them; viewextents is left unchanged.
        /// </summary>
        public void ReadStream(Stream stream, Drawing target, LinkListNode<BlockDefinition> rootblock, ref Extents2d viewextents, out Point2d inspt, bool readvariables) {
            inspt = null;
            Init(target, rootblock);
            this.rows   = StreamUtil.ReadAllLines(stream);
            this.points = new Dictionary<int, Point2d>();

            LoadEntities();
        }

        private void Init(Drawing target, LinkListNode<BlockDefinition> rootblock) {
            this.target    = target;
            this.rootblock = rootblock;
        }

        public void GetSupportedFormats(List<DrawingFormat> datas) {
            datas.Add(new DrawingFormat(LTF.TopsFiles, CT.FLT_GEOMETRY_DESCRIPTION, typeof(DALVEREX.DORROTRA.DataExchange.FileReaderGEO)));
            datas.Add(new DrawingFormat(LTF.TopsFiles, CT.FLT_DAT_DESCRIPTION, typeof(DALVEREX.DORROTRA.DataExchange.FileReaderGEO)));
        }

        public Image GetPreviewImage(string filename, ref string extrainfo) {
            return null;
        }

        /// <summary>
        /// Uses two rows: the point number, then a row whose first two numbers are x and y, e.g.
        /// rows "7" and "12.5 3" store point 7 at (12.5, 3).
        /// </summary>
        private void LoadPoint(int ix) {
            int index = RowAsInt(ix++);
            DoubleReader rd = new DoubleReader(rows[ix]);
            double x = rd.ReadNext();
            double y = rd.ReadNext();
            points[index] = new Point2d(x, y);
        }

        /// <summary>
        /// Every row is compared against the keywords, payload rows included; the loaders read
        /// ahead by index and do not advance i.
        /// </summary>
        private void LoadEntities() {
            for (int i = 0; i < rows.Length; i++) {
                string row = rows[i];
                if (row == CT.POINT) {
                    LoadPoint(i + 1);
                } else if (row == CT.LINE || row == CT.A_SEGMENT) {
                    LoadLine(i + 1);
                } else if (row == CT.CIRCLE) {
                    LoadCircle(i + 1);
                } else if (row == CT.A_ARC || row == CT.ARC) {
                    LoadArc(i + 1);
                }
            }
        }

        /// <summary>
        /// Payload: color row, a row of three point numbers used as center, start and end, then a
        /// direction row where -1 gives clockwise and any other value counter-clockwise.
        /// </summary>
        private void LoadArc(int ix) {
            int color = ComputeColor(rows[ix++]);
            List<Point2d> pts = RowAsPointList(ix++);
            Direction dir = RowAsDouble(ix++) == -1 ? Direction.CW : Direction.CCW;
            AddArc(color, pts[0], pts[1], pts[2], dir);
        }

        /// <summary>
        /// Payload: color row, a row whose first point number is the center, then the radius row.
        /// </summary>
        private void LoadCircle(int ix) {
            int color         = ComputeColor(rows[ix++]);
            Point2d center    = RowAsPoint(ix++);
            double  rho       = RowAsDouble(ix++);
            AddCircle(color, center, rho);
        }

        /// <summary>
        /// Payload: color row, then a row of point numbers of which the first two are the
        /// endpoints.
        /// </summary>
        private void LoadLine(int ix) {
            int color = ComputeColor(rows[ix++]);
            List<Point2d> pts = RowAsPointList(ix++);
            AddLine(color, pts[0], pts[1]);
        }

        /// <summary>
        /// Only the first number of the row matters: 3 gives blue, anything else the foreground
        /// color.
        /// </summary>
        private int ComputeColor(string line) {
            DoubleReader rd = new DoubleReader(line);
            int type        = (int)rd.ReadNext();
            if (type == 3)
                return CadColor.Blue;
            else
                return CadColor.Foreground; // bianco di default
        }

        private void AddLine(int color, Point2d start, Point2d end) {
            EntityLine line = new EntityLine(new Line2d(start, end));
            AddUtil.AddEntity(target, rootblock, line, color);
        }

        private void AddArc(int color, Point2d center, Point2d start, Point2d end, Direction dir) {
            EntityArc arc   = new EntityArc(Arc2d.CreateCSE(center, start, end, dir));
            AddUtil.AddEntity(target, rootblock, arc, color);
        }

        private void AddCircle(int color, Point2d center, double radius) {
            EntityCircle c  = new EntityCircle(new Circle2d(center, radius));
            AddUtil.AddEntity(target, rootblock, c, color);
        }

        #region OPERAZIONI SU RIGHE
        /// <summary>
        /// Parsed as a floating-point value, so a direction row such as "-1.0" still compares equal
        /// to -1.
        /// </summary>
        private double RowAsDouble(int ix) {
            return DoubleUtil.ParseDouble(rows[ix]); // NO int.Parse(rows[ix])
        }
        private int RowAsInt(int ix) {
            return int.Parse(rows[ix]);
        }
        /// <summary>
        /// Each number on the row is truncated to an int and looked up in the point table; a number
        /// with no defined point makes the dictionary throw.
        /// </summary>
        private List<Point2d> RowAsPointList(int ix) {
            List<Point2d> pts = new List<Point2d>();
            DoubleReader rd = new DoubleReader(rows[ix]); // array di indici
            while (rd.AnyLeft) {
                pts.Add(points[(int)rd.ReadNext()]);
            }
            return pts;
        }
        private Point2d RowAsPoint(int ix) {
            var list = RowAsPointList(ix);
            return list[0];
        }
	    #endregion
    }
}
