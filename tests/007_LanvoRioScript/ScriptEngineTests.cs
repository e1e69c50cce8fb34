/*
 * Tests the script engine end to end. Each test feeds a source text through Run, which parses it
 * statement by statement and then evaluates it once. The test then reads variables back with
 * FindNameData and checks the three error lists. The assertions trace arithmetic, strings, control
 * flow, arrays, functions, built-ins, host namespaces and error reporting.
 */
using System.Collections.Generic;
using LanvoRio.Script;
using Xunit;

public class ScriptEngineTests
{
    // Drives the engine the way a host does: Initialize, register host values, then
    // ExtractStatement/LexicalAnalyze/SyntaxAnalyze per statement, then Eval.
    static ScriptEngine Run(string src, ScriptEngine e = null, string ns = null, Dictionary<string, object> vars = null)
    {
        // A passed-in engine is reused. The Initialize call on the next line resets it, and the
        // external-variables test depends on that reset.
        e = e ?? new ScriptEngine();
        e.Initialize();
        // Registration must follow Initialize, because Initialize drops namespaces. The Assert
        // makes a refused registration fail the test at once.
        if (ns != null) Assert.True(e.AddExternalVariable(ns, vars));
        e.SourceScript = src;
        // ExtractStatement advances SourceScriptPosition, so the loop ends once the whole source
        // has been consumed. Nothing is evaluated until Eval below.
        while (e.SourceScriptPosition < e.SourceScript.Length)
        {
            e.SourceStatement = e.ExtractStatement();
            e.LexicalAnalyze();
            e.SyntaxAnalyze();
        }
        e.Eval();
        return e;
    }

    /// <summary>
    /// Numeric value of a variable. For an unknown name this reads the val of NameData.Empty.
    /// </summary>
    static double Val(ScriptEngine e, string name) { return e.FindNameData(name).val; }

    [Fact]
    public void RunsScriptAndHostReadsResults()
    {
        // b = 2*3 + 2^2 = 6 + 4 = 10. n reads the host's NumStages through the Scene namespace, so
        // n = 3 + 1 = 4.
        var e = Run("a = 2\nb = a*3+2^2\nn = Scene.NumStages + 1", null, "Scene",
            new Dictionary<string, object> { { "NumStages", 3 } });
        Assert.Equal(10, Val(e, "b"));
        Assert.Equal(4, Val(e, "n"));
        Assert.Equal("Number", e.FindNameData("n").type);
        Assert.True(e.FindNameData("missing") == NameData.Empty);
        Assert.Empty(e.SyntaxAnalysisErrorMessageList);
    }

    [Fact]
    public void StringAtLineEndEndsTheStatement()
    {
        // A quoted string may end a line and so end its statement. A semicolon splits two
        // statements on one line, and a doubled quote inside a string yields a single quote,
        // giving it's.
        var e = Run("if 1 then\nc = 'big'\nelse\nc = 'small'\nendif\nt = 'a'; u = 'it''s'");
        Assert.Equal("big", e.FindNameData("c").text);
        Assert.Equal("a", e.FindNameData("t").text);
        Assert.Equal("it's", e.FindNameData("u").text);
    }

    [Fact]
    public void TabsContinuationsAndStrayDelimitersParse()
    {
        // A trailing underscore joins the next line, so a = 1 + 2 = 3. A tab separates like a
        // space. The stray ) after b = 1 and the , 2 after c = 1 still leave the value 1. A
        // continuation on the very last line must not break parsing.
        var e = Run("a\t= 1 + _\n2\nif\ta == 3 then\nb = 1)\nendif\nc = 1, 2\nd = 4 + _");
        Assert.Equal(3, Val(e, "a"));
        Assert.Equal(1, Val(e, "b"));
        Assert.Equal(1, Val(e, "c"));
    }

    [Fact]
    public void ControlFlow()
    {
        // The inner loop breaks at j == 2, so c++ runs for j = 0 and 1 in each of 3 outer passes,
        // giving 6. The while breaks at n == 3. repeat doubles r through 2, 4, 8, 16 and stops at
        // r >= 16. r == 16 takes the nested if in the else branch, which is closed with the spaced
        // end if. end stops the script, so x = 2 never runs.
        var e = Run(
            "for i=0; i<3; i++\nfor j=0; j<3; j++\nif j == 2 then\nbreak\nendif\nc++\nnext\nnext\n" +
            "n = 0\nwhile n < 10\nn++\nif n == 3 then\nbreak\nendif\nwend\n" +
            "r = 1\nrepeat\nr *= 2\nuntil r >= 16\n" +
            "if r > 100 then\ns = 'a'\nelse\nif r == 16 then\ns = 'b'\nend if\nendif\n" +
            "x = 1\nend\nx = 2");
        Assert.Equal(6, Val(e, "c"));
        Assert.Equal(3, Val(e, "n"));
        Assert.Equal(16, Val(e, "r"));
        Assert.Equal("b", e.FindNameData("s").text);
        Assert.Equal(1, Val(e, "x"));
    }

    [Fact]
    public void ArraysAndUnassignedNamesReadAsZero()
    {
        // a(i) += i*2 fills 0, 2, 4, which sum to 6. q(9) is undeclared and reads 0, so w = 7. k,
        // declared without a size, is a Number that += makes 1. Unassigned y reads 0, so z = 1.
        // c++ on an unassigned c gives 1, so d = 2.
        var e = Run("dim a(3), m(2,3), k\nfor i=0; i<3; i++\na(i) += i*2\nnext\ns = a(0)+a(1)+a(2)\n" +
            "m(1,2) = 7\nw = m(1,2) + q(9)\nk += 1\nx = y + 1\nz = y + 1\nc++\nd = c + 1");
        Assert.Equal(6, Val(e, "s"));
        Assert.Equal(7, Val(e, "w"));
        Assert.Equal("Number", e.FindNameData("k").type);
        Assert.Equal(1, Val(e, "k"));
        Assert.Equal(1, Val(e, "z"));
        Assert.Equal(2, Val(e, "d"));
    }

