namespace PSN
{
	/// <summary>
	/// Page and device operators; they hand the page to the Device.
	/// </summary>
	public static class OpDevice
	{
		// - showpage -: the page goes to the device, which then starts a clean one
		internal static void showpage(ExecutionContext ps)
		{
			ps.Interpreter.Device.PageDone();
			ps.Interpreter.Device.Clear();
			OpGraphicState.initgraphics(ps);
		}

		// - copypage -: the page goes to the device and stays as it is
		internal static void copypage(ExecutionContext ps)
		{
			ps.Interpreter.Device.PageDone();
		}

		// dict setpagedevice -: the device has one fixed page, so the request is dropped
		internal static void setpagedevice(ExecutionContext ps)
		{
			TDict.Cast(ps.PeekOp(-1));
			ps.PopOp(1);
			OpGraphicState.initgraphics(ps);
		}

		// - currentpagedevice dict: PageSize is the device's default clip in default user space
		internal static void currentpagedevice(ExecutionContext ps)
		{
			double x1, y1, x2, y2;
			ps.Interpreter.Device.DefaultClip(out x1, out y1, out x2, out y2);
			ps.Interpreter.Device.DefaultMatrix.ApplyInverse(ref x1, ref y1);
			ps.Interpreter.Device.DefaultMatrix.ApplyInverse(ref x2, ref y2);
			TDict d = new TDict(ps.CurrentMemory, 2);
			TArray size = new TArray(ps.CurrentMemory, 2, true);
			size.Put(0, new TReal(x2 - x1));
			size.Put(1, new TReal(y2 - y1));
			d.Put(new TName("PageSize", true), size);
			ps.PushOp(d);
		}

		public static void Register(Interpreter i)
		{
			i.RegisterSystemOp("showpage", showpage);
			i.RegisterSystemOp("copypage", copypage);
			i.RegisterSystemOp("setpagedevice", setpagedevice);
			i.RegisterSystemOp("currentpagedevice", currentpagedevice);
		}
	}
}
