/*
 * Reads and writes objects as flat binary records by walking their public fields with reflection,
 * through one FileStream at a time. Callers open a file, call ReadClass or WriteClass once per
 * record, test EOF between reads and close the file; each Open replaces the stream, so one
 * instance serves file after file. Strings and arrays carry no length in the file: their sizes
 * come from the VBFixedString and VBFixedArray attributes on the fields that hold them, so the
 * record layout follows from field order and those attributes alone.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Runtime.CompilerServices;

namespace GalleTra
{
    public class ObjectSerializer
    {
        /// <summary>
        /// This stream is shared by every call between Open and Close, so only one file is open per
        /// instance.
        /// </summary>
        private FileStream stream;

        public ObjectSerializer()
        {
        }

        /// <summary>
        /// Returns a boxed true, or a boxed false for a FileNotFoundException; other exceptions
        /// propagate, and on false the stream field keeps its previous value.
        /// </summary>
        public object Open(string filename, FileMode mode)
        {
            try
            {
                this.stream = new FileStream(filename, mode);
                return (object)true;
            }
            catch (FileNotFoundException ex)
            {
                // The Visual Basic Err state is set and then cleared before false is returned.
                ProjectData.SetProjectError((Exception)ex);
                object obj = (object)false;
                ProjectData.ClearProjectError();
                return obj;
            }
        }

        /// <summary>
        /// Recursive core for both directions: bread true reads into obj, and false writes it out.
        /// field is the field obj came from and is used to find the fixed-size attribute of strings
        /// and arrays; it is null for top-level objects and array elements. Values go back through
        /// ref because boxed numbers and strings can't be changed in place.
        /// </summary>
        private void FOperate(ref object obj, ref FieldInfo field, bool bread)
        {
            // Every value reached has to be non-null, which includes every string and array field
            // of a record.
            if (obj == null)
                throw new Exception("Null reference passed.");
            checked
            {
                if (obj is Array)
                {
                    Array array = (Array)obj;
                    if ((object)field == null)
                        throw new Exception("Array must be embedded.");
                    // Bounds holds the upper bound of each dimension, so VBFixedArray(10, 10)
                    // gives 10 and 10.
                    VBFixedArrayAttribute[] customAttributes = (VBFixedArrayAttribute[])field.GetCustomAttributes(typeof(VBFixedArrayAttribute), true);
                    if (customAttributes.Length == 0)
                        throw new Exception("Array must be fixed size.");
                    int[] bounds = customAttributes[0].Bounds;
                    int[] Position = new int[unchecked(bounds.Length - 1) + 1];
                    int num1 = unchecked(Position.Length - 1);
                    int index = 0;
                    while (index <= num1)
                    {
                        // Every dimension starts at 1, so index 0 of each dimension is never
                        // visited.
                        Position[index] = 1;
                        ++index;
                    }
                    object obj1;
                    int num2;
                    do
                    {
                        // Elements are passed with no field, so a string or array element throws;
                        // an element has to be a number or an object whose own fields carry the
                        // attributes, such as String40.
                        obj1 = array.GetValue(Position);
                        FieldInfo field1 = null;
                        this.FOperate(ref obj1, ref field1, bread);
                        if (bread)
                            array.SetValue(obj1, Position);
                        // In this odometer step the first dimension counts fastest and wraps to 1,
                        // carrying into the next. For bounds (2, 2) the order is (1,1), (2,1),
                        // (1,2), (2,2), and the loop ends when the last dimension wraps, which
                        // leaves num2 equal to the rank.
                        for (num2 = 0; num2 < bounds.Length; ++num2)
                        {
                            ++Position[num2];
                            if (Position[num2] <= bounds[num2])
                                break;
                            Position[num2] = 1;
                        }
                    }
                    while (num2 < bounds.Length);
                }
                else if (obj is string)
                {
                    string str = (string)obj;
                    if ((object)field == null)
                        throw new Exception("String must be embedded.");
                    VBFixedStringAttribute[] customAttributes = (VBFixedStringAttribute[])field.GetCustomAttributes(typeof(VBFixedStringAttribute), true);
                    if (customAttributes.Length == 0)
                        throw new Exception("String must be fixed size.");
                    VBFixedStringAttribute fixedStringAttribute = customAttributes[0];
                    // Reading builds the string up from empty and ignores the current value.
                    if (bread)
                        str = "";
                    // Exactly Length bytes, one per char. On writing, chars are cut to 8 bits and
                    // short strings are padded with spaces. On reading, the padding stays in the
                    // string, so "ab" in a 20-byte field reads back as "ab" plus 18 spaces.
                    int length = fixedStringAttribute.Length;
                    for (int index1 = 1; index1 <= length; ++index1)
                    {
                        if (bread)
                        {
                            str += Conversions.ToString(Strings.Chr(this.stream.ReadByte()));
                        }
                        else
                        {
                            char ch;
                            if (index1 <= str.Length)
                                ch = str[index1 - 1];
                            else
                                ch = ' ';
                            this.stream.WriteByte(unchecked((byte)ch));
                        }
                    }
                    if (bread)
                        obj = (object)str;
                }
                else if (obj is byte)
                {
                    if (bread)
                        obj = (object)(byte)this.stream.ReadByte();
                    else
                        this.stream.WriteByte((byte)obj);
                }
                else if (obj is float)
                {
                    // Numbers use BitConverter in the machine's byte order at their natural sizes,
                    // 4 bytes for float and int and 8 for double and long; on reading, the
                    // GetBytes array only serves as a buffer of the right length.
                    byte[] bytes = BitConverter.GetBytes((float)obj);
                    if (bread)
                    {
                        int num = this.stream.Read(bytes, 0, bytes.Length);
                        obj = (object)BitConverter.ToSingle(bytes, 0);
                    }
                    else
                        this.stream.Write(bytes, 0, bytes.Length);
                }
                else if (obj is double)
                {
                    byte[] bytes = BitConverter.GetBytes((double)obj);
                    if (bread)
                    {
                        int num = this.stream.Read(bytes, 0, bytes.Length);
                        obj = (object)BitConverter.ToDouble(bytes, 0);
                    }
                    else
                        this.stream.Write(bytes, 0, bytes.Length);
                }
                else if (obj is long)
                {
                    byte[] bytes = BitConverter.GetBytes((long)obj);
                    if (bread)
                    {
                        int num = this.stream.Read(bytes, 0, bytes.Length);
                        obj = (object)BitConverter.ToInt64(bytes, 0);
                    }
                    else
                        this.stream.Write(bytes, 0, bytes.Length);
                }
                else if (obj is int)
                {
                    byte[] bytes = BitConverter.GetBytes((int)obj);
                    if (bread)
                    {
                        int num = this.stream.Read(bytes, 0, bytes.Length);
                        obj = (object)BitConverter.ToInt32(bytes, 0);
                    }
                    else
                        this.stream.Write(bytes, 0, bytes.Length);
                }
                else
                {
                    // Any other type is treated as a record, and its public fields are visited in
                    // the order GetFields returns them, which sets the byte layout.
                    FieldInfo[] fields = obj.GetType().GetFields();
                    int num1 = unchecked(fields.Length - 1);
                    int index = 0;
                    while (index <= num1)
                    {
                        object obj1 = fields[index].GetValue(obj);
                        // The field is passed on so that a nested string or array can find its
                        // attributes.
                        this.FOperate(ref obj1, ref fields[index], bread);
                        // On reading, the new value is stored back into the field, which also
                        // covers boxed numbers and replaced strings.
                        if (bread)
                            fields[index].SetValue(obj, obj1);
                        ++index;
                    }
                }
            }
        }

        /// <summary>
        /// The entry points start with no field, so the top-level object has to be a record object,
        /// not a string or an array.
        /// </summary>
        public void WriteClass(ref object obj)
        {

            FieldInfo field = null;
            this.FOperate(ref obj, ref field, false);
        }

        public void ReadClass(ref object obj)
        {

            FieldInfo field = null;
            this.FOperate(ref obj, ref field, true);
        }

        /// <summary>
        /// This is true once the position reaches the stream's length, and the loaders test it
        /// before each ReadClass.
        /// </summary>
        public bool EOF()
        {
            return this.stream.Length == this.stream.Position;
        }

        public void Close()
        {
            this.stream.Close();
        }
    }
}
