using System.Windows.Forms;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
	public class CommandLinetypeNew : IUserCommand
	{

		// ============================================================================================
		// Interface:

		public void Execute()
		{
			// Get the current drawing:
			Drawing drawing = CoreAPI.CurrentDrawing;
			if (drawing == null)
			{
				return;
			}

			using (LineTypeNewForm ltd = new LineTypeNewForm(GetPreselectedLinetype(drawing), true))
			{
				// Show it:
				if (ltd.ShowDialog() == DialogResult.OK)
				{
					RealizeLinetype(drawing, ltd.SelectedLineType);
				}
			}
		}

		/// <summary>
		/// Apply the given line type to the selected entities in a drawing.
		/// </summary>
		/// <param name="drawing"></param>
		/// <param name="lt"></param>
		private void RealizeLinetype(Drawing drawing, LineTypeID lt)
		{
			if (lt == LineTypeID.Undefined)
			{
				return;
			}
			LinkListNode<Entity> node = drawing.ModelSpace.Data.Entities.First;
			bool noneSelected = true;
			// The Undefined check in the loop condition never changes inside it, so only the node
			// test ends the walk.
			while (node != null && lt != LineTypeID.Undefined)
			{
				if (node.Data.Selected)
				{
					noneSelected = false;
					// Entities that already have the chosen type are left alone, so no replacement
					// happens for them.
					if (node.Data.LineTypeID != lt)
					{
						// The type is set on a copy that then takes the node's place through
						// CoreAPI, not on the entity in the list.
						Entity replacewith = node.Data.Copy();
						replacewith.LineTypeID = lt;
						CoreAPI.ReplaceEntity(drawing, node, replacewith);
					}
				}
				node = node.Next;
			}
			// With no entity selected the choice becomes the drawing's default for new entities
			// instead.
			if (noneSelected)
			{
				drawing.Variables.CurrentLineTypeID = lt;
			}
		}

		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			// The name of the command:
			name = LTF.Linetype;
			// A unique identifier:
			unique_id = this.GetType().FullName;
		}

		/// <summary>
		/// Selection state of the given drawing. This is not the actual line type
		/// of the items, but is used when creating new items.
		/// </summary>
		/// <param name="d"></param>
		/// <returns></returns>
		private LineTypeID GetPreselectedLinetype(Drawing d)
		{
			LineTypeID id = LineTypeID.Undefined;

			// If there are selected objects with different line
			// types, we don't know which one to choose:

			LinkListNode<Entity> node = d.ModelSpace.Data.Entities.First;
			while (node != null)
			{
				// The first selected entity sets id; a later selected one with a different type
				// makes the result Undefined.
				if (node.Data.Selected && node.Data.LineTypeID != id)
				{
					if (id != LineTypeID.Undefined)
					{
						return LineTypeID.Undefined;
					}
					id = node.Data.LineTypeID;
				}
				node = node.Next;
			}

			// Nothing selected falls back to the drawing's current default, so the dialog opens on
			// it.
			if (id == LineTypeID.Undefined)
			{
				id = d.Variables.CurrentLineTypeID;
			}
			return id;
		}

		/// <summary>
		/// Ask the user which of the given linetypes to use.
		/// </summary>
		/// <param name="id"></param>
		/// <param name="preselected"></param>
		/// <returns></returns>
		public static bool GetLinetype(out LineTypeID id, LineTypeID preselected, bool useLogical)
		{
			using (LineTypeNewForm ltd = new LineTypeNewForm(preselected, useLogical))
			{
				// Show it:
				if (ltd.ShowDialog() == DialogResult.OK)
				{
					// Ok pressed
					id = ltd.SelectedLineType;
					return true;
				}
			}
			// Cancel or any other result leaves id Undefined and returns false.
			id = LineTypeID.Undefined;
			return false;
		}
	}
}
