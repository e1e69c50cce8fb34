using System;
using System.ComponentModel;

namespace IxmeRen.PropertyData
{
    /// <summary>A property shown in a property grid, by name.</summary>
    public class PropertySpec
    {
        public PropertySpec(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>A property whose value is being read or written.</summary>
    public class PropertySpecEventArgs : EventArgs
    {
        public PropertySpecEventArgs(PropertySpec property, object value)
        {
            Property = property;
            Value = value;
        }

        public PropertySpec Property { get; private set; }
        public object Value { get; set; }
    }

    /// <summary>
    /// A collection of properties for a property grid; subclasses keep the values and hand them
    /// out as the properties are read and written.
    /// </summary>
    public class PropertyBag
    {
        protected virtual void OnGetValue(PropertySpecEventArgs e)
        {
        }

        protected virtual void OnSetValue(PropertySpecEventArgs e)
        {
        }
    }

    /// <summary>Shows a Vector3Property in a property grid with its fields expandable.</summary>
    public class Vector3Converter : ExpandableObjectConverter
    {
    }
}
