/*
 * Two attribute types keep the text given at construction and, whenever Description or DisplayName
 * is read, return that text passed through Translator.GetString rather than the raw string.
 */
using System;
using System.ComponentModel;
using DALVEREX.DORROTRA;

namespace NestCNSMelbelia
{
    public class CustomDescriptionAttribute : DescriptionAttribute
    {
        public CustomDescriptionAttribute(string displayName)
            : base(displayName)
            {
            }

        public override String Description
            {
            get
                {
                // The lookup runs on every read, so the result reflects Translator at that moment
                // and is not fixed when the attribute is built.
                return Translator.GetString(base.Description);
                }
            }
        }

    public class CustomDisplayNameAttribute : DisplayNameAttribute
        {
        public CustomDisplayNameAttribute(string displayName)
            : base(displayName)
            {
            }

        public override string DisplayName
            {
            get
                {
                return Translator.GetString(base.DisplayName);
                }
            }
        }
    }
