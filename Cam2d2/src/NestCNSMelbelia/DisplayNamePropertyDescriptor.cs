/*
 * Wraps an existing property descriptor so a property grid shows it under another name. Reading,
 * writing, resetting and serializing all pass straight through to the wrapped descriptor.
 */
using System;
using System.ComponentModel;

namespace NestCNSMelbelia
{
    /// <summary>
    /// A property shown in the property grid under another name; all else is the wrapped one's.
    /// </summary>
    internal class DisplayNamePropertyDescriptor : PropertyDescriptor
    {
        readonly PropertyDescriptor inner;
        readonly string displayname;

        /// <summary>
        /// base(inner) copies the wrapped descriptor's name and attributes, so its category,
        /// description and real property name stay the same.
        /// </summary>
        public DisplayNamePropertyDescriptor(PropertyDescriptor inner, string displayname) : base(inner)
        {
            this.inner = inner;
            this.displayname = displayname;
        }

        /// <summary>
        /// A null or empty display name falls back to the wrapped descriptor's own display name.
        /// </summary>
        public override string DisplayName { get { return string.IsNullOrEmpty(displayname) ? inner.DisplayName : displayname; } }
        public override Type ComponentType { get { return inner.ComponentType; } }
        public override bool IsReadOnly { get { return inner.IsReadOnly; } }
        public override Type PropertyType { get { return inner.PropertyType; } }
        public override bool CanResetValue(object component) { return inner.CanResetValue(component); }
        public override object GetValue(object component) { return inner.GetValue(component); }
        public override void ResetValue(object component) { inner.ResetValue(component); }
        public override void SetValue(object component, object value) { inner.SetValue(component, value); }
        public override bool ShouldSerializeValue(object component) { return inner.ShouldSerializeValue(component); }
    }
}
