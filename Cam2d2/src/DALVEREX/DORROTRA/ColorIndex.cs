namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// The colour numbers the CAM module draws its objects in (Cam2d2.CAMColors), as the plot
    /// styles name them.
    /// </summary>
    public enum ColorIndex
    {
        Cutting = Cam2d2.CAMColors.RGBCutting,
        Marking = Cam2d2.CAMColors.RGBMarking,
        Sheet = Cam2d2.CAMColors.RGBSheet,
        Rapid = Cam2d2.CAMColors.RGBRapid,
        Lead = Cam2d2.CAMColors.RGBLead,
        Part = Cam2d2.CAMColors.RGBPart,
        Inkjet = Cam2d2.CAMColors.RGBInkjetCut,
        CutOrder = Cam2d2.CAMColors.RGBCutOrder,
        SuppressedPart = Cam2d2.CAMColors.RGBGhostParts
    }
}
