/*
 * Pressure and abrasive change reasons numbered 1 to 12. No member is 0, so
 * default(ChangeBarGramReason) has no name.
 */
namespace Cam2d2.PostProcess
{
	public enum ChangeBarGramReason
	{
		PumpOnManualPressure = 1,
		PumpOnHigLowPressure = 2,
		PumpOnVariablePressure = 3,
		ChangeVariablePresure = 4,
		ChangeHighLowPressure = 5,
		ChangeVariablePressureAndVariableAbrasive = 6,
		ChangeHighLowPressureAndVariableAbrasive = 7,
		ChangeVariableAbrasive = 8,
		PumpOff = 9,
		ChangePressureAndAbrasiveManually = 10,
		ChangePresureManually = 11,
		ChangeAbrasiveManually = 12,
	}
}
