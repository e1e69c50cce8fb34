/*
 * Converts between a Mogre.Vector3 property and a Vec3 key in a CDDObject, reading and writing the
 * property through its PropertyDescriptor, and marks the meta key's Type as "vec3".
 */
using System;
using System.ComponentModel;
using MetaControls;
using SyriTec;

namespace LEXIView
{
    /// <summary>
    /// Lets a MetaPropertyControl edit Mogre.Vector3 properties as a "vec3" field.
    /// </summary>
    class Vector3PropertyConverter : PropertyConverter
    {
        bool PropertyConverter.SetMetaFromObject(PropertyDescriptor PropDesc, Object obj, CDDObject pMetaKey)
        {
            pMetaKey.SetString("Type", "vec3");

            return true;
        }

        void PropertyConverter.SetDDFromObject(PropertyDescriptor PropDesc, Object obj, CDDObject pDestData, string sKey)
        {
            Mogre.Vector3 v = (Mogre.Vector3)PropDesc.GetValue(obj);
            pDestData.SetVec3(sKey, new Vec3(v.x, v.y, v.z));
        }

        void PropertyConverter.SetObjectFromDD(PropertyDescriptor PropDesc, Object obj, CDDObject pSourceData, string sKey)
        {
            Vec3 v = pSourceData.GetVec3(sKey);
            // A new Vector3 is built from X, Y and Z and set through the descriptor, replacing the
            // property's value.
            PropDesc.SetValue(obj, new Mogre.Vector3(v.X, v.Y, v.Z));
        }
    }
}
