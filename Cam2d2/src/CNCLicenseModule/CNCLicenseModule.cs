/*
 * License levels numbered None 0, CNCLite 1 and CNC 2.
 */
namespace CNCLicenseModule
{
	internal enum CNCLicenseModule
	{
		None,
		CNCLite,
		CNC
	}
}
