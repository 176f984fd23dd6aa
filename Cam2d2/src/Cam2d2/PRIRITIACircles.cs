/*
 * Command that replaces selected circles, and any selected entity whose closed outline IsCircular
 * accepts, with placements of standard ring parts. Every radius is snapped to the nearest of 10,
 * 9, 7, 5 and 3. Five parts with a cutting operation are built for those sizes, and each circle
 * gets a placement translated to its centre. The recognised entities are erased at the end.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using NestCNSMelbelia;

namespace Cam2d2 {
    public class PRIRITIACircles : DALVEREX.DORROTRA.IUserCommand {
        public void Execute() {
            DetectCircles();
        }

        public void GetCommandInfo(out string name, out string unique_id, ref DALVEREX.DORROTRA.ShortCutEx shortkey) {
            name = ad.ajm.sbp();
            unique_id = ad.ajm.sbq();
            DALVEREX.DORROTRA.CommandCustom.Add(unique_id, true); 
        }


        void DetectCircles() {
			DALVEREX.DORROTRA.InputSelect inputobject = new DALVEREX.DORROTRA.InputSelect(DALVEREX.DORROTRA.LTF.SelectObjects, null, DALVEREX.DORROTRA.InputSelectStyle.UseExisting);
			if (inputobject.Activate() != DALVEREX.DORROTRA.InputResult.OK) {
				return;
			}


			List<Circle2d> circles = new List<Circle2d>();
			// found keeps the source entity of every recognised circle for the erase at the end.
			List<LinkListNode<DALVEREX.DORROTRA.Entity>> found = new List<LinkListNode<DALVEREX.DORROTRA.Entity>>();
			foreach (var n in inputobject.SelectedEntites) {
				if (n.Data is DALVEREX.DORROTRA.CAD.EntityCircle) {
					circles.Add(new Circle2d((n.Data as DALVEREX.DORROTRA.CAD.EntityCircle).Circle));
					found.Add(n);
				} else {
					// Every other entity type, including existing parts, is tried through its
					// outline.
					Poly2d ptemp = n.Data.ToPoly();
					Circle2d res;
					if (ptemp.Closed && ptemp.IsCircular(out res, 0.9)) {
						circles.Add(res);
						found.Add(n);
					}
				}
			}

            // Every radius is snapped, however far off it is. Ties go to the size tested first, so
            // 8 becomes 9, 6 becomes 7 and 50 becomes 10.
            foreach (var n in circles) {

                double d1 = Math.Abs(10 - n.Radius);
                double d2 = Math.Abs(9 - n.Radius);
                double d3 = Math.Abs(7 - n.Radius);
                double d4 = Math.Abs(5 - n.Radius);
                double d5 = Math.Abs(3 - n.Radius);

                if(d1<=d2 && d1<=d3 && d1<=d4 && d1<=d5) {
                    n.Radius = 10;
                }else if (d2 <= d1 && d2 <= d3 && d2 <= d4 && d2 <= d5) {
                    n.Radius = 9;
                }else if (d3 <= d2 && d3 <= d1 && d3 <= d4 && d3 <= d5) {
                    n.Radius = 7;
                }else if (d4 <= d2 && d4 <= d3 && d4 <= d1 && d4 <= d5) {
                    n.Radius = 5;
                }else {
                    n.Radius = 3;
                }
            }

			circles.Sort((a, b) => a.Radius.CompareTo(b.Radius));


			// All five parts are built on every run, even for sizes with no matching circle.
			EntityPart p1 = CreatePart(10);
			EntityPart p2 = CreatePart(9);
			EntityPart p3 = CreatePart(7);
			EntityPart p4 = CreatePart(5);
			EntityPart p5 = CreatePart(3);
			
			// The radii were set to these exact values above, so the exact comparisons match every
			// circle.
			foreach (var n in circles) {
                EntityPart curPart =null;
                if(n.Radius==10) {
                    curPart = p1;
                }else if (n.Radius == 9) {
                    curPart = p2;
                }else if (n.Radius == 7) {
                    curPart = p3;
                }else if (n.Radius == 5) {
                    curPart = p4;
                }else if(n.Radius==3) {
                    curPart = p5;
                }
                if(curPart!=null) {
                    Matrix2d tm2 = Matrix2d.CreateTranslation(n.Center.x, n.Center.y);

                    EntityPart newpart = new EntityPart(curPart.Part, tm2);
                    DALVEREX.DORROTRA.CoreAPI.AddEntity(DALVEREX.DORROTRA.CoreAPI.CurrentDrawing, newpart);
                }
            }

            // Only the entities recognised as circles are erased; the rest of the selection stays.
            DALVEREX.DORROTRA.CoreAPI.CurrentDrawing.EraseEntities(found);

		}
        
        /// <summary>
        /// Compared with HoleDetector's ring, the outer contour runs clockwise and the inner one
        /// counter-clockwise. A cutting operation is also attached: a Lead with fixed values inside
        /// a PrepCut on the contour, with the tool on the right.
        /// </summary>
        private EntityPart CreatePart(double radius) {
            Circle2d r = new Circle2d(0, 0, radius);
            Circle2d cl = new Circle2d(0, 0, radius + 1);
            Poly2d pl = cl.ToPoly();
            Poly2d pr = r.ToPoly();
            pl.Direction = Direction.CW;
            pr.Direction = Direction.CCW;
			EntityPart ep = new EntityPart(new PartDef(new Region2d { pl, pr }, ad.ajm.fgc(), 1, 0, ContourFlags.None), new Matrix2d());
			Lead l = new Lead(ad.ajm.jdp(), 3, 0, Calc.DEG2RAD * 100, 2, 0, Calc.DEG2RAD * 100, -0.2, PiercingType.AirStart);


			PrepCut pc = new PrepCut(ep.Part.Part, CuttingSource.Contour, 1, 0, 1, l, Compensation.ToolOnRight, ad.ajm.rxw());

			ep.Part.OperationsAdd(pc);
			return ep;
		}
    }
}
