/*
 * Command that turns selected circles, and closed polylines, ellipses or splines that IsCircular
 * accepts, into placed part entities. Radii are rounded to two decimals and sorted, and one
 * ring-shaped part with its own colour is made for each distinct radius. Each circle then gets a
 * placement of that part, translated to its centre. Existing parts in the selection are ignored,
 * and the selected entities stay in the drawing.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using NestCNSMelbelia;

namespace Cam2d2 {
    public class HoleDetector : DALVEREX.DORROTRA.IUserCommand {
		public void Execute() {
            DetectCircles();
        }

        public void GetCommandInfo(out string name, out string unique_id, ref DALVEREX.DORROTRA.ShortCutEx shortkey) {
            name = ad.ajm.sbr();
            unique_id = ad.ajm.sbs();
            DALVEREX.DORROTRA.CommandCustom.Add(unique_id, false);
        }


        void DetectCircles() {
			DALVEREX.DORROTRA.InputSelect inputobject = new DALVEREX.DORROTRA.InputSelect(DALVEREX.DORROTRA.LTF.SelectObjects, null, DALVEREX.DORROTRA.InputSelectStyle.UseExisting);
			if (inputobject.Activate() != DALVEREX.DORROTRA.InputResult.OK) {
				return;
			}


			List<Circle2d> circles = new List<Circle2d>();
			foreach (var n in inputobject.SelectedEntites) {
				// Parts are skipped, so selecting the command's own output again adds nothing for
				// them.
				if (n.Data is EntityPart) {
					continue;
				}
				if (n.Data is DALVEREX.DORROTRA.CAD.EntityCircle) {
					circles.Add(new Circle2d((n.Data as DALVEREX.DORROTRA.CAD.EntityCircle).Circle));
				} else if (n.Data is DALVEREX.DORROTRA.CAD.EntityPoly || n.Data is DALVEREX.DORROTRA.CAD.EntityEllipse || n.Data is DALVEREX.DORROTRA.CAD.EntitySpline) {
					Poly2d ptemp = n.Data.ToPoly();
					Circle2d res;
					if (ptemp.Closed && ptemp.IsCircular(out res, 0.9))
						circles.Add(res);
				}
			}

            foreach (var n in circles) {

				// Rounding groups nearly equal radii: 4.999 and 5.004 both become 5, so they share
				// one part and colour.
				n.Radius = Math.Round(n.Radius, 2);

			}

			// Sorting makes the colours follow increasing radius.
			circles.Sort((a, b) => a.Radius.CompareTo(b.Radius));

			// The first argument is random, so the colour sequence can differ between runs.
			ColorSmooth cs = new ColorSmooth(new Random().NextDouble(),0.5,0.8);

			// Keyed by the rounded radius: each key gets its part once, and every placement of
			// that radius reuses the definition.
			Dictionary<double, EntityPart> savedParts = new Dictionary<double, EntityPart>();
            foreach (var c in circles) {
                if(!savedParts.ContainsKey(c.Radius)) {
                    savedParts[c.Radius] = CreatePart(c.Radius);
                    savedParts[c.Radius].Part.Part.PartColor = cs.GetNextColor();
                }
            }

			foreach (var n in circles) {
                EntityPart curPart =null;
				if (savedParts.ContainsKey(n.Radius)) {
					curPart = savedParts[n.Radius];
				} else {
					curPart = CreatePart(n.Radius);
				}
				if (curPart!=null) {
                    Matrix2d tm2 = Matrix2d.CreateTranslation(n.Center.x, n.Center.y);

                    // Each placement shares the part definition and adds only the translation.
                    EntityPart newpart = new EntityPart(curPart.Part, tm2);
                    DALVEREX.DORROTRA.CoreAPI.AddEntity(DALVEREX.DORROTRA.CoreAPI.CurrentDrawing, newpart);
                }
            }

		}
        
        private EntityPart CreatePart(double radius) {
            Circle2d r = new Circle2d(0, 0, radius);
            // The ring is one unit wide, with the outer contour counter-clockwise and the inner
            // clockwise, as a part's outline and hole run; no cutting operation is attached here.
            Circle2d cl = new Circle2d(0, 0, radius + 1);
            Poly2d pl = cl.ToPoly();
            Poly2d pr = r.ToPoly();
            pl.Direction = Direction.CCW;
            pr.Direction = Direction.CW;
			return new EntityPart(new PartDef(new Region2d { pl, pr }, ad.ajm.fgc(), 1, 0, ContourFlags.None), new Matrix2d());
		}
    }
}
