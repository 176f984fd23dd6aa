namespace DALVEREX.Genamo
{
	/// <summary>
	/// A function of one variable for the searches in Calc; userdata is handed through.
	/// </summary>
	public delegate double NumericFunctionDelegate(double x, object userdata);
}
