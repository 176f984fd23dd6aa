namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// The values of StockForm.StockMode: None is no stock.
	/// </summary>
	public static class EnumStockMode
	{
		public const int None = 0;
	}
}
