/*
 * Turns a text entity the user picks into an attribute definition. It adds an EntityAttDef built
 * from the text and lets AttDefForm edit it. If the form confirms, the original text is erased;
 * otherwise the new definition is erased.
 */
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
	internal class CommandAttDef : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.AttDef;
			unique_id = "JKL4";
			shortkey = new ShortCutEx(ShortKeys.CommandAttDef);
		}

		public void Execute()
		{
			Drawing drw = CoreAPI.GetDrawingOrExcept();
			CoreAPI.UnselectAll();

			LinkListNode<Entity> ss;

			// The filter lets only EntityText be picked.
			if (CoreAPI.SelectEntity(out ss, LTF.SelectTextEntity, null,
				new EntityFilterDelegate((Entity e) => 
				{
					if (e is EntityText)
					{
						return true;
					}

					return false;
					
				})) != InputResult.OK)
			{
				return;
			}

			EntityAttDef text = new EntityAttDef(ss.Data as EntityText, "BLABLBALBLALBALBAL", "bla'balbalbalbalba", false);
			LinkListNode<Entity> t = CoreAPI.AddEntity(drw, text);
			AttDefForm frm = new AttDefForm();			

			bool res = frm.ShowAttDefForm(t);

            if (res == true)
			{
				drw.EraseEntity(ss);
			}
			else
			{
				drw.EraseEntity(t);
			}
		}
	}
}
