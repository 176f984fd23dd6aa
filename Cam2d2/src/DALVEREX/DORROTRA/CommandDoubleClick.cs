/*
 * Runs the double-click handler of the entity held in a shared static list node, passing the node
 * itself.
 */
namespace DALVEREX.DORROTRA
{
public class CommandDoubleClick : IUserCommand
	{
		internal static DALVEREX.Genamo.LinkListNode<Entity> doubleclicked_entity;
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = ad.ajm.xbk();
			unique_id = ad.ajm.ocd();
		}
		public void Execute()
		{
			// Does nothing when no node has been stored.
			if (CommandDoubleClick.doubleclicked_entity == null)
			{
				return;
			}
			CommandDoubleClick.doubleclicked_entity.Data.OnDoubleClick(CommandDoubleClick.doubleclicked_entity);
		}
	}
}
