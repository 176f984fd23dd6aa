/*
 * Records a type and form pair that was not loaded; two records are equal when both numbers match.
 */
using System;

namespace DALVEREXReader
{
    public class UnsupportedEntity
    {
        public int Type;
        public int Form;

        public UnsupportedEntity(int type, int form)
        {
            Type = type;
            Form = form;
        }

        public override bool Equals(object obj)
        {
            UnsupportedEntity uo = obj as UnsupportedEntity;
            if (uo != null)
                return uo.Type == this.Type && uo.Form == this.Form;
            else
                return base.Equals(obj);
        }

        /// <summary>
        /// Hashing on Type alone agrees with Equals, since equal records share a Type.
        /// </summary>
        public override int GetHashCode()
        {
            return Type.GetHashCode();
        }
    }
}
