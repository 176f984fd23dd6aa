/*
 * Gives property-grid categories a display name from Translator, with the category key itself used
 * as the fallback.
 */
using System;
using System.Text;
using System.ComponentModel;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    class GlobalizedCategoryAttribute : CategoryAttribute
    {
        public GlobalizedCategoryAttribute()
        {
        }
        public GlobalizedCategoryAttribute(string name)
            : base(name)
        {
        }

        /// <summary>
        /// A null lookup result falls back to the untranslated key, so a category never shows as
        /// blank.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            string result = Translator.GetString(value);

            if (result != null)
                return result;

            return value;
        }
    }
}
