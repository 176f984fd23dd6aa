#region Using directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Turtle;

#endregion

namespace DALVEREX.DORROTRA
{
	public class Selection : IEnumerable<Entity>
	{
		List<DALVEREX.Genamo.LinkListNode<Entity>> nodes;
		Drawing drawing;
		public Selection(Drawing drawing)
		{
			this.drawing = drawing;
			nodes = GetSelectedNodes();
		}

		public int Count {
			get { return nodes.Count; }
		}

		public Entity this[int index] {
			get { return nodes[index].Data; }
		}

		List<DALVEREX.Genamo.LinkListNode<Entity>> GetSelectedNodes()
		{
			List<DALVEREX.Genamo.LinkListNode<Entity>> el = new List<DALVEREX.Genamo.LinkListNode<Entity>>();
			CoreAPI.TraverseEntities(drawing.ModelSpace.Data, delegate(DALVEREX.Genamo.LinkListNode<Entity> ient) {
				if (ient.Data.Selected) el.Add(ient);
			});
			return el;
		}

		public void ModifyEntities(Action<Entity> action)
		{
			ModifyEntities(action, null);
		}
		
		public void ModifyEntities(Action<Entity> action, string undostep)
		{
			drawing.CreateRegenData();
			
			foreach (var i in nodes) {
				var ent = i.Data;
				var entcopy = ent.Copy();
				action(entcopy);
				ent.Block.Data.ReplaceEntity(i, entcopy);
                entcopy.Selected = true;
			}

			if (undostep != null)
            {
                drawing.UndoStep(undostep);
            }
			
			CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
		}
		
		public IEnumerator<Entity> GetEnumerator()
		{
			foreach (var v in nodes) {
				yield return v.Data;
			}
		}
		
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			foreach (var v in nodes) {
				yield return v.Data;
			}
		}
	}
}
