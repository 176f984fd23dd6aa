/*
 * Makes the properties of derived objects show in a property grid under translated names. The grid
 * asks the object, as an ICustomTypeDescriptor, for its properties, and GetProperties wraps each
 * standard descriptor in a GlobalizedPropertyDescriptor that forwards every call to it except
 * DisplayName and Description. All other ICustomTypeDescriptor members return what TypeDescriptor
 * gives with custom type descriptors turned off (the true argument), which keeps TypeDescriptor
 * from calling back into this object without end. Translation runs each time the grid reads a
 * text, not once when the descriptors are built.
 */
using System;
using System.ComponentModel;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
    /// <summary>
    /// Base of the objects shown in property grids: each property's display name and description
    /// go through the Translator, as GlobalizedCategoryAttribute does for categories.
    /// </summary>
    public class GlobalizedObject : ICustomTypeDescriptor
    {
        /// <summary>
        /// Wraps one property descriptor; base(basePD) copies its name and attributes, and every
        /// member except the two texts forwards to the wrapped descriptor, so reading and writing
        /// values still reach the real property.
        /// </summary>
        class GlobalizedPropertyDescriptor : PropertyDescriptor
        {
            private readonly PropertyDescriptor basePD;

            public GlobalizedPropertyDescriptor(PropertyDescriptor basePD) : base(basePD)
            {
                this.basePD = basePD;
            }

            /// <summary>
            /// Falls back to the text as given when the Translator returns null, so a text with no
            /// entry still shows as written.
            /// </summary>
            private static string Translate(string s)
            {
                string t = Translator.GetString(s);
                return t ?? s;
            }

            /// <summary>
            /// Both are read on demand, so the grid gets the Translator's current text every time
            /// it asks.
            /// </summary>
            public override string DisplayName { get { return Translate(basePD.DisplayName); } }
            public override string Description { get { return Translate(basePD.Description); } }
            public override Type ComponentType { get { return basePD.ComponentType; } }
            public override bool IsReadOnly { get { return basePD.IsReadOnly; } }
            public override Type PropertyType { get { return basePD.PropertyType; } }
            public override TypeConverter Converter { get { return basePD.Converter; } }
            public override bool CanResetValue(object component) { return basePD.CanResetValue(component); }
            public override object GetValue(object component) { return basePD.GetValue(component); }
            public override void ResetValue(object component) { basePD.ResetValue(component); }
            public override void SetValue(object component, object value) { basePD.SetValue(component, value); }
            public override bool ShouldSerializeValue(object component) { return basePD.ShouldSerializeValue(component); }
            public override object GetEditor(Type editorBaseType) { return basePD.GetEditor(editorBaseType); }
        }

        public AttributeCollection GetAttributes() { return TypeDescriptor.GetAttributes(this, true); }
        public string GetClassName() { return TypeDescriptor.GetClassName(this, true); }
        public string GetComponentName() { return TypeDescriptor.GetComponentName(this, true); }
        public TypeConverter GetConverter() { return TypeDescriptor.GetConverter(this, true); }
        public EventDescriptor GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(this, true); }
        public PropertyDescriptor GetDefaultProperty() { return TypeDescriptor.GetDefaultProperty(this, true); }
        public object GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(this, editorBaseType, true); }
        public EventDescriptorCollection GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(this, attributes, true); }
        public EventDescriptorCollection GetEvents() { return TypeDescriptor.GetEvents(this, true); }
        public PropertyDescriptorCollection GetProperties() { return GetProperties(null); }
        /// <summary>
        /// The wrapped descriptors act on this object itself, so it owns every property they
        /// describe.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd) { return this; }

        /// <summary>
        /// The attribute filter is passed on, so a filter the grid supplies still hides properties;
        /// each call returns a new collection holding one wrapper per property, in the same order
        /// as the base collection.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            PropertyDescriptorCollection baseProps = TypeDescriptor.GetProperties(this, attributes, true);
            PropertyDescriptorCollection props = new PropertyDescriptorCollection(null);
            foreach (PropertyDescriptor pd in baseProps)
                props.Add(new GlobalizedPropertyDescriptor(pd));
            return props;
        }
    }
}
