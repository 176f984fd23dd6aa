using System;
using System.ComponentModel;
using System.Globalization;
using DALVEREX.DORROTRA;

namespace NestCNSMelbelia
{
    /// <summary>
    /// Shows a sheet value in the property grid with two decimals; typed text is read back through
    /// Format.ParseReal.
    /// </summary>
    class CostConverter : DoubleConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is double && destinationType == typeof(string))
                return Format.RealToString((double)value, 2);
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string s = value as string;
            if (s != null)
                return Format.ParseReal(s);
            return base.ConvertFrom(context, culture, value);
        }
    }
}

namespace NestCNSMelbelia
{
    /// <summary>
    /// Shows a distance in the sheet property grid. The property has already turned it into the
    /// drawing's unit, so only the drawing's linear precision is applied; typed text is read back
    /// through Format.ParseReal.
    /// </summary>
    class DistConverter : DoubleConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is double && destinationType == typeof(string))
                return Format.RealToString((double)value, CoreAPI.CurrentDrawing.Variables.LinearPrecision);
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string s = value as string;
            if (s != null)
                return Format.ParseReal(s);
            return base.ConvertFrom(context, culture, value);
        }
    }
}

namespace NestCNSMelbelia
{
    using System.Collections.Generic;
    using DALVEREX.Genamo;
    using DALVEREX.DORROTRA;

    /// <summary>
    /// One engine solution: its figures for the result list and one SolutionSheet per physical
    /// sheet, which AddToDrawing places in the drawing.
    /// </summary>
    class Solution
    {
        public string Name;
        public CNS.Solution CNSSolution;
        public string Ratio, LastWidth, LastHeight;
        public int Layouts, Sheets, Parts, Fillers, totparts;
        public List<SolutionSheet> SheetSolutions = new List<SolutionSheet>();

        public Solution(string name, CNS.Solution solution)
        {
            Name = name;
            CNSSolution = solution;
        }

        public void AddSheetSolution(SolutionSheet s)
        {
            SheetSolutions.Add(s);
        }

        /// <summary>
        /// Puts each solution sheet in the drawing: the first use of a sheet nests on the sheet
        /// itself, every further use on a copy of it set gap to the right of the last one. The parts
        /// are copies of their part entities moved by their matrices (and the copy's offset).
        /// Each sheet adds to es a list of the sheet node followed by its part nodes. redraw and
        /// softRedraw refresh the view afterwards (the LISP caller passes neither).
        /// </summary>
        public void AddToDrawing(double gap, bool redraw, bool softRedraw, List<List<object>> es)
        {
            Dictionary<SheetProperties, int> used = new Dictionary<SheetProperties, int>();
            Dictionary<SheetProperties, double> right = new Dictionary<SheetProperties, double>();
            foreach (SolutionSheet ss in SheetSolutions)
            {
                SheetProperties sp = ss.Sheets[0];
                int k;
                used.TryGetValue(sp, out k);
                used[sp] = k + 1;
                if (!right.ContainsKey(sp)) right[sp] = sp.bborig.Right;
                Vector2d pos;
                LinkListNode<Entity> sheetnode;
                if (k < sp.Copies.Count)
                {
                    pos = sp.Positions[k];
                    sheetnode = sp.Copies[k];
                }
                else
                {
                    pos = new Vector2d(right[sp] + gap - sp.bborig.Left, 0);
                    right[sp] += gap + sp.bborig.Width;
                    Entity sc = sp.n.Data.Copy();
                    sc.Transform(Matrix2d.CreateTranslation(pos.x, pos.y));
                    sheetnode = CoreAPI.AddEntity(CoreAPI.CurrentDrawing, sc);
                    sp.Positions.Add(pos);
                    sp.Copies.Add(sheetnode);
                }
                List<object> added = new List<object> { sheetnode };
                for (int i = 0; i < ss.Parts.Count; i++)
                {
                    Entity e = ss.Parts[i].partnode.Data.Copy();
                    e.Transform(ss.PartMatrix[i] * Matrix2d.CreateTranslation(pos.x, pos.y));
                    added.Add(CoreAPI.AddEntity(CoreAPI.CurrentDrawing, e));
                }
                es.Add(added);
            }
            if (redraw) CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            else if (softRedraw) CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
        }
    }
}
