using System.Collections.Generic;

/// <summary>An add-in: a command drawing a line and a parametric plate (its width given twice).</summary>
public static class TestAddIn
{
    public static void Init()
    {
        SELRATEC.API.RegisterCommand("selratec-test.line", "Line", null, delegate { SELRATEC.API.DrawLine(0, 0, 10, 0); });
        SELRATEC.PAR.RegisterParametricPart("selratec-test", "Plate", null,
            delegate (Dictionary<string, double> p) { return new List<object> { SELRATEC.PAR.Rectangle(0, 0, p["width"], p["height"]) }; },
            SELRATEC.PARVal.ParDist("width", 100), SELRATEC.PARVal.ParDist("height", 50), SELRATEC.PARVal.ParDist("width", 40));
    }
}
