/*
 * A callback that takes no arguments and returns nothing.
 */
namespace Cam2d2.Bev5xV2
{
	internal delegate void CommandDelegate();
}
