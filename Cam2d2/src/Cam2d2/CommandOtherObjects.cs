/*
 * Lets the user pick drawing entities and then one part, and moves the picks into a new PartDef
 * built from that part's definition, in the part's own coordinates. Curve entities become joined
 * polys in OtherObjects; any other entity is copied, recolored magenta with a continuous line
 * type, and attached. The picked originals are then erased. Every part entity using the old
 * definition is replaced by one pointing at the new definition, and CAM entities are refreshed
 * last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;

namespace Cam2d2 {
    class CommandOtherObjects : IUserCommand {

        #region IUserCommand Members
		//These functions are generally small, because the logic is in API calls
		//It is important to check the return values of API calls!
		//these defines your user command.
        //you can get command info.
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			//make up a unique string
			unique_id = ad.ajm.rwu();
			name = LTF.AddOtherObjects;
		}

		public void Execute() {
			InputSelect iselect = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.Reselect);
			// Parts, cut orders and sheets are rejected so that only plain drawing objects can be
			// folded into a part definition.
			iselect.Filter += delegate (DALVEREX.DORROTRA.Entity ent) {
				if(ent is EntityPart) {
					return false;
				} else if(ent is EntityCutOrder) {
					return false;
				} else if(ent is EntitySheet) {
					return false;
				}
				return true;
			};

			//Prompt the user to select things. Then get the result.
			if(iselect.Activate() != InputResult.OK) {
				return;
			}

			// An OK result can still carry an empty selection, so this returns before a part is
			// requested.
			if (iselect.SelectedEntites.Count <= 0) {
				return;
			}

			//Select one part.
			var node = CamAPI.SelectPart();
			if(node == null) {
				return;
			}

			EntityPart part_ent = node.Data as EntityPart;

			PartDef part = new PartDef(part_ent.Part.Part);
			// The inverse of the part's placement matrix maps drawing coordinates into part-local
			// ones, so the added geometry lands where it was drawn once the part is placed again.
			Matrix2d m = part_ent.Matrix.Inverse;


			foreach(var selected_ent_node in iselect.SelectedEntites) {
				if (IsOtherObject(selected_ent_node.Data)) {
					var poly = selected_ent_node.Data.ToPoly();
					poly.Transform(m);

					part.OtherObjects.Add(new PartPoly(poly, null));
				} else {
					var ent = selected_ent_node.Data.Copy();
					ent.Transform(m);
					ent.LineType = CoreAPI.CurrentDrawing.Continuous;
					ent.Color = CadColor.Magenta;

					part.AttachedObjects.Add(ent);
				}
			}



			//part はローカルなパーツであるが、座標系はもとのパーツと統一されている。
			JoinOtherObjects(part);



			//もとのやつは捨てる
			CoreAPI.CurrentDrawing.EraseEntities(iselect.SelectedEntites);

			
			//part を必要ならコピーして、もとのパーツを置き換える。
			UpdateOterPartsToSamePartdef(part, part_ent);

			CamAPI.UpdateCAMEnts(-1);

		}

		/// <summary>
		/// Gathers every node whose part entity shares the original definition, then swaps each one
		/// for a copy. The dup map clones each original PartInstance only once, so entities that
		/// shared an instance still share one. Each clone's operations are also repointed to the
		/// new definition.
		/// </summary>
		private void UpdateOterPartsToSamePartdef(PartDef  newpartdef, EntityPart original_part) {
		
			//置き換え対象のパートを集める
			PartDef orgpartdef = original_part.Part.Part;

			List<LinkListNode<Entity>> partstoreplace = new List<LinkListNode<Entity>>();
			CoreAPI.TraverseEntities((LinkListNode<Entity> e) => {
				var partentity = e.Data as EntityPart;
				if (partentity != null && partentity.Part.Part == orgpartdef) {
					partstoreplace.Add(e);
				}
			});

			Dictionary<PartInstance, PartInstance> dup = new Dictionary<PartInstance, PartInstance>();

			foreach (var node in partstoreplace) {
				EntityPart orgent = node.Data as EntityPart;
				PartInstance newinstance;
				if (!dup.TryGetValue(orgent.Part, out newinstance)) {
					newinstance = new PartInstance(orgent.Part, true);
					newinstance.Part = newpartdef;
					dup[orgent.Part] = newinstance;
					foreach (PrepBase op in newinstance.Operations) {
						op.Part = newpartdef;
					}
				}

				EntityPart ent = new EntityPart(orgent);
				ent.Part = newinstance;

				CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, node, ent);
			}

		}


		/// <summary>
		/// Only these six curve types are converted to outline polys; anything else that was
		/// selected becomes an attached object instead.
		/// </summary>
		private static bool IsOtherObject(DALVEREX.DORROTRA.Entity e) {
			if (e is DALVEREX.DORROTRA.CAD.EntityPoly) {
				return true;
			}

			if (e is DALVEREX.DORROTRA.CAD.EntityLine) {
				return true;
			}

			if (e is DALVEREX.DORROTRA.CAD.EntityArc) {
				return true;
			}

			if (e is DALVEREX.DORROTRA.CAD.EntityCircle) {
				return true;
			}

			if (e is DALVEREX.DORROTRA.CAD.EntityEllipse) {
				return true;
			}

			if (e is EntitySpline) {
				return true;
			}
			return false;
		}




		private static void JoinOtherObjects(PartDef def) {
			//それが遊びを持った状態で閉じてない場合、
			//外形化してもうまく行かない。
			Join2d joiner = new Join2d();

			foreach (var po in def.OtherObjects) {
				joiner.Add(po.ToPoly());
			}

			Region2d result = joiner.Compute(1e-06);

			// The list is cleared only after Compute, because the joiner's inputs were read from
			// this same list.
			def.OtherObjects.Clear();

			foreach (Poly2d poly in result) {
				//あまりにも短いオブジェクトを除去する
				if (poly.IsLongerThan(0.001)) {
					def.OtherObjects.Add(new PartPoly(poly, null));
				}
			}
		}



		#endregion

	}
}
