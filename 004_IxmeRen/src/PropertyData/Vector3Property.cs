/*
 * Wraps a Mogre vector in a class that a custom type converter can show in property editors.
 */
using System.ComponentModel;

using Mogre;

namespace IxmeRen.PropertyData
{
    [TypeConverter(typeof(Vector3Converter))]
    [Description("Expand to see the spelling options for the application.")]
    public class Vector3Property
    {
        public Mogre.Vector3 Value;

        public Vector3Property()
        {
        }
        public Vector3Property(Mogre.Vector3 value)
        {
            Value = value;
        }

        public static Vector3Property ZERO
        {
            // Returns a new instance on each access, so changing one does not alter others.
            get { return new Vector3Property(Mogre.Vector3.ZERO); }
        }
    }
}
