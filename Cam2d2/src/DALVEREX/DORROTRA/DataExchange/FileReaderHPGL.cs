/*
 * Imports HPGL plot files as lines, arcs, circles and polylines under the given root block. The
 * text is split into atoms, atoms that pack a two-letter command with its first value are
 * separated, and the atom array is read as a sequence of commands, each followed by its numeric
 * arguments. A current pen position and a pen-down flag are carried from command to command;
 * geometry is built on every drawing command but only added while the pen is down. Commands that
 * are neither handled nor ignored are collected and reported once at the end.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA.DataExchange {
    public class FileReaderHPGL : IFileReader {
        public void ReadStream(Stream stream, Drawing target, LinkListNode<BlockDefinition> rootblock, ref Extents2d viewextents, out Point2d inspt, bool readvariables = true) {

            inspt              = new Point2d(0, 0);
            StreamReader sr    = new StreamReader(stream);
            string text        = sr.ReadToEnd(); sr.Dispose();
            // Semicolons, commas and line breaks all separate atoms, so "PD100,200;" yields
            // "PD100" and "200".
            string[] atoms     = text.Split(new char[] { '\r', '\n', ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> list  = new List<string>();
            foreach (string at in atoms) {
                string at0     = at.Trim();
                if (at0.Length == 0 || at0.ToUpperInvariant() == CT.IN || at0.ToUpperInvariant().StartsWith(CT.NO)) continue;
                // Peels two-letter commands off the front while more text follows, e.g. "PD100"
                // becomes "PD" and "100", and "PUPD" becomes "PU" and "PD"; an atom of exactly two
                // letters is kept whole.
                while (at0.Length > 2 && Char.IsLetter(at0[0])) {
                    list.Add(at0.Substring(0, 2));
                    at0 = at0.Substring(2);
                }
                list.Add(at0);
            }
            atoms              = list.ToArray();

            Set<string> unknownTokens = new Set<string>();

            // Current pen position in drawing units and the pen state; both persist across
            // commands and start at the origin with the pen up.
            double prevX       = 0;
            double prevY       = 0;
            bool   regionDraw  = false;
            int    rdptr       = 0;
            while(rdptr < atoms.Length) {
                var args       = new List<double>();
                string token   = null;
                ReadCommand(atoms, out token, args, ref rdptr);

                token          = token.ToUpperInvariant();
                switch (token) {
                case CT.PW:
                    if (args.Count > 0) Genamo.Calc.Clamp(args[0], 1.0, 255.0);
                    break;
                case CT.PU:
                    if (args.Count >= 2) {
                        // Coordinates are divided by 40, the HPGL plotter-unit scale of 40 units
                        // per millimetre; PU moves only to its last coordinate pair, e.g. PU
                        // 400,800 puts the pen at (10, 20).
                        prevX = args[args.Count - 2] / 40.0;
                        prevY = args[args.Count - 1] / 40.0;
                    }
                    regionDraw = false;
                    break;
                // Both commands build a polyline from the current point through each argument pair
                // and move the current point to its end; PD also lowers the pen, while EP keeps
                // the pen state, so under a raised pen the polyline is built and then dropped.
                case CT.PD: case CT.EP:
                    if (token == CT.PD) regionDraw = true;
                    Poly2d ply = new Poly2d();
                    ply.Add(prevX, prevY);
                    for (int i = 0; i < args.Count; i += 2) {
                        prevX = args[i] / 40.0;
                        prevY = args[i + 1] / 40.0;
                        ply.Add(prevX, prevY);
                    }
                    if (!regionDraw) continue;
                    AddPoly(ply, rootblock);
                break;

                case CT.CI:
                    var center               = new Point2d(args[0] / 40.0, args[1] / 40.0);
                    double angle             = args[2] * Angle.DEG2RAD;
                    // Sweeps within 0.1% of a full turn become a circle. Its radius is the
                    // distance from the current point; a zero radius, or the pen up, draws none.
                    if (Math.Abs(angle) >= Angle.TwoPi * 0.999) {
                        EntityCircle ec      = new EntityCircle(center.x, center.y, new Point2d(prevX, prevY).Distance(center));
                        if (ec.Circle.Radius <= 1e-6 || !regionDraw) continue;
                        ec.Color             = CadColor.Foreground;
                        CoreAPI.AddEntity(rootblock, ec);
                    } else {
                        // A negative sweep is made positive and builds a clockwise arc, a positive
                        // one a counter-clockwise arc, starting from the current point around the
                        // given center.
                        bool counterclockwise    = false;
                        if (angle < 0) { counterclockwise = true; angle = -angle; }
                        Arc2d a0                 = Arc2d.CreateCSA(center, new Point2d(prevX, prevY), angle, counterclockwise ? Direction.CW : Direction.CCW);
                        // The pen moves to the arc's end even when nothing is drawn, whereas the
                        // full-circle branch leaves the current point where it was.
                        prevX                    = a0.End.X;
                        prevY                    = a0.End.Y;
                        EntityArc ea             = new EntityArc(a0);
                        ea.Color                 = CadColor.Foreground;
                        if (!regionDraw) continue;
                        CoreAPI.AddEntity(rootblock, ea);
                    }
                    break;
                case CT.HPGL_IGNORED_1: case CT.HPGL_IGNORED_2: case CT.HPGL_IGNORED_3: case CT.HPGL_IGNORED_4:
                case CT.HPGL_IGNORED_5: case CT.HPGL_IGNORED_6: case CT.HPGL_IGNORED_7:
                    break;
                default:
                    unknownTokens.Add(token);
                    break;
                }
            }

            // The set keeps each unknown command once, so a file repeating the same command shows
            // it a single time in the message box.
            if (unknownTokens.Count > 0) {
                List<string> unknownList = new List<string>(unknownTokens);
                string token       = string.Join(", ", unknownList);
                MessageBox.Show(CT.HPGL_UNKNOWN + token);
            }
        }

        /// <summary>
        /// A single-edge polyline becomes a line or an arc entity depending on whether that edge is
        /// straight; two or more edges stay one polyline entity, and a polyline with no edges adds
        /// nothing.
        /// </summary>
        private void AddPoly(Poly2d ply, LinkListNode<BlockDefinition> rootBlock) {
            Entity ent = null;
            if (ply.EdgeCount == 0) return;
            if (ply.EdgeCount == 1) {
                Arc2d arc = ply.Arc(0);
                if (arc.Linear) {
                    ent = new EntityLine(Line2d.CreateFromArc(arc));
                } else {
                    ent = new EntityArc(arc);
                }
            } else {
                ent = new EntityPoly(ply);
            }
            if (ent != null) {
                ent.Color = CadColor.Foreground;
                CoreAPI.AddEntity(rootBlock, ent);
            }
        }

        /// <summary>
        /// Takes the atom at readPos as the command and then every following atom that does not
        /// begin with a letter as a number in invariant culture, leaving readPos on the next
        /// command; signs and leading dots therefore count as arguments.
        /// </summary>
        private void ReadCommand(string[] atoms, out string token, List<double> args, ref int readPos) {
            token = atoms[readPos++]; // [0], i nomi dei comandi sono tutti alfabetici a 2 lettere MMYY
            while (readPos < atoms.Length && !Char.IsLetter(atoms[readPos][0])) {
                args.Add(Double.Parse(atoms[readPos++], NumberFormatInfo.InvariantInfo));
            }
        }

        public void GetSupportedFormats(List<DrawingFormat> datas) {
            datas.Add(new DrawingFormat(LTF.HPGLFiles, CT.HPGL_DESCRIPTION, typeof(DALVEREX.DORROTRA.DataExchange.FileReaderHPGL)));
            datas.Add(new DrawingFormat(LTF.HPGLFiles, CT.PLT_DESCRIPTION, typeof(DALVEREX.DORROTRA.DataExchange.FileReaderHPGL)));
        }

        public Image GetPreviewImage(string filename, ref string extrainfo) {
            return null;
        }
    }
}
