/*
 * Implementers supply OnDoubleClick, which takes nothing and returns nothing.
 */
namespace Cam2d2.Bev5xV2
{
	public interface ISupportDoubleClick
	{
		void OnDoubleClick();
	}
}
