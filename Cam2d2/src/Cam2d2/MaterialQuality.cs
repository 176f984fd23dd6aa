/*
 * Holds a named material grade with its cost. Instances sort by name, and both properties carry
 * LISPName attributes.
 */
using System;
using System.Xml.Serialization;


namespace Cam2d2
{
    [Serializable]
    public class MaterialQuality : IComparable
    {

        /// <summary>
        /// Cost keeps its default of zero.
        /// </summary>
        public MaterialQuality()
        {
            Name = "Standard";
        }


        [LISPName("*QualityName*", "")]
        public string Name { get; set; }

        [LISPName("*QualityCost*", "")]
        public double Cost { get; set; }


        public override string ToString()
        {
            return Name;
        }
        

        #region IComparable Members

        /// <summary>
        /// Uses string.CompareTo, which is culture-sensitive, so sorted qualities appear
        /// alphabetically by Name.
        /// </summary>
        public int CompareTo(object obj)
        {
            return Name.CompareTo((obj as MaterialQuality).Name);
        }

        #endregion
    }
}
