/*
 * Plot colour and line weight modes, each defaulting to its first member.
 */
namespace DALVEREX.DORROTRA
{
    public enum PlotColorMode {BlackAndWhite, GrayScale, Color }
    public enum PlotLineWeightMode { ByObject, ByValue }
}
