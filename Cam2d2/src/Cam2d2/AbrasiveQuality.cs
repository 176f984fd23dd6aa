/*
 * Describes an abrasive by a display name and a numeric value, and offers five preset abrasives.
 * Equality, hashing, sorting and the string form all use Name alone, so Value never affects
 * identity. The parameterless constructor leaves both properties unset for callers or serializers
 * to fill.
 */
using System;

namespace Cam2d2
{
    [Serializable()]
    public class AbrasiveQuality : IComparable
    {
        #region + Standard Qualities +

        /// <summary>
        /// Barton Garnet 80 Mesh
        /// </summary>
        public static AbrasiveQuality BartonGarnet80
        {
            // Each read builds a new instance, so changing a returned Value never alters later
            // reads.
            get { return new AbrasiveQuality("Barton Garnet 80 Mesh", 0.99); }
        }
        /// <summary>
        /// GMA NYA Garnet 80 Mesh
        /// </summary>
        public static AbrasiveQuality GMAGarnet80
        {
            get { return new AbrasiveQuality("GMA NYA Garnet 80 Mesh", 0.92); }
        }
        /// <summary>
        /// Indian Garnet 80 Mesh
        /// </summary>
        public static AbrasiveQuality IndianGarnet80
        {
            get { return new AbrasiveQuality("Indian Garnet 80 Mesh", 0.9); }
        }
        /// <summary>
        /// Olivine 120 Mesh
        /// </summary>
        public static AbrasiveQuality Olivine120
        {
            get { return new AbrasiveQuality("Olivine 120 Mesh", 0.86); }
        }
        /// <summary>
        /// Recycled Crushed Glass
        /// </summary>
        public static AbrasiveQuality CrushedGlass
        {
            get { return new AbrasiveQuality("Recycled Crushed Glass", 0.84); }
        }
        #endregion
        public AbrasiveQuality()
        {

        }
        public AbrasiveQuality(string n, double v)
        {
            this.Name = n;
            this.Value = v;
        }

        public string Name { get; set; }

        public double Value { get; set; }

        #region Methods

        public override string ToString()
        {
            return Name;
        }
        public override bool Equals(object obj)
        {
            AbrasiveQuality other = obj as AbrasiveQuality;
            // Two qualities with the same Name but different Values are equal; this instance's
            // Name must be non-null.
            return other != null && Name.Equals(other.Name);
        }
        public override int GetHashCode()
        {
            // Matches Equals by hashing Name only; a null Name hashes to 0.
            return Name == null ? 0 : Name.GetHashCode();
        }

        public int CompareTo(object obj)
        {
            // Sorts by Name using the current culture's rules; obj must be an AbrasiveQuality.
            return Name.CompareTo((obj as AbrasiveQuality).Name);
        }
        #endregion
    }
}
