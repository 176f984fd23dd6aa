/*
 * Represents a PostScript name object. Exec pushes a literal name as a copy; an executable name is
 * resolved through ps.ResolveIdentifier and the result is run while the name sits on the execution
 * stack. Equals treats a TString with the same text as equal, and the hash and clone are built
 * from the name text alone.
 */
namespace PSN
{
	public class TName : TAny
	{
		private string name;
		public TName(string _name, bool literal)
		{
			this.name = _name;
			this.Literal = literal;
		}
		public string NameString
		{
			get { return name;  }
		}
		public int Length
		{
			get { return name.Length; }
		}
		public override void Exec(ExecutionContext ps) {
			if (Literal) {
				ps.PushOpClone(this);
				return;
			}

			TAny t = ps.ResolveIdentifier(this); //does the work

			// The name is pushed before the resolved value runs and popped afterwards, so it stays
			// on the execution stack during that run.
			ps.PushExec(this);
			t.Exec(ps);
			ps.PopExec();
			return;
		}
		public override int GetHashCode()
		{
			return name.GetHashCode();
		}
		public override bool Equals(object obj)
		{
			// /MyDash cvx exec setdash
			//  must be true as it seems
			//  if the execution stack is not done in the lexer
			TName n = obj as TName;
			if (n != null)
			{
				return n.name == name;
			}

			TString n2 = obj as TString;
			if (n2 != null)
			{
				if (n2.CVSString() == name) return true;
			}

			return false;
		}
		public override object Clone()
		{
			return new TName(name, Literal);
		}
		public override string ToString()
		{
			return (Literal?"/":"") + name;
		}
		public override string CVSString()
		{
			return name;
		}
		public override string TypeString
		{
			get { return "nametype"; }
		}
		public new static TName Cast(TAny t)
		{
			TName ret = t as TName;
			if (!(t is TName)){
				throw new Stop(PostScriptError.typecheck, "Name expected but got " + t.TypeString);
			}
			return ret;
		}
	}
}
