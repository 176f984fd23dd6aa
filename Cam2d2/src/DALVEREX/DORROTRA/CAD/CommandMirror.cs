/*
 * Mirrors a selection of entities across a line given by two picked points. The combined extents
 * of the selection supply the default first point, and InputMirror previews the mirrored copies
 * while the second point is tracked. Each entity is converted through the mirror matrix into new
 * entities that are added to the drawing. The user is then asked whether to keep the originals,
 * and answering No erases them.
 */
using System;
using System.Collections.Generic;
using Turtle;
using System.Windows.Forms;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD {
	/// <summary>
	/// The command name comes from LTF.Mirror and the id string is returned unchanged; the shortcut
	/// reference is left as passed in.
	/// </summary>
	class CommandMirror : IUserCommand {
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey) {
			name = LTF.Mirror;
			unique_id = "105144838_212348175_356020731_405467905";
		}

		public void Execute() {
			Drawing drawing = CoreAPI.GetDrawingOrExcept();
			MirrorSelect select = new MirrorSelect();
			// The selection is kept after Activate so SelectedEntites stays available for the
			// preview, the copies and the optional erase; UnselectAll at the end clears it.
			select.DeselectObjectAfter = false;
			if (select.Activate() == InputResult.OK) {
				// An empty selection returns here, before UnselectAll at the end of the method is
				// reached.
				if (select.SelectedEntites.Count <= 0) {
					return;
				}

				Extents2d extents = new Extents2d();
				foreach (LinkListNode<Entity> selectedEntity in select.SelectedEntites) {
					extents.Append(selectedEntity.Data.Extents);
				}
				// The center of the combined extents of the selection is the default first point.
				// For example, extents (0,0)-(10,4) give (5,2), which is used when the default
				// answer is accepted.
				Point2d center = extents.Center;

				Point2d mirrorStart;
				InputResult mirrorStartResult = CoreAPI.GetPoint(out mirrorStart, center, LTF.SpecifyBasePoint);

				// Default counts as success, so accepting the proposed center works the same as
				// picking a point.
				if (mirrorStartResult == InputResult.OK || mirrorStartResult == InputResult.Default) {
					CoreAPI.CurrentDrawing.Variables.LastPoint = mirrorStart;
					InputMirror inmir = new InputMirror(select.SelectedEntites, mirrorStart);
					CoreAPI.Echo(inmir.MakePrompt(LTF.SpecifySecondPoint));
					if (inmir.Activate() == InputResult.OK) {
						CoreAPI.EchoLine(Format.PointToString(drawing, inmir.SelectedPoint, false));
						// The mirror line runs from the first point to the second point, and the
						// same matrix is used in the preview in InputMirror.
						Matrix2d tmatrix = Matrix2d.CreateMirroring(mirrorStart, inmir.SelectedPoint);
						List<LinkListNode<Entity>> trans_ents = new List<LinkListNode<Entity>>();
						foreach (LinkListNode<Entity> selectedEntity in select.SelectedEntites) {
							List<Entity> mirror_entities = new List<Entity>();
							// TransformConvert fills a list rather than returning one entity, so
							// one source entity may give zero or several mirrored entities, and
							// each is added to the drawing.
							selectedEntity.Data.TransformConvert(tmatrix, mirror_entities);
							foreach (Entity mirror_entity in mirror_entities) {
								trans_ents.Add(CoreAPI.AddEntity(drawing, mirror_entity));
							}
						}
						CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
						// The mirrored copies already exist at this point; answering No only
						// erases the originals.
						if (MessageBox.Show(LTF.KeepOriginal, LTF.Mirror, MessageBoxButtons.YesNo) == DialogResult.No) {
							drawing.EraseEntities(select.SelectedEntites);
						}
						CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
					}
				}
			}
			CoreAPI.UnselectAll();
		}

		/// <summary>
		/// InputMirror is a point input whose preview shows every entity mirrored across the line
		/// from the base point to the cursor.
		/// </summary>
		internal class InputMirror : InputPoint {
			List<LinkListNode<Entity>> entities;

			internal InputMirror(List<LinkListNode<Entity>> entities, Point2d basepoint)
				: base(basepoint, GetPointFlags.None, null) {
				this.entities = entities;
			}

			/// <summary>
			/// The mirror matrix is rebuilt from BasePoint and the tracking point on every paint,
			/// so the preview follows the cursor.
			/// </summary>
			protected override void OnPaintTempGraphics(XORDrawer s) {
				Matrix2d tmatrix = Matrix2d.CreateMirroring(BasePoint, s.TrackingPoint);
				Painter p = s.GetPainter();
				RegenData rd = CoreAPI.CurrentDrawing.CreateRegenData();
				using (new DirectSketch(p, new Matrix2d())) {
					foreach (LinkListNode<Entity> entity in entities) {
						Transform2 transform = p.Transform;
						// Each entity is drawn with its final transform under the mirror composed
						// with the painter's current transform. The saved transform is restored
						// after each entity so the transforms do not build up across the loop.
						p.Transform = DirectDrawUtil.MatrixToTransform(entity.Data.GetFinalTransformMatrix(tmatrix)) * transform;
						entity.Data.DirectDraw(p, rd, DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
						p.Transform = transform;
					}
				}

				// The mirror axis is drawn as a line from the base point to the cursor before the
				// base class adds its own temporary graphics.
				s.DrawWorldLine(BasePoint, s.TrackingPoint);
				base.OnPaintTempGraphics(s);
			}
		}

	}

	/// <summary>
	/// MirrorSelect is a selection input that uses the select-objects prompt and
	/// InputSelectStyle.UseExisting; its option overrides only pass through to the base class.
	/// </summary>
	class MirrorSelect : InputSelect {
		public MirrorSelect()
			: base(LTF.SelectObjects, null, InputSelectStyle.UseExisting) {
		}

		public override void GetCmdOptions(List<CmdOption> res) {
			base.GetCmdOptions(res);
		}

		public override void OnCmdOption(CmdOption opt) {
			base.OnCmdOption(opt);
		}
	}

}
