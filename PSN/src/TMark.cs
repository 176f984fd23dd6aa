namespace PSN
{
	/// <summary>
	/// The mark pushed by mark, [ and &lt;&lt;; counttomark and the closing brackets look for it.
	/// </summary>
	public class TMark : TAny
	{
		public override void Exec(ExecutionContext ps)
		{
			ps.PushOp(this);
		}
		public override object Clone()
		{
			TMark t = new TMark();
			CopyTo(t);
			return t;
		}
		public override string ToString()
		{
			return "-mark-";
		}
		public override string TypeString
		{
			get { return "marktype"; }
		}
	}
}