    [Fact]
    public void FunctionsRecurseAndTakeNamedArgumentsByReference()
    {
        // y = 1 + 5 * 2 = 11. inc raises the caller's v from 5 to 6 through its parameter. fact(4)
        // recurses to 4*3*2*1 = 24. add(1) has too few arguments and inc(nowhere) names no
        // variable, and each adds an eval error. The main part stops at end, and the function
        // definitions follow it.
        var e = Run("y = 1 + add(2, 3) * 2\nv = 5\ninc(v)\nw = fact(4)\nz = add(1)\nu = inc(nowhere)\nend\n" +
            "function add(p, q)\nreturn p + q\nfunction inc(r)\nr += 1\nreturn 0\n" +
            "function fact(n)\nif n <= 1 then\nreturn 1\nendif\nreturn n * fact(n - 1)");
        Assert.Equal(11, Val(e, "y"));
        Assert.Equal(6, Val(e, "v"));
        Assert.Equal(24, Val(e, "w"));
        Assert.Contains("引数の数が合いません.", e.EvalErrorMessageList);
        Assert.Contains("変数nowhereが見つかりません.", e.EvalErrorMessageList);
    }

    [Fact]
    public void BuiltInsAndOperators()
    {
        // x = 0 + 1 + 3 = 4. MsgBox output lands in EvalErrorMessageList, with 'hi ' + 4 joined as
        // text. q = 1 + 3. f = 100 + 10 + 0.5. l = 1 and not 0 or 0 = 1, since 2 => 3 is false.
        // 'a' == 1 compares unequal. ca = cb = 3 assigns both. h goes 10, 6, 3; then ++h gives 4
        // to p, and h-- gives 4 to o and leaves h at 3.
        var e = Run("x = sin(0) + cos(0) + abs(-3)\nt = ToString(12)\nMsgBox('hi ' + x)\n" +
            "q = 7 mod 3 + 7 % 4\nf = 1e2 + 1e+1 + .5\nl = (1 < 2) and not (2 => 3) or 0\nxo = 1 %% 1\n" +
            "sc = 'abc' < 'abd'\nms = 'a' == 1\nca = 5\nca = cb = 3\nh = 10\nh -= 4\nh /= 2\np = ++h\no = h--");
        Assert.Equal(4, Val(e, "x"));
        Assert.Equal("12", e.FindNameData("t").text);
        Assert.Contains("hi 4", e.EvalErrorMessageList);
        Assert.Equal(4, Val(e, "q"));
        Assert.Equal(110.5, Val(e, "f"));
        Assert.Equal(1, Val(e, "l"));
        Assert.Equal(0, Val(e, "xo"));
        Assert.Equal(1, Val(e, "sc"));
        Assert.Equal(0, Val(e, "ms"));
        Assert.Equal(3, Val(e, "ca"));
        Assert.Equal(3, Val(e, "cb"));
        Assert.Equal(4, Val(e, "p"));
        Assert.Equal(4, Val(e, "o"));
        Assert.Equal(3, Val(e, "h"));
    }

    [Fact]
    public void ExternalVariablesByTypeAndNamespaceRules()
    {
        var vars = new Dictionary<string, object> { { "S", "StageScene" }, { "D", 2.5 }, { "B", true } };
        // A string stays text, 2.5 * 2 = 5, and true reads as 1. An unknown member and an unknown
        // namespace each add an eval error.
        var e = Run("s = Ext.S\nd = Ext.D * 2\nb = Ext.B\nu = Ext.Missing\nv = Nope.x", null, "Ext", vars);
        Assert.Equal("StageScene", e.FindNameData("s").text);
        Assert.Equal(5, Val(e, "d"));
        Assert.Equal(1, Val(e, "b"));
        Assert.Contains("エラー：名前空間'Ext'に存在しない変数: 'Missing'", e.EvalErrorMessageList);
        Assert.Contains("エラー：未定義の名前空間: 'Nope'", e.EvalErrorMessageList);
        // A namespace that is already registered is refused until it is removed.
        Assert.False(e.AddExternalVariable("Ext", vars));
        Assert.True(e.RemoveExternalVariable("Ext"));
        // Initialize drops the namespaces and the results, so a reused engine starts clean.
        Run("d = Ext.D", e, "Ext", new Dictionary<string, object> { { "D", 1 } });
        Assert.Equal(1, Val(e, "d"));
        Assert.True(e.FindNameData("s") == NameData.Empty);
    }

    [Fact]
    public void BadScriptFillsErrorLists()
    {
        // There is one fault per layer. A misplaced operator fails the reverse-Polish conversion,
        // a statement after then fails syntax, and an unclosed quote fails lexing. Comparing a
        // string with a number fails only during Eval.
        var e = Run("a = * 3\nif 1 then b = 2\nendif\nq = 'abc\n");
        Assert.Contains("001 区切記号の位置の誤り。逆ポーランド変換中のエラー。", e.SyntaxAnalysisErrorMessageList);
        Assert.Contains("thenの後に文は書けません", e.SyntaxAnalysisErrorMessageList);
        Assert.Contains("シングルクォーテーション(')が足りません", e.LexicalAnalysisErrorMessageList);
        Assert.Contains("評価エラーです", Run("if 'a' > 1 then\ny = 1\nendif").EvalErrorMessageList);
    }
}
