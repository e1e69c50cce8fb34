/*
 * Builds one sample CDDObject holding scalars, vectors, lists, a nested object and an object list.
 * It checks that the sample survives a binary data stream and a text file by comparing BuildString
 * output. Other tests cover defaults for missing keys, the parser's untyped values, comments and
 * line-numbered errors, and the console and file loggers.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using SyriTec;
using Xunit;

public class CDDObjectTests
{
    static CDDObject Sample()
    {
        CDDObject o = new CDDObject(), child = new CDDObject(), item = new CDDObject();
        // A 600-character string, an empty string and an empty list are edge cases each round trip
        // must keep.
        child.SetString("Name", new string('x', 600));
        child.SetVec3List("Points", new List<Vec3> { new Vec3(1, 2, 3), new Vec3(-4, 5.5f, 6) });
        item.SetFloatList("F", new List<float> { 0.1f });
        o.SetInt("Count", -3);
        o.SetFloat("Scale", 1.25f);
        o.SetBool("On", true);
        o.SetString("Help", "");
        o.SetIntList("Ints", new List<int> { 1, 2 });
        o.SetStringList("Strings", new List<string> { "a b", "c" });
        o.SetVec2("UV", new Vec2(0.5f, 1));
        o.SetVec4("Color", new Vec4(1, 0.2f, 0, 1));
        o.SetVec4List("Colors", new List<Vec4>());
        o.SetDDObject("Child", child);
        o.SetDDList("Items", new List<CDDObject> { item, new CDDObject() });
        return o;
    }

    static string Text(CDDObject o)
    {
        StringBuilder sb = new StringBuilder();
        o.BuildString(sb, 0);
        return sb.ToString();
    }

    [Fact]
    public void TreeReadsBackWithDefaultsForMissingKeys()
    {
        CDDObject o = Sample();
        Assert.Equal(-3, o.GetInt("Count"));
        Assert.Equal(1.25f, o.GetFloat("Scale"));
        Assert.True(o.GetBool("On"));
        Assert.Equal(0.2f, o.GetVec4("Color").Y);
        Assert.Equal(5.5f, o.GetDDObject("Child").GetVec3List("Points")[1].Y);
        Assert.Equal(EDDType.DD_OBJLIST, o.GetKeyType("Items"));
        Assert.Equal(EDDType.DD_VEC2, o.GetKeyType("UV"));
        // Missing keys give the passed default, an empty string or DD_UNKNOWN.
        Assert.Equal(7, o.GetInt("Missing", 7));
        Assert.Equal("", o.GetString("Missing"));
        Assert.Equal(EDDType.DD_UNKNOWN, o.GetKeyType("Missing"));
    }

    [Fact]
    public unsafe void DataStreamRoundTrip()
    {
        CDataStream ds = new CDataStream();
        Sample().ToDataStream(ds);
        CDDObject back = new CDDObject();
        // The reading stream is built from the writer's base data and its position, so exactly the
        // written bytes are read back.
        back.FromDataStream(new CDataStream(ds.GetBaseData(), ds.GetPosition()));
        Assert.Equal(Text(Sample()), Text(back));
        Assert.Equal(600, back.GetDDObject("Child").GetString("Name").Length);
    }

    [Fact]
    public void TextRoundTrip()
    {
        string file = Path.GetTempFileName();
        // SaveAsText writes the file and CDDParse reads it back, so matching BuildString text
        // means every key and type survived.
        Sample().SaveAsText(file);
        CDDObject back = new CDDParse().ParseFile(file);
        Assert.Equal(Text(Sample()), Text(back));
    }

    [Fact]
    public void ParseUntypedValuesCommentsAndErrors()
    {
        string file = Path.GetTempFileName();
        // Untyped values are typed from their text, with 12 read as an int and hello as a string,
        // while vec3list names its type. A # starts a comment running to the line end, even after
        // a value.
        File.WriteAllText(file, "# settings\nCount = 12;\nName = hello; # note\nList = vec3list { 1, 2, 3 };\n");
        CDDObject o = new CDDParse().ParseFile(file);
        Assert.Equal(12, o.GetInt("Count"));
        Assert.Equal("hello", o.GetString("Name"));
        Assert.Equal(3f, o.GetVec3List("List")[0].Z);

        // The error names its line, with Unix or Windows line ends.
        File.WriteAllText(file, "A = 1;\nCount 12;");
        Assert.Contains("(2)", Assert.Throws<System.FormatException>(() => new CDDParse().ParseFile(file)).Message);
        File.WriteAllText(file, "A = 1;\r\nCount 12;");
        Assert.Contains("(2)", Assert.Throws<System.FormatException>(() => new CDDParse().ParseFile(file)).Message);
    }

    [Fact]
    public void LogsToConsoleAndFile()
    {
        string file = Path.GetTempFileName();
        StringWriter console = new StringWriter();
        TextWriter old = System.Console.Out;
        System.Console.SetOut(console);
        ConsoleLogger cl = new ConsoleLogger();
        FileLogger fl = new FileLogger(file, false);
        try
        {
            Log.Warning(this, "disk low");
        }
        finally
        {
            // Destruct detaches both loggers before the console is restored. The file holds only
            // the warning, so the Error logged afterwards does not reach it. Each line is the
            // level, the sender's type name, a colon and the text.
            cl.Destruct();
            fl.Destruct();
            System.Console.SetOut(old);
        }
        Log.Error(this, "after");
        Assert.Contains("Warning CDDObjectTests: disk low" + System.Environment.NewLine, console.ToString());
        Assert.Equal("Warning CDDObjectTests: disk low" + System.Environment.NewLine, File.ReadAllText(file));
    }
}
