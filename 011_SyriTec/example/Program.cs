/*
 * Main runs one pass from text to tree to binary and back to text, and returns exit code 1 if
 * parsing throws. Print walks the tree depth first and asks Value for each key's text. Value picks
 * the typed getter for the key's EDDType and passes lists and vectors to the small formatting
 * helpers, which print floats in invariant form.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace SyriTec.Example
{
    /// <summary>
    /// Parses a .cdd file (the sample beside the program when none is given), prints its keys with
    /// their types and values, writes the tree to a data stream and reads it back, and saves that
    /// copy as text. Each step is logged to the console and to a log file beside the input.
    /// </summary>
    public static class Program
    {
        public static unsafe int Main(string[] args)
        {
            // With no argument the sample next to the executable is used; either way the path is
            // made absolute before anything else uses it.
            string file = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.cdd"));
            // The input path without its extension is the stem for both outputs: for …/level.cdd
            // the log is …/level.log and the copy is …/level.copy.cdd.
            string name = Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file));
            ConsoleLogger.Create();
            FileLogger.Create(name + ".log", true);

            CDDParse parser = new CDDParse();
            CDDObject tree;
            Log.Info(parser, "Parsing " + file);
            try
            {
                // A read or syntax error surfaces here as an exception; only its message is
                // logged, and Main returns 1 without writing the copy.
                tree = parser.ParseFile(file);
            }
            catch (Exception e)
            {
                Log.Error(parser, e.Message);
                return 1;
            }
            Print(tree, "");

            CDataStream stream = new CDataStream();
            tree.ToDataStream(stream);
            Log.Info(stream, "Wrote " + tree.GetKeyNames().Count + " keys in " + stream.GetPosition() + " bytes");
            CDDObject copy = new CDDObject();
            // The constructor copies the first GetPosition bytes into a new block and starts at
            // position 0, so FromDataStream begins at the key count that ToDataStream wrote first.
            copy.FromDataStream(new CDataStream(stream.GetBaseData(), stream.GetPosition()));
            Log.Info(stream, "Read back " + copy.GetKeyNames().Count + " keys");

            // The copy, not the parsed tree, is saved, so the file shows what came through the
            // binary round trip.
            copy.SaveAsText(name + ".copy.cdd");
            Log.Info(copy, "Saved " + name + ".copy.cdd");
            return 0;
        }

        /// <summary>One line per key: name, type and value; a child object's keys follow, indented.</summary>
        static void Print(CDDObject obj, string indent)
        {
            foreach (string key in obj.GetKeyNames())
            {
                EDDType type = obj.GetKeyType(key);
                Console.WriteLine("{0}{1,-12} {2,-14} {3}", indent, key, type, Value(obj, key, type));
                if (type == EDDType.DD_OBJECT)
                    Print(obj.GetDDObject(key), indent + "  ");
                else if (type == EDDType.DD_OBJLIST)
                    foreach (CDDObject item in obj.GetDDList(key))
                        Print(item, indent + "  ");
            }
        }

        static string Value(CDDObject obj, string key, EDDType type)
        {
            // DD_OBJECT has no case and falls to the empty default, because Print lists its keys
            // on the following lines; an object list shows only its item count here.
            switch (type)
            {
                case EDDType.DD_INT: return obj.GetInt(key).ToString();
                case EDDType.DD_FLOAT: return Text(obj.GetFloat(key));
                case EDDType.DD_BOOL: return obj.GetBool(key).ToString();
                case EDDType.DD_STRING: return "\"" + obj.GetString(key) + "\"";
                case EDDType.DD_INTLIST: return List(obj.GetIntList(key), i => i.ToString());
                case EDDType.DD_FLOATLIST: return List(obj.GetFloatList(key), Text);
                case EDDType.DD_STRINGLIST: return List(obj.GetStringList(key), s => "\"" + s + "\"");
                case EDDType.DD_VEC2: return Vec(obj.GetVec2(key).X, obj.GetVec2(key).Y);
                case EDDType.DD_VEC3: return Vec3(obj.GetVec3(key));
                case EDDType.DD_VEC4: return Vec4(obj.GetVec4(key));
                case EDDType.DD_VEC3LIST: return List(obj.GetVec3List(key), Vec3);
                case EDDType.DD_VEC4LIST: return List(obj.GetVec4List(key), Vec4);
                case EDDType.DD_OBJLIST: return obj.GetDDList(key).Count + " objects";
                default: return "";
            }
        }

        /// <summary>
        /// Invariant culture keeps the decimal point a '.' whatever the machine's locale, so 1.5f
        /// prints as 1.5.
        /// </summary>
        static string Text(float f) { return f.ToString(CultureInfo.InvariantCulture); }

        static string Vec(params float[] f) { return "(" + string.Join(", ", Array.ConvertAll(f, Text)) + ")"; }

        static string Vec3(Vec3 v) { return Vec(v.X, v.Y, v.Z); }

        static string Vec4(Vec4 v) { return Vec(v.X, v.Y, v.Z, v.W); }

        /// <summary>
        /// Each item goes through the given converter: {1, 2, 3} gives "{ 1, 2, 3 }" and an empty
        /// list gives "{  }".
        /// </summary>
        static string List<T>(List<T> list, Converter<T, string> text) { return "{ " + string.Join(", ", list.ConvertAll(text)) + " }"; }
    }
}
