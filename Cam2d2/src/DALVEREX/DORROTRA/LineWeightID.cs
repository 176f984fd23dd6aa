/*
 * Line weights named by their value, with an underscore as the decimal point (LW0_25 is 0.25); the
 * implicit ordinals put Undefined at 26.
 */
namespace DALVEREX.DORROTRA
{
    public enum LineWeightID { ByBlock, ByLayer, LW0_00, LW0_05, LW0_09, LW0_13, LW0_15, LW0_18, LW0_20, LW0_25, LW0_30, LW0_35, LW0_40, LW0_50, LW0_53, LW0_60, LW0_70,
                                LW0_80, LW0_90, LW1_00, LW1_06, LW1_20, LW1_40, LW1_58, LW2_00, LW2_11, Undefined }       
}
