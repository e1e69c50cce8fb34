/*
 * Converts between .NET property values, read and written through PropertyDescriptor, and entries
 * in a CDDObject. Each converter writes a Type tag into a property's meta entry and may refuse the
 * property by returning false. It also stores the current value under a key in a data object and
 * reads a key back into the property. MetaPropertyControl picks one by type name and calls
 * SetMetaFromObject when a property is added, SetDDFromObject for defaults and reloads, and
 * SetObjectFromDD when the native control reports a change.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SyriTec;
using System.Drawing;
using System.ComponentModel;

namespace MetaControls
{
    public interface PropertyConverter
    {
        bool SetMetaFromObject(PropertyDescriptor PropDesc, Object obj, CDDObject pMetaKey);
        void SetDDFromObject(PropertyDescriptor PropDesc, Object obj, CDDObject pDestData, string sKey);
        
        void SetObjectFromDD(PropertyDescriptor PropDesc, Object obj, CDDObject pSourceData, string sKey);
    }

    class IntPropertyConverter : PropertyConverter
    {
        bool PropertyConverter.SetMetaFromObject(PropertyDescriptor PropDesc, Object obj, CDDObject pMetaKey)
        {
            pMetaKey.SetString("Type", "integer");

            return true;
        }

        void PropertyConverter.SetDDFromObject(PropertyDescriptor PropDesc, Object obj, CDDObject pDestData, string sKey)
        {
            // The cast unboxes, so the property value must be a boxed Int32.
            pDestData.SetInt(sKey, (int)PropDesc.GetValue(obj));
        }

        void PropertyConverter.SetObjectFromDD(PropertyDescriptor PropDesc, Object obj, CDDObject pSourceData, string sKey)
        {
            PropDesc.SetValue(obj, pSourceData.GetInt(sKey));
        }
    }

    class FloatPropertyConverter : PropertyConverter
    {
        bool PropertyConverter.SetMetaFromObject(PropertyDescriptor PropDesc, Object obj, CDDObject pMetaKey)
        {
            pMetaKey.SetString("Type", "float");

            return true;
        }

        void PropertyConverter.SetDDFromObject(PropertyDescriptor PropDesc, Object obj, CDDObject pDestData, string sKey)
        {
            // The cast unboxes, so the property value must be a boxed Single.
            pDestData.SetFloat(sKey, (float)PropDesc.GetValue(obj));
        }

        void PropertyConverter.SetObjectFromDD(PropertyDescriptor PropDesc, Object obj, CDDObject pSourceData, string sKey)
        {
            PropDesc.SetValue(obj, pSourceData.GetFloat(sKey));
        }
    }

    class BoolPropertyConverter : PropertyConverter
    {
        bool PropertyConverter.SetMetaFromObject(PropertyDescriptor PropDesc, Object obj, CDDObject pMetaKey)
        {
            pMetaKey.SetString("Type", "bool");

            return true;
        }

        void PropertyConverter.SetDDFromObject(PropertyDescriptor PropDesc, Object obj, CDDObject pDestData, string sKey)
        {
            pDestData.SetBool(sKey, (bool)PropDesc.GetValue(obj));
        }

        void PropertyConverter.SetObjectFromDD(PropertyDescriptor PropDesc, Object obj, CDDObject pSourceData, string sKey)
        {
            PropDesc.SetValue(obj, pSourceData.GetBool(sKey));
        }
    }

    class StringPropertyConverter : PropertyConverter
    {
        bool PropertyConverter.SetMetaFromObject(PropertyDescriptor PropDesc, Object obj, CDDObject pMetaKey)
        {
            // If string is null
            string s = (string)PropDesc.GetValue(obj);

            // A null string refuses the property, so InternalAdd skips it entirely.
            if (s == null)
            {
                return false;
            }

            pMetaKey.SetString("Type", "string");


            return true;
        }

        void PropertyConverter.SetDDFromObject(PropertyDescriptor PropDesc, Object obj, CDDObject pDestData, string sKey)
        {
            string s = (string)PropDesc.GetValue(obj);

            // A null value leaves the key unset rather than writing an empty string.
            if (s == null)
            {
                return;
            }

            pDestData.SetString(sKey, s);
        }

        void PropertyConverter.SetObjectFromDD(PropertyDescriptor PropDesc, Object obj, CDDObject pSourceData, string sKey)
        {
            PropDesc.SetValue(obj, pSourceData.GetString(sKey));
        }
    }

    class ColorPropertyConverter : PropertyConverter
    {
        bool PropertyConverter.SetMetaFromObject(PropertyDescriptor PropDesc, Object obj, CDDObject pMetaKey)
        {
            Color c = (Color)PropDesc.GetValue(obj);

            // Only Color.Empty is refused; any other color is accepted.
            if (c.IsEmpty)
            {
                return false;
            }

            pMetaKey.SetString("Type", "color");

            return true;
        }

        void PropertyConverter.SetDDFromObject(PropertyDescriptor PropDesc, Object obj, CDDObject pDestData, string sKey)
        {
            Color c = (Color)PropDesc.GetValue(obj);

            if (c.IsEmpty)
            {
                return;
            }

            // Stores the channels scaled to 0..1 as X=R, Y=G, Z=B, W=A; for example opaque
            // (255,128,0) becomes (1, about 0.502, 0, 1).
            pDestData.SetVec4(sKey, new Vec4((float)c.R / 255.0f, (float)c.G / 255.0f, (float)c.B / 255.0f, (float)c.A / 255.0f));
        }

        void PropertyConverter.SetObjectFromDD(PropertyDescriptor PropDesc, Object obj, CDDObject pSourceData, string sKey)
        {
            Vec4 v = pSourceData.GetVec4(sKey);

            // Reads back in the same order with W passed first as alpha; each component is scaled
            // by 255 and truncated, and FromArgb throws if a result falls outside 0..255.
            PropDesc.SetValue(obj, Color.FromArgb((int)(v.W * 255.0), (int)(v.X * 255.0), (int)(v.Y * 255.0), (int)(v.Z * 255.0)));
        }
    }

    class EnumPropertyConverter : PropertyConverter
    {
        bool PropertyConverter.SetMetaFromObject(PropertyDescriptor PropDesc, Object obj, CDDObject pMetaKey)
        {
            // The meta is a stringsel whose Strings are the enum's names in Enum.GetNames order;
            // the data holds an index into that list.
            string[] s = Enum.GetNames(PropDesc.GetValue(obj).GetType());

            pMetaKey.SetString("Type", "stringsel");

            List<string> vals = new List<string>();

            for (int i = 0; i < s.Length; i++)
            {
                vals.Add(s[i]);
            }

            pMetaKey.SetStringList("Strings", vals);

            return true;
        }

        void PropertyConverter.SetDDFromObject(PropertyDescriptor PropDesc, Object obj, CDDObject pDestData, string sKey)
        {
            // Finds the position of the current value's name: for an enum {Low, Mid, High} holding
            // Mid, the stored int is 1. A value whose text matches no single name, such as a
            // combined flags value, writes nothing.
            string s = PropDesc.GetValue(obj).ToString();

            string[] strs = Enum.GetNames(PropDesc.GetValue(obj).GetType());
            for (int i = 0; i < strs.Length; i++)
            {
                if (strs[i].Equals(s))
                {
                    pDestData.SetInt(sKey, i);
                }
            }
        }

        void PropertyConverter.SetObjectFromDD(PropertyDescriptor PropDesc, Object obj, CDDObject pSourceData, string sKey)
        {
            int i = pSourceData.GetInt(sKey);
                                                          
            // Negative indices are ignored; otherwise the index goes through Enum.GetValues, which
            // uses the same order as GetNames, so index 2 in the example above yields High.
            if (i < 0)
            {
                return;
            }

            Array vals = Enum.GetValues(PropDesc.GetValue(obj).GetType());

            PropDesc.SetValue(obj, vals.GetValue(i));
        }
    }
}
