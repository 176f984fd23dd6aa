/*
 * Tags a shape class with the category that groups it and the name that orders it within that
 * category.
 */
using System;

namespace DORROTRA.ParamShape
{
    public class ParametricIDAttribute : Attribute
    {
        public string Name;
        public string Category;

        public ParametricIDAttribute(string category, string name)
        {
            Name = name;
            Category = category;
        }
    }
}
