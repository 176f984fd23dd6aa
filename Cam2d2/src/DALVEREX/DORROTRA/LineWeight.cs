using System;

namespace DALVEREX.DORROTRA
{
    #region LineWeight constants and functions

    /// <summary>
    /// Linewidth table converted to mm
    /// </summary>
    public static class LineWeight
    {
        /// <summary>
        /// Widths in mm, indexed by the integer value of LineWeightID. The first three entries are
        /// ByBlock, ByLayer and Default and have no width.
        /// </summary>
        private static double[] LineWeightTable =
		{
			0.00, // ByBlock
			0.00, // ByLayer
			0.00, // Default
			0.05,
			0.09,
			0.13,
			0.15,
			0.18,
			0.20,
			0.25,
			0.30,
			0.35,
			0.40,
			0.50,
			0.53,
			0.60,
			0.70,
			0.80,
			0.90,
			1.00,
			1.06,
			1.20,
			1.40,
			1.58,
			2.00,
			2.11,
		};

        /// <summary>
        /// Width of LineWeightID in millimeter
        /// </summary>
        /// <param name="id">Line weight id</param>
        /// <returns></returns>
        public static double LineWeightMillimeter(LineWeightID id)
        {
            int idx = (int)id;
            // Ids outside the table give a width of 0 instead of throwing.
            if (idx < 0 || idx >= LineWeightTable.Length)
            {
                return 0;
            }
            return LineWeightTable[idx];
        }

        /// <summary>
        /// Convert width in millimeters to nearest LineWeightId
        /// </summary>
        /// <param name="width">width in millimeters</param>
        /// <returns></returns>
        public static LineWeightID LineWeightIDFromWidth(double width)
        {
            // The search starts at Default and picks the entry whose midpoint to the next entry
            // lies above width. For example, 0.12 is below (0.09 + 0.13) / 2 = 0.11? No, so it
            // moves on, and it is below (0.13 + 0.15) / 2 = 0.14, which gives index 5 (0.13). A
            // width of 0.02 gives Default.
            for (int i = 2; i < LineWeightTable.Length - 1; i++)
            {
                double avg = (LineWeightTable[i] + LineWeightTable[i + 1]) / 2;
                if (width < avg)
                {
                    var ovalues = Enum.GetValues(typeof(LineWeightID));
                    // This takes the enum by position, so LineWeightID must list its members in
                    // table order.
                    return (LineWeightID)ovalues.GetValue(i);
                }
            }
            // Widths at or above the last midpoint map to the largest weight.
            return LineWeightID.LW2_11;
        }

        /// <summary>
        /// Users get the line width table
        /// </summary>
        public static double[] WidthTable
        {
            // The array itself is returned, so writes by callers change every lookup.
            get { return LineWeightTable; }
        }

        /// <summary>
        /// LineWeightID friendly name
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string LineWeightName(LineWeightID id)
        {
            switch (id)
            {
                case LineWeightID.ByBlock:
                    return LTF.ByBlock;
                case LineWeightID.ByLayer:
                    return LTF.ByLayer;
                default:
                    return Format.SmallDistToString(CoreAPI.CurrentDrawing, WidthTable[(int)id], -1, true, true);
            }
        }
    }
    #endregion
}
