/*
 * Explodes selected entities into their parts. Execute gathers a selection and hands it to Apply.
 * For each entity, Apply adds whatever parts the explode produced, remaps the parts of an insert
 * to its referenced block, and erases the original only when the explode reports Done. Apply
 * returns how many entities could not be exploded, and Execute echoes that count only when it is
 * non-zero.
 */
using System.Collections.Generic;
using DALVEREX.Genamo;
using ad;
namespace DALVEREX.DORROTRA.CAD
{
	internal class CommandExplode : IUserCommand
	{
		public string ShellName
		{
			get
			{
				return ajm.yjh();
			}
		}

		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortcut)
		{
			name = LTF.Explode;
			unique_id = ajm.kux();
		}

		public void Execute()
		{
			Drawing currentDrawing = CoreAPI.CurrentDrawing;
			if (currentDrawing == null)
			{
				return;
			}
			InputSelect inputSelect = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
			int failed = 0;
			// A cancelled selection leaves failed at 0, so nothing is echoed.
			if (inputSelect.Activate() == InputResult.OK)
			{
				List<LinkListNode<Entity>> selectedEntites = inputSelect.SelectedEntites;
				failed = CommandExplode.Apply(currentDrawing, 0, selectedEntites);
			}
			if (failed != 0)
			{
				CoreAPI.EchoLine(failed.ToString() + ajm.dne() + LTF.ObjectsCouldNotBeExploded);
			}
		}

		/// <summary>
		/// numnotpossible is the starting failure count and is only added to; e.g. passing 0 with
		/// three entities, one of them not IExplodable, returns 1.
		/// </summary>
		public static int Apply(Drawing drw, int numnotpossible, List<LinkListNode<Entity>> sel)
		{
			foreach (LinkListNode<Entity> linkListNode in sel)
			{
				List<Entity> exploded = new List<Entity>();
				// Stays null unless Explode reported Done, and only then is the original erased.
				LinkListNode<Entity> linkListNode2 = null;
				IExplodable explodable = linkListNode.Data as IExplodable;
				if (explodable != null)
				{
					if (explodable.Explode(exploded, new Matrix2d(), false) != ActionBehaviour.Done)
					{
						numnotpossible++;
					}
					else
					{
						linkListNode2 = linkListNode;
					}
				}
				else
				{
					numnotpossible++;
				}
				// Any parts Explode produced are added even when it failed, because exploded is filled
				// before the result is checked.
				List<LinkListNode<Entity>> added = new List<LinkListNode<Entity>>();
				foreach (Entity entity in exploded)
				{
					added.Add(CoreAPI.AddEntity(drw, entity));
				}
				if (linkListNode2 != null)
				{
					if (linkListNode2.Data is EntityInsert)
					{
						EntityInsert entityInsert = linkListNode2.Data as EntityInsert;
						// The remap runs after every part has been added, because each part is
						// given the full added list.
						foreach (LinkListNode<Entity> linkListNode3 in added)
						{
							linkListNode3.Data.ParentBlockplodedRemap(entityInsert.ReferencedBlock, added);
						}
					}
					drw.EraseEntity(linkListNode2);
				}
			}
			return numnotpossible;
		}
	}
}
