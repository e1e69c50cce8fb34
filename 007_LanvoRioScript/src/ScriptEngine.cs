/*
 * Compiles and runs a small BASIC-like script language in stages that share this object's fixed
 * arrays and counters. ExtractStatement cuts one statement at a time from SourceScript. The caller
 * places it in SourceStatement, LexicalAnalyze splits it into words, and SyntaxAnalyze appends it
 * to one flat token program. Expressions pass through the reverse-Polish conversion in
 * PolishTransform, and if, while, repeat, for and break become jump tokens whose targets are
 * filled in later. The order the code needs is Initialize, then the three steps for every
 * statement in source order, then Eval, which runs the program with an operand stack, a name table
 * of variables and a program stack for calls. Messages from each stage go to three lists, and
 * registered external namespaces supply values read through ns.name.
 */
using System;
using System.Collections.Generic;

namespace LanvoRio.Script
{
	/// <summary>
	/// スクリプトエンジン
	/// </summary>
	public class ScriptEngine
	{
		/// <summary>各種文字/記号の定義</summary>
		public const string NumericChars = "0123456789";
		/// <summary>各種文字/記号の定義</summary>
		public const string Delimiters = ";,.+-/*^=:<>[]()|&%!{}";

		/// <summary>ソースタブの参照</summary>
		public string SourceScript { get { return m_sourceScript; } set { m_sourceScript = value; } }
		/// <summary>
		/// Index of the next unread character of SourceScript; once it reaches the script length
		/// every statement has been extracted.
		/// </summary>
		public int SourceScriptPosition { get { return m_sourceScriptPosition; } }

		/// <summary>１文分の解析用文字列</summary>
		public string SourceStatement { get { return m_sourceStatement; } set { m_sourceStatement = value; } }

		/// <summary>１文分の解析結果配列</summary>
		public WordData[] AnalizedWords { get { return m_analyzedWords; } }
		/// <summary>
		/// Count of valid entries in AnalizedWords for the current statement; entries past it are
		/// left over from earlier statements.
		/// </summary>
		public int NumAnalyzedWords { get { return m_numAnalizedWords; } }
		private int m_sourceScriptPosition = 0;
		/// <summary>
		/// Cursor into m_sourceStatement used by the Extract helpers of the lexer; LexicalAnalyze
		/// resets it to zero for each statement.
		/// </summary>
		private int m_sourceStatemantPosition = 0;
		private int m_numAnalizedWords = 0;
		/// <summary>
		/// Number of tokens in m_polishBuffer, the reverse-Polish output of PolishTransform.
		/// </summary>
		private int m_numPolishBuffer = 0;
		/// <summary>
		/// Number of words copied into m_analyzedTokens, the slice of a statement that
		/// PolishTransform converts next.
		/// </summary>
		private int m_numAnalizedTokens = 0;
		/// <summary>
		/// Top of m_polishStack, the operator stack of the conversion; PolishTransform resets it at
		/// the start of each expression.
		/// </summary>
		private int m_ptrPolishStack = 0;
		/// <summary>
		/// Length of the compiled program in m_statements and the index where the next token goes;
		/// it keeps growing across SyntaxAnalyze calls, which is why jump targets are taken from
		/// it.
		/// </summary>
		private int m_numStatement = 0;
		/// <summary>
		/// Counter of statement numbers written into StNo tokens while compiling; a for loop writes
		/// two StNo tokens with the same number.
		/// </summary>
		private int m_numStatementNo = 0;
		/// <summary>
		/// Number of the StNo token Eval ran last; a call saves it in the name table and return
		/// restores it.
		/// </summary>
		private int m_statementNo = 0;
		private int m_numberOfFunction = 0;
		/// <summary>
		/// Argument count of the latest call collected by Eval_func; m_ptrArg walks down from it as
		/// each *Parm* token binds one argument.
		/// </summary>
		private int m_numArg = 0;
		private int m_ptrArg = 0;
		/// <summary>
		/// Index Eval runs next; it is set to the following token before each dispatch so goto,
		/// then, calls and return can replace it.
		/// </summary>
		private int m_nextIP = 0;
		/// <summary>
		/// Number of live entries in m_nameTable; a return shrinks it back below the call's marker
		/// entry.
		/// </summary>
		private int m_ptrNameTable = 0;
		/// <summary>
		/// Top of the operand stack; every StNo token sets it back to zero.
		/// </summary>
		private int m_ptrEvalStack = 0;
		private int m_ptrProgStack = 0;
		/// <summary>
		/// Tops of the if and loop nesting stacks; a push pre-increments, so slot 0 is never used
		/// and 0 means no open block.
		/// </summary>
		private int m_ifStackP = 0;
		private int m_doStackP = 0;
		private string m_sourceScript = string.Empty;
		private string m_sourceStatement = string.Empty;

		/// <summary>
		/// None of the arrays here is ever grown, so a statement, program, table or stack larger
		/// than its size raises IndexOutOfRangeException on the next store; these sizes bound a
		/// script.
		/// </summary>
		private WordData[] m_analyzedWords = new WordData[500];
		/// <summary>
		/// Messages from ExtractStatement and ExtractString about unclosed quotes.
		/// </summary>
		private List<string> m_lexAnalysisErrorMessageList = new List<String>();

		/// <summary>
		/// Reverse-Polish output and operator stack of one expression, 200 tokens each.
		/// </summary>
		private TokenData[] m_polishBuffer = new TokenData[200];
		private TokenData[] m_polishStack = new TokenData[200];
		/// <summary>
		/// The whole compiled program as one flat token array shared by every statement, 5000
		/// tokens in total.
		/// </summary>
		private TokenData[] m_statements = new TokenData[5000];
		/// <summary>
		/// Holds the for condition tokens while the increment is compiled, so the condition can be
		/// placed after the increment.
		/// </summary>
		private TokenData[] m_tempStatement = new TokenData[200];
		/// <summary>
		/// The words of the current statement slice that PolishTransform reads.
		/// </summary>
		private WordData[] m_analyzedTokens = new WordData[500];
		private List<String> m_syntaxAnalysisErrorMessageList = new List<String>();

		/// <summary>
		/// User function names with the index of their first compiled token; slot
		/// m_numberOfFunction is written as a search sentinel before lookups.
		/// </summary>
		private FunctionName[] m_functionNameTable = new FunctionName[200];
		/// <summary>
		/// Call arguments popped by Eval_func, stored with the last argument at index 0.
		/// </summary>
		private NameData[] m_argData = new NameData[200];
		/// <summary>
		/// Variables, array elements, parameters and call markers; lookups run from the newest
		/// entry down, so later entries hide earlier ones with the same name.
		/// </summary>
		private NameData[] m_nameTable = new NameData[200];
		/// <summary>
		/// Operand stack of Eval, 200 entries.
		/// </summary>
		private NameData[] m_evalStack = new NameData[200];
		/// <summary>
		/// Return indexes and saved operand-stack entries of calls that have not returned yet.
		/// </summary>
		private NameData[] m_progStack = new NameData[2000];
		/// <summary>
		/// Open if blocks and open loops (while, repeat, for) recorded by SyntaxAnalyze; they carry
		/// over from one statement to the next.
		/// </summary>
		private BlockData[] m_ifStack = new BlockData[200];
		private BlockData[] m_doStack = new BlockData[200];
		/// <summary>
		/// Per loop nesting level, the number of break statements seen and the token indexes of
		/// their jump placeholders, filled in when the loop closes.
		/// </summary>
		private int[] m_numBreak = new int[200];
		private int[,] m_breakP = new int[200, 200];
		private List<String> m_evalErrorMessageList = new List<string>();

		// 外部変数（独自拡張用）
		// keyが名前空間、値が実際の変数群。
		// 入れ子構造禁止。OK:Just.used、NG:Just.hoge.used
		private Dictionary<string, Dictionary<string, object>> m_externalVariables = new Dictionary<string, Dictionary<string, object>>();
		/// <summary>解析完了した行の参照</summary>
		public int StatementNo { get { return m_statementNo; } }

		/// <summary>解析結果の参照</summary>
		public TokenData[] Statements { get { return m_statements; } }

		/// <summary>解析完了した行数の参照</summary>
		public int NumStatement { get { return m_numStatement; } }

		/// <summary>Getters</summary>
		public List<String> LexicalAnalysisErrorMessageList { get { return m_lexAnalysisErrorMessageList; } }
		public List<String> SyntaxAnalysisErrorMessageList { get { return m_syntaxAnalysisErrorMessageList; } }
		public FunctionName[] FunctionNameTable { get { return m_functionNameTable; } }
		public int NumberOfFunction { get { return m_numberOfFunction; } set { m_numberOfFunction = value; } }
		/// <summary>
		/// The tables and stacks are exposed whole; only the first PtrNameTable and PtrProgStack
		/// entries are live, and the block stacks use slots 1 up to IfStackP or DoStackP.
		/// </summary>
		public NameData[] NameTable { get { return m_nameTable; } }
		public int PtrNameTable { get { return m_ptrNameTable; } }
		public NameData[] ProgStack { get { return m_progStack; } }
		public int PtrProgStack { get { return m_ptrProgStack; } }
		public BlockData[] IfStack { get { return m_ifStack; } }
		public int IfStackP { get { return m_ifStackP; } }
		public BlockData[] DoStack { get { return m_doStack; } }
		public int DoStackP { get { return m_doStackP; } }
		public List<String> EvalErrorMessageList { get { return m_evalErrorMessageList; } }

		/// <summary>
		/// Logger for this type; the external-variable registration methods report rejected calls
		/// through it.
		/// </summary>
		private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Prepares the engine for a new script by zeroing the function count, if-stack pointer,
		/// name-table length, polish buffer, program length, statement numbering and source
		/// position. m_doStackP, m_ptrProgStack and the operand stack keep their values.
		/// </summary>
		public void Initialize()
		{
			m_numberOfFunction = 0;
			m_ifStackP = 0;
			m_ptrNameTable = 0;
			m_numPolishBuffer = 0;
			m_numStatement = 0;
			m_numStatementNo = 0;
			m_sourceScriptPosition = 0;
			// Registered namespaces are dropped too, so AddExternalVariable has to be called again
			// after Initialize.
			m_externalVariables.Clear();
			LexicalAnalysisErrorMessageList.Clear();
			SyntaxAnalysisErrorMessageList.Clear();
			EvalErrorMessageList.Clear();
		}

		/// <summary>
		/// 独自拡張：外部変数をスクリプトエンジンに登録する。
		/// すでに登録済みの場合、falseを返す。
		/// </summary>
		public bool AddExternalVariable(string nameSpace, Dictionary<string, object> paramMap)
		{
			// Rejects an empty name, a null map and a namespace that is already registered,
			// logging a warning and returning false in each case; to swap a map,
			// RemoveExternalVariable has to come first.
			if (string.IsNullOrEmpty(nameSpace))
			{
				logger.WarnFormat("Namespace null or empty.");
				return false;
			}
			if (paramMap == null)
			{
				logger.WarnFormat("paramMap null.");
				return false;
			}
			if (m_externalVariables.ContainsKey(nameSpace))
			{
				logger.WarnFormat("Variable namespace '{0}' already exists.", nameSpace);
				return false;
			}

			// The map is stored and its entries are read by Eval_MemberAccess each time ns.name is
			// evaluated, not at registration.
			m_externalVariables.Add(nameSpace, paramMap);
			return true;
		}

		/// <summary>
		/// 独自拡張：外部変数をスクリプトエンジンから削除する。
		/// </summary>
		public bool RemoveExternalVariable(string nameSpace)
		{
			// Returns false with a warning for an empty or unknown namespace, and true after
			// removing it.
			if (string.IsNullOrEmpty(nameSpace))
			{
				logger.WarnFormat("Namespace null or empty.");
				return false;
			}
			if (m_externalVariables.ContainsKey(nameSpace) == false)
			{
				logger.WarnFormat("Variable namespace '{0}' not exist.", nameSpace);
				return false;
			}

			m_externalVariables.Remove(nameSpace);
			return true;
		}

		/// <summary>
		/// Searches from the oldest entry up and returns the first match, whereas evaluation
		/// searches newest first; when a parameter or local shares a name with an earlier variable,
		/// this returns the earlier one. NameData.Empty comes back when nothing matches.
		/// </summary>
		public NameData FindNameData(string name)
		{
			for (int i = 0; i < m_ptrNameTable; ++i)
			{
				if (m_nameTable[i].name == name)
				{
					return m_nameTable[i];
				}
			}
			return NameData.Empty;
		}

		/// <summary>
		/// 字句解析
		/// </summary>
		public void LexicalAnalyze()
		{
			// Reads the statement through a window of four words so that multi-word forms can be
			// merged before they are stored; each branch stores one word and refills the window by
			// as many words as it used.
			m_sourceStatemantPosition = 0;
			m_numAnalizedWords = 0;
			// Once the statement is used up LexicalAnalysis0 keeps returning End, so the window
			// fills with End words and the loop stops when End reaches the first slot.
			WordData TK1 = LexicalAnalysis0();
			WordData TK2 = LexicalAnalysis0();
			WordData TK3 = LexicalAnalysis0();
			WordData TK4 = LexicalAnalysis0();
			while (TK1.type != "End")
			{
				// Exponent with a sign: 2.5e-3 arrives as Number 2.5, Name e, Delimiter - and
				// Number 3 and is stored as one Number 2.5e-3, using all four slots.
				if (TK1.type == "Number" && TK2.type == "Name" && TK2.str.ToLower() == "e" && TK3.type == "Delimiter")
				{
					if (TK3.str == "+" || TK3.str == "-")
					{
						if (TK4.type == "Number")
						{
							AddAnalysedWord("Number", TK1.str + TK2.str + TK3.str + TK4.str);
							TK1 = LexicalAnalysis0();
							TK2 = LexicalAnalysis0();
							TK3 = LexicalAnalysis0();
							TK4 = LexicalAnalysis0();
							continue;
						}
					}
				}

				// Exponent without a sign: in 1e5 the identifier scanner reads e5 as one name, so
				// Number 1 and Name e5 become Number 1e5.
				if (TK1.type == "Number" && TK2.type == "Name" && IsEFollowedByNumber(TK2.str))
				{
					AddAnalysedWord("Number", TK1.str + TK2.str);
					TK1 = TK3;
					TK2 = TK4;
					TK3 = LexicalAnalysis0();
					TK4 = LexicalAnalysis0();
				}
				else if (TK1.type == "Delimiter" && TK1.str == ">" && TK2.type == "Delimiter" && TK2.str == "=")
				{
					CombineDelimiter(TK1.str, TK2.str);
					TK1 = TK3;
					TK2 = TK4;
					TK3 = LexicalAnalysis0();
					TK4 = LexicalAnalysis0();
				}
				else if (TK1.type == "Delimiter" && TK1.str == "=" && TK2.type == "Delimiter" && TK2.str == ">")
				{
					CombineDelimiter(TK1.str, TK2.str);
					TK1 = TK3;
					TK2 = TK4;
					TK3 = LexicalAnalysis0();
					TK4 = LexicalAnalysis0();
				}
				else if (TK1.type == "Delimiter" && TK1.str == "=" && TK2.type == "Delimiter" && TK2.str == "<")
				{
					CombineDelimiter(TK1.str, TK2.str);
					TK1 = TK3;
					TK2 = TK4;
					TK3 = LexicalAnalysis0();
					TK4 = LexicalAnalysis0();
				}
				else if (TK1.type == "Delimiter" && TK1.str == "<" && TK2.type == "Delimiter" && TK2.str == "=")
				{
					CombineDelimiter(TK1.str, TK2.str);
					TK1 = TK3;
					TK2 = TK4;
					TK3 = LexicalAnalysis0();
					TK4 = LexicalAnalysis0();
				}
				else if (TK1.type == "Delimiter" && TK1.str == "|" && TK2.type == "Delimiter" && TK2.str == "|")
				{
					CombineDelimiter(TK1.str, TK2.str);
					TK1 = TK3;
					TK2 = TK4;
					TK3 = LexicalAnalysis0();
					TK4 = LexicalAnalysis0();
				}
				else if (TK1.type == "Name" && TK1.str == "or")
				{
					AddAnalysedWord("Delimiter", "||");
					TK1 = TK2;
					TK2 = TK3;
					TK3 = TK4;
					TK4 = LexicalAnalysis0();
				}
				else if (TK1.type == "Delimiter" && TK1.str == "&" && TK2.type == "Delimiter" && TK2.str == "&")
				{
					CombineDelimiter(TK1.str, TK2.str);
					TK1 = TK3;
					TK2 = TK4;
					TK3 = LexicalAnalysis0();
					TK4 = LexicalAnalysis0();
				}
				else if (TK1.type == "Name" && TK1.str == "and")
				{
					AddAnalysedWord("Delimiter", "&&");
					TK1 = TK2;
					TK2 = TK3;
					TK3 = TK4;
					TK4 = LexicalAnalysis0();
				}
				else if (TK1.type == "Delimiter" && TK1.str == "%" && TK2.type == "Delimiter" && TK2.str == "%")
				{
					CombineDelimiter(TK1.str, TK2.str);
					TK1 = TK3;
					TK2 = TK4;
					TK3 = LexicalAnalysis0();
					TK4 = LexicalAnalysis0();
				}
				else if (TK1.type == "Name" && TK1.str == "not")
				{
					AddAnalysedWord("Delimiter", "!");
					TK1 = TK2;
					TK2 = TK3;
					TK3 = TK4;
					TK4 = LexicalAnalysis0();
				}
				else if (TK1.type == "Delimiter" && TK1.str == "!" && TK2.type == "Delimiter" && TK2.str == "=")
				{
					CombineDelimiter(TK1.str, TK2.str);
					TK1 = TK3;
					TK2 = TK4;
					TK3 = LexicalAnalysis0();
					TK4 = LexicalAnalysis0();
				}
				else if (TK1.type == "Delimiter" && TK1.str == "=" && TK2.type == "Delimiter" && TK2.str == "=")
				{
					CombineDelimiter(TK1.str, TK2.str);
					TK1 = TK3;
					TK2 = TK4;
					TK3 = LexicalAnalysis0();
					TK4 = LexicalAnalysis0();
				}
				else if (TK1.type == "Delimiter" && TK1.str == "+" && TK2.type == "Delimiter" && TK2.str == "+")
				{
					CombineDelimiter(TK1.str, TK2.str);
					TK1 = TK3;
					TK2 = TK4;
					TK3 = LexicalAnalysis0();
					TK4 = LexicalAnalysis0();
				}
				else if (TK1.type == "Delimiter" && TK1.str == "-" && TK2.type == "Delimiter" && TK2.str == "-")
				{
					CombineDelimiter(TK1.str, TK2.str);
					TK1 = TK3;
					TK2 = TK4;
					TK3 = LexicalAnalysis0();
					TK4 = LexicalAnalysis0();
				}
				else if (TK1.type == "Delimiter" && TK1.str == "+" && TK2.type == "Delimiter" && TK2.str == "=")
				{
					CombineDelimiter(TK1.str, TK2.str);
					TK1 = TK3;
					TK2 = TK4;
					TK3 = LexicalAnalysis0();
					TK4 = LexicalAnalysis0();
				}
				else if (TK1.type == "Delimiter" && TK1.str == "-" && TK2.type == "Delimiter" && TK2.str == "=")
				{
					CombineDelimiter(TK1.str, TK2.str);
					TK1 = TK3;
					TK2 = TK4;
					TK3 = LexicalAnalysis0();
					TK4 = LexicalAnalysis0();
				}
				else if (TK1.type == "Delimiter" && TK1.str == "*" && TK2.type == "Delimiter" && TK2.str == "=")
				{
					CombineDelimiter(TK1.str, TK2.str);
					TK1 = TK3;
					TK2 = TK4;
					TK3 = LexicalAnalysis0();
					TK4 = LexicalAnalysis0();
				}
				else if (TK1.type == "Delimiter" && TK1.str == "/" && TK2.type == "Delimiter" && TK2.str == "=")
				{
					CombineDelimiter(TK1.str, TK2.str);
					TK1 = TK3;
					TK2 = TK4;
					TK3 = LexicalAnalysis0();
					TK4 = LexicalAnalysis0();
				}
				else if (TK1.type == "Name" && TK1.str == "end" && TK2.type == "Name" && TK2.str == "if")
				{
					AddAnalysedWord(TK1.type, TK1.str + TK2.str);
					TK1 = TK3;
					TK2 = TK4;
					TK3 = LexicalAnalysis0();
					TK4 = LexicalAnalysis0();
				}
				else
				{
					// Any other word is stored unchanged and the window moves by one.
					AddAnalysedWord(TK1.type, TK1.str);
					TK1 = TK2;
					TK2 = TK3;
					TK3 = TK4;
					TK4 = LexicalAnalysis0();
				}
			}
		}

		/// <summary>
		/// Returns the next statement from SourceScript without its terminator and leaves the
		/// position just past it; a blank line yields an empty string. A statement ends at CR, LF,
		/// a semicolon or the end of the script.
		/// </summary>
		public string ExtractStatement()
		{
			string s = "";
			while (m_sourceScriptPosition < m_sourceScript.Length)
			{
				// With CRLF line endings the LF is read as a separate empty statement on the next
				// call.
				if (m_sourceScript[m_sourceScriptPosition] == '\n' || m_sourceScript[m_sourceScriptPosition] == '\r')
				{
					m_sourceScriptPosition++;
					return s;
				}
				if (m_sourceScript[m_sourceScriptPosition] == ';')
				{
					// A for header holds two semicolons of its own: while the text gathered so far
					// contains the substring for, a semicolon is appended instead of ending the
					// statement until two are already in it. With for i=0;i<3;i++;x=1 the third
					// semicolon ends the statement.
					if (s.Contains("for"))
					{
						int n = 0;
						int i = s.IndexOf(';');
						while (i != -1)
						{
							n++;
							i = s.IndexOf(';', i + 1);
						}
						if (n == 2)
						{
							m_sourceScriptPosition++;
							return s;
						}
					}
					else
					{
						m_sourceScriptPosition++;
						return s;
					}
				}
				else if (m_sourceScript[m_sourceScriptPosition] == '_')
				{
					m_sourceScriptPosition++;
					while (m_sourceScriptPosition < m_sourceScript.Length)
					{
						if (m_sourceScript[m_sourceScriptPosition] == '\n' || m_sourceScript[m_sourceScriptPosition] == '\r')
						{
							break;
						}
						m_sourceScriptPosition++;
					}
					m_sourceScriptPosition++;
					// When that reaches the end of the script, the text gathered so far is
					// returned.
					if (m_sourceScriptPosition >= m_sourceScript.Length)
					{
						return s;
					}
				}
				else if (m_sourceScript[m_sourceScriptPosition] == '\'')
				{
					s += m_sourceScript[m_sourceScriptPosition].ToString();
					m_sourceScriptPosition++;
					while (m_sourceScriptPosition < m_sourceScript.Length)
					{
						if (m_sourceScript[m_sourceScriptPosition] == '\n' || m_sourceScript[m_sourceScriptPosition] == '\r')
						{
							m_lexAnalysisErrorMessageList.Add("シングルクォーテーション(')が足りません");
							return s;
						}
						if (m_sourceScript[m_sourceScriptPosition] == '\'')
						{
							s += m_sourceScript[m_sourceScriptPosition].ToString();
							m_sourceScriptPosition++;
							if (m_sourceScriptPosition >= m_sourceScript.Length)
							{
								return s;
							}
							if (m_sourceScript[m_sourceScriptPosition] != '\'')
							{
								break;
							}
						}
						s += m_sourceScript[m_sourceScriptPosition].ToString();
						m_sourceScriptPosition++;
					}
					// Skips the generic copy below because the quoted run has already been
					// appended.
					continue;
				}
				s += m_sourceScript[m_sourceScriptPosition].ToString();
				m_sourceScriptPosition++;
			}
			return s;
		}
		/// <summary>
		/// Called with the cursor on the opening quote; returns a String word without the quotes
		/// and with each doubled quote reduced to one, so 'it''s' gives it's. A missing closing
		/// quote records an error and returns what was read.
		/// </summary>
		private WordData ExtractString()
		{
			string s = "";
			m_sourceStatemantPosition++;
			while (m_sourceStatemantPosition < m_sourceStatement.Length)
			{
				if (m_sourceStatement[m_sourceStatemantPosition] == '\n' || m_sourceStatement[m_sourceStatemantPosition] == '\r')
				{
					m_lexAnalysisErrorMessageList.Add("'がありません");
					return new WordData("String", s);
				}
				if (m_sourceStatement[m_sourceStatemantPosition] == '\'')
				{
					m_sourceStatemantPosition++;
					// A quote followed by anything but another quote closes the string; a second
					// quote falls through and is appended as a literal.
					if (m_sourceStatemantPosition == m_sourceStatement.Length || m_sourceStatement[m_sourceStatemantPosition] != '\'')
					{
						return new WordData("String", s);
					}
				}
				s += m_sourceStatement[m_sourceStatemantPosition].ToString();
				m_sourceStatemantPosition++;
			}
			m_lexAnalysisErrorMessageList.Add("'がありません");
			return new WordData("String", s);
		}
		/// <summary>
		/// Reads digits, then an optional point and more digits, so 12, 12.5, .5 and 12. are each
		/// one word; signs and exponents are left to LexicalAnalyze. A point with no digits on
		/// either side comes back as the Delimiter . used for member access.
		/// </summary>
		private WordData ExtractNumber()
		{
			string s = "";
			while (m_sourceStatemantPosition < m_sourceStatement.Length && StringContains(NumericChars, m_sourceStatement[m_sourceStatemantPosition]) >= 0)
			{
				s += m_sourceStatement[m_sourceStatemantPosition].ToString();
				m_sourceStatemantPosition++;
			}
			if (m_sourceStatemantPosition < m_sourceStatement.Length)
			{
				if (m_sourceStatement[m_sourceStatemantPosition] == '.')
				{
					s += ".";
					m_sourceStatemantPosition++;
					while (m_sourceStatemantPosition < m_sourceStatement.Length && StringContains(NumericChars, m_sourceStatement[m_sourceStatemantPosition]) >= 0)
					{
						s += m_sourceStatement[m_sourceStatemantPosition].ToString();
						m_sourceStatemantPosition++;
					}
				}
			}
			if (s == ".")
			{
				return new WordData("Delimiter", s);
			}
			else
			{
				return new WordData("Number", s);
			}
		}

		/// <summary>
		/// Returns the first index of ch in str, or -1; callers only test the result against zero.
		/// </summary>
		private int StringContains(string str, char ch)
		{
			for (int i = 0; i < str.Length; i++)
			{
				if (str[i] == ch)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Collects a Name up to a quote, whitespace (the full-width space included) or any
		/// character of Delimiters; digits and all other characters are kept, so e5, x1 and
		/// non-ASCII names are single words.
		/// </summary>
		private WordData ExtractIdentifier()
		{
			string s = "";
			while (m_sourceStatemantPosition < m_sourceStatement.Length)
			{
				if (m_sourceStatement[m_sourceStatemantPosition] == '\'' || m_sourceStatement[m_sourceStatemantPosition] == ' ' || m_sourceStatement[m_sourceStatemantPosition] == '　' || m_sourceStatement[m_sourceStatemantPosition] == '\t' || m_sourceStatement[m_sourceStatemantPosition] == '\n' || m_sourceStatement[m_sourceStatemantPosition] == '\r')
				{
					break;
				}
				int i = StringContains(Delimiters, m_sourceStatement[m_sourceStatemantPosition]);
				if (i >= 0)
				{
					break;
				}
				s += m_sourceStatement[m_sourceStatemantPosition].ToString();
				m_sourceStatemantPosition++;
			}
			return new WordData("Name", s);
		}

		/// <summary>
		/// Returns the single character under the cursor; pairing into operators happens in
		/// LexicalAnalyze.
		/// </summary>
		private WordData ExtractDelimiter()
		{
			WordData wordData = new WordData("Delimiter", m_sourceStatement[m_sourceStatemantPosition].ToString());
			m_sourceStatemantPosition++;
			return wordData;
		}
		/// <summary>
		/// Skips blanks, tabs, full-width spaces and line breaks, then picks a scanner by the first
		/// character: quote for strings, digit or point for numbers, a listed delimiter, or
		/// otherwise an identifier. Returns an End word once the statement is used up, on every
		/// later call as well.
		/// </summary>
		private WordData LexicalAnalysis0()
		{
			while (m_sourceStatemantPosition < m_sourceStatement.Length)
			{
				if (m_sourceStatement[m_sourceStatemantPosition] == ' ' || m_sourceStatement[m_sourceStatemantPosition] == '　' || m_sourceStatement[m_sourceStatemantPosition] == '\t')
				{
					m_sourceStatemantPosition++;
				}
				else if (m_sourceStatement[m_sourceStatemantPosition] == '\n')
				{
					m_sourceStatemantPosition++;
				}
				else if (m_sourceStatement[m_sourceStatemantPosition] == '\r')
				{
					m_sourceStatemantPosition++;
				}
				else
				{
					if (m_sourceStatement[m_sourceStatemantPosition] == '\'')
					{
						return ExtractString();
					}
					if (m_sourceStatement[m_sourceStatemantPosition] == '.')
					{
						return ExtractNumber();
					}
					if (StringContains(NumericChars, m_sourceStatement[m_sourceStatemantPosition]) >= 0)
					{
						return ExtractNumber();
					}
					if (StringContains(Delimiters, m_sourceStatement[m_sourceStatemantPosition]) >= 0)
					{
						return ExtractDelimiter();
					}
					return ExtractIdentifier();
				}
			}
			return new WordData("End", "");
		}

		/// <summary>
		/// True for e or E followed by one or more digits only: e5 and E12 qualify, while e and e5x
		/// do not.
		/// </summary>
		private bool IsEFollowedByNumber(string str)
		{
			if (str.Length < 2)
			{
				return false;
			}
			if (str[0] != 'E' && str[0] != 'e')
			{
				return false;
			}
			for (int i = 1; i < str.Length; i++)
			{
				if (StringContains(NumericChars, str[i]) < 0)
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Appends one word to m_analyzedWords; only LexicalAnalyze resets the count.
		/// </summary>
		private void AddAnalysedWord(string type, string str)
		{
			m_analyzedWords[m_numAnalizedWords].type = type;
			m_analyzedWords[m_numAnalizedWords].str = str;
			m_numAnalizedWords++;
		}

		private void CombineDelimiter(string str1, string str2)
		{
			AddAnalysedWord("Delimiter", str1 + str2);
		}

		/// <summary>
		/// Compiles one statement onto the end of m_statements: a StNo token with its number, then
		/// its expression in reverse Polish. Control flow becomes a Number token holding a target
		/// index followed by goto (jump) or then (jump when the popped condition is zero). Targets
		/// not yet known are left empty and filled in by the closing statement through the if and
		/// loop stacks, so statements must be fed in source order.
		/// </summary>
		public void SyntaxAnalyze()
		{
			for (int i = 0; i < m_numAnalizedWords; i++)
			{
				if (m_analyzedWords[i].type == "Name" && m_analyzedWords[i].str == "if")
				{
					// if: the condition up to then is compiled after StNo, followed by an empty
					// Number placeholder and then; IfPush keeps the StNo index and the placeholder
					// index for else and endif.
					if論理式(ref i);
					m_numPolishBuffer = 0;
					PolishTransform();
					m_numStatementNo++;
					int ifS = m_numStatement;
					AddAnalysedToken("StNo", 0, m_numStatementNo.ToString());
					FlushPolishToAnalysedToken();
					IfPush(ifS, m_numStatement, 0);
					AddAnalysedToken("Number", 0, "");
					AddAnalysedToken("then", 0, "then");
					if (i + 1 < m_numAnalizedWords)
					{
						m_syntaxAnalysisErrorMessageList.Add("thenの後に文は書けません");
					}
				}
				else if (m_analyzedWords[i].type == "Name" && m_analyzedWords[i].str == "else")
				{
					// else: an empty goto placeholder, recorded as thenP, skips the else part at
					// run time, and the if placeholder is pointed at the StNo that follows, so a
					// false condition starts the else part.
					m_ifStack[m_ifStackP].thenP = m_numStatement;
					AddAnalysedToken("Number", 0, "");
					AddAnalysedToken("goto", 0, "goto");
					m_numStatementNo++;
					m_statements[m_ifStack[m_ifStackP].ifP].str = m_numStatement.ToString();
					AddAnalysedToken("StNo", 0, m_numStatementNo.ToString());
					if (i + 1 < m_numAnalizedWords)
					{
						m_syntaxAnalysisErrorMessageList.Add("elseの後に文は書けません");
					}
				}
				else if (m_analyzedWords[i].type == "Name" && m_analyzedWords[i].str == "endif")
				{
					// endif: with no else the if placeholder is still empty and now jumps just
					// past this StNo; otherwise the else goto placeholder gets that index. The if
					// stack is then popped.
					m_numStatementNo++;
					AddAnalysedToken("StNo", 0, m_numStatementNo.ToString());
					int jumpIndex = m_ifStack[m_ifStackP].ifP;
					if (m_statements[jumpIndex].str == "")
					{
						m_statements[jumpIndex].str = m_numStatement.ToString();
					}
					else
					{
						m_statements[m_ifStack[m_ifStackP].thenP].str = m_numStatement.ToString();
					}
					if (i + 1 < m_numAnalizedWords)
					{
						m_syntaxAnalysisErrorMessageList.Add("endifの後に文は書けません");
					}
					m_ifStackP--;
				}
				else if (m_analyzedWords[i].type == "Name" && m_analyzedWords[i].str == "while")
				{
					// while: compiled like if, but DoPush opens a loop level and keeps the
					// condition's StNo index as the jump-back target for wend.
					i++;
					CopyTokenBuffer(ref i);
					m_numPolishBuffer = 0;
					PolishTransform();
					m_numStatementNo++;
					int whileS = m_numStatement;
					AddAnalysedToken("StNo", 0, m_numStatementNo.ToString());
					FlushPolishToAnalysedToken();
					DoPush(whileS, m_numStatement, 0, "while");
					AddAnalysedToken("Number", 0, "");
					AddAnalysedToken("then", 0, "then");
				}
				else if (m_analyzedWords[i].type == "Name" && m_analyzedWords[i].str == "wend")
				{
					// wend: jumps back to the while's StNo so the condition is tested again, and
					// points the while's exit placeholder and every break of this level just past
					// this goto.
					m_numStatementNo++;
					AddAnalysedToken("StNo", 0, m_numStatementNo.ToString());
					AddAnalysedToken("Number", 0, m_doStack[m_doStackP].bp.ToString());
					AddAnalysedToken("goto", 0, "goto");
					string wendS = m_numStatement.ToString();
					if (m_doStack[m_doStackP].type == "while")
					{
						m_statements[m_doStack[m_doStackP].ifP].str = wendS;
					}
					else
					{
						m_syntaxAnalysisErrorMessageList.Add("while_wendの対応がとれません.文=" + m_numStatementNo.ToString());
					}
					for (int j = 0; j < m_numBreak[m_doStackP]; j++)
					{
						m_statements[m_breakP[m_doStackP, j]].str = wendS;
					}
					if (i + 1 < m_numAnalizedWords)
					{
						m_syntaxAnalysisErrorMessageList.Add("wendの後に文は書けません.文=" + m_numStatementNo.ToString());
					}
					m_doStackP--;
				}
				else if (m_analyzedWords[i].type == "Name" && m_analyzedWords[i].str == "repeat")
				{
					// repeat compiles only a StNo and opens a loop level whose jump-back target is
					// that StNo.
					m_numStatementNo++;
					int repeatS = m_numStatement;
					AddAnalysedToken("StNo", 0, m_numStatementNo.ToString());
					DoPush(repeatS, m_numStatement, 0, "repeat");
				}
				else if (m_analyzedWords[i].type == "Name" && m_analyzedWords[i].str == "until")
				{
					// until: when the condition is zero, then jumps back to the repeat's StNo, and
					// a nonzero condition falls through; breaks of this level are pointed at the
					// index after then.
					i++;
					CopyTokenBuffer(ref i);
					m_numPolishBuffer = 0;
					PolishTransform();
					m_numStatementNo++;
					AddAnalysedToken("StNo", 0, m_numStatementNo.ToString());
					FlushPolishToAnalysedToken();
					string s = m_doStack[m_doStackP].bp.ToString();
					AddAnalysedToken("Number", 0, s);
					AddAnalysedToken("then", 0, "then");
					string untilS = m_numStatement.ToString();
					if (m_doStack[m_doStackP].type != "repeat")
					{
						m_syntaxAnalysisErrorMessageList.Add("repeat_untilの対応がとれません.文=" + m_numStatementNo.ToString());
					}
					for (int k = 0; k < m_numBreak[m_doStackP]; k++)
					{
						m_statements[m_breakP[m_doStackP, k]].str = untilS;
					}
					if (m_doStackP > 0)
					{
						m_doStackP--;
					}
				}
				else if (m_analyzedWords[i].type == "Name" && m_analyzedWords[i].str == "for")
				{
					// for init; cond; incr is laid out as StNo, init, goto to cond, a second StNo
					// with the same number for next to jump to, incr, cond, exit placeholder,
					// then. For for i=0;i<3;i++ in an empty program: StNo at 0, i 0 = at 1 to 3,
					// Number 9 at 4, goto at 5, StNo at 6, i ++ at 7 and 8, i 3 < at 9 to 11,
					// placeholder at 12, then at 13.
					i++;
					for初期化(ref i);
					m_numPolishBuffer = 0;
					PolishTransform();
					m_numStatementNo++;
					AddAnalysedToken("StNo", 0, m_numStatementNo.ToString());
					FlushPolishToAnalysedToken();
					m_numPolishBuffer = 0;
					for判定(ref i);
					PolishTransform();
					for (int l = 0; l < m_numPolishBuffer; l++)
					{
						m_tempStatement[l] = m_polishBuffer[l];
					}
					int c = m_numPolishBuffer;
					int ifS = m_numStatement;
					AddAnalysedToken("Number", 0, "");
					AddAnalysedToken("goto", 0, "goto");
					int whileS = m_numStatement;
					AddAnalysedToken("StNo", 0, m_numStatementNo.ToString());
					for増分(ref i);
					m_numPolishBuffer = 0;
					PolishTransform();
					FlushPolishToAnalysedToken();
					//トークンバッファを書き込む
					m_statements[ifS].str = m_numStatement.ToString();
					// The condition saved before the increment is appended after the goto
					// placeholder has been pointed at it, so the first pass skips the increment.
					for (int d = 0; d < c; d++)
					{
						m_statements[m_numStatement++] = m_tempStatement[d];
					}
					DoPush(whileS, m_numStatement, 0, "for");
					AddAnalysedToken("Number", 0, "");
					AddAnalysedToken("then", 0, "then");
				}
				else if (m_analyzedWords[i].type == "Name" && m_analyzedWords[i].str == "next")
				{
					// next: jumps back to the for's second StNo, which runs the increment and then
					// the condition, and points the exit placeholder and this level's breaks just
					// past the goto. The rest of the statement's words are not read.
					m_numStatementNo++;
					AddAnalysedToken("StNo", 0, m_numStatementNo.ToString());
					AddAnalysedToken("Number", 0, m_doStack[m_doStackP].bp.ToString());
					AddAnalysedToken("goto", 0, "goto");
					string nextS = m_numStatement.ToString();
					if (m_doStack[m_doStackP].type == "for")
					{
						m_statements[m_doStack[m_doStackP].ifP].str = nextS;
					}
					else
					{
						m_syntaxAnalysisErrorMessageList.Add("for_nextの対応がとれません.文=" + m_numStatementNo.ToString());
					}
					nextS = m_numStatement.ToString();
					for (int j = 0; j < m_numBreak[m_doStackP]; j++)
					{
						m_statements[m_breakP[m_doStackP, j]].str = nextS;
					}
					if (i + 1 < m_numAnalizedWords)
					{
						m_syntaxAnalysisErrorMessageList.Add("nextの後に文は書けません.文=" + m_numStatementNo.ToString());
					}
					m_doStackP--;
					break;
				}
				else if (m_analyzedWords[i].type == "Name" && m_analyzedWords[i].str == "break")
				{
					// break: records its empty goto placeholder under the innermost open loop; the
					// closing wend, until or next fills it with the loop's exit index.
					m_numStatementNo++;
					AddAnalysedToken("StNo", 0, m_numStatementNo.ToString());
					m_breakP[m_doStackP, m_numBreak[m_doStackP]++] = m_numStatement;
					AddAnalysedToken("Number", 0, "");
					AddAnalysedToken("goto", 0, "goto");
					if (i + 1 < m_numAnalizedWords)
					{
						m_syntaxAnalysisErrorMessageList.Add("breakの後に文は書けません");
					}
					break;
				}
				else if (m_analyzedWords[i].type == "Name" && m_analyzedWords[i].str == "function")
				{
					// function name(p1, p2): the name is written to slot m_numberOfFunction as a
					// sentinel and searched from slot 0, so a name seen before reuses its slot and
					// a new one raises the count. The entry point is the index of the StNo written
					// next.
					i++;
					if (m_analyzedWords[i].type != "Name")
					{
						m_syntaxAnalysisErrorMessageList.Add("関数名がありません。" + m_analyzedWords[i].str);
					}
					else
					{
						m_functionNameTable[m_numberOfFunction].name = m_analyzedWords[i].str;
						int j = 0;
						while (m_functionNameTable[j].name != m_analyzedWords[i].str) j++;
						if (j >= m_numberOfFunction)
						{
							m_numberOfFunction++;
						}
						m_functionNameTable[j].ptr = m_numStatement;
						m_numStatementNo++;
						AddAnalysedToken("StNo", 0, m_numStatementNo.ToString());
						i++;
						if (m_analyzedWords[i].type != "Delimiter" || m_analyzedWords[i].str != "(")
						{
							m_syntaxAnalysisErrorMessageList.Add("左括弧がありません。" + m_analyzedWords[i].str);
						}
						i++;
						// Parameters compile to *PStart*, one *Parm* per name in source order,
						// then *PEnd*; at run time *PStart* and *Parm* bind the arguments of the
						// call.
						AddAnalysedToken("*PStart*", 0, "*PStart*");
						if (i < m_numAnalizedWords)
						{
							while (i < m_numAnalizedWords)
							{
								if (m_analyzedWords[i].type == "Name")
								{
									m_statements[m_numStatement].operation = "*Parm*";
									m_statements[m_numStatement].priority = 0;
									m_statements[m_numStatement].str = m_analyzedWords[i].str;
									m_numStatement++;
								}
								else
								{
									m_syntaxAnalysisErrorMessageList.Add("引数名がありません。" + m_analyzedWords[i].str);
								}
								i++;
								if (m_analyzedWords[i].type != "Delimiter" || m_analyzedWords[i].str != "," && m_analyzedWords[i].str != ")")
								{
									m_syntaxAnalysisErrorMessageList.Add("コンマ，または右括弧がありません。" + m_analyzedWords[i].str);
								}
								i++;
							}
						}
						AddAnalysedToken("*PEnd*", 0, "*PEnd*");
					}
				}
				else if (m_analyzedWords[i].type == "Name" && m_analyzedWords[i].str == "dim")
				{
					// dim a(3), b: each comma-separated item compiles to a *dimStart token with
					// the item's first word, then its expression with the last token renamed dim,
					// so a(3) becomes *dimStart a, ArgEnd, 3, dim and b becomes *dimStart b, dim.
					i++;
					m_numStatementNo++;
					AddAnalysedToken("StNo", 0, m_numStatementNo.ToString());
					while (i < m_numAnalizedWords)
					{
						string s = m_analyzedWords[i].str;
						token複写Comma(ref i);
						m_numPolishBuffer = 0;
						PolishTransform();
						AddAnalysedToken("*dimStart", 0, s);
						m_polishBuffer[m_numPolishBuffer - 1].operation = "dim";
						FlushPolishToAnalysedToken();
						// Steps over the comma where token複写Comma stopped.
						i++;
					}
				}
				else if (m_analyzedWords[i].type == "Name" && m_analyzedWords[i].str == "end")
				{
					// end compiles a token that stops Eval; the rest of the statement's words are
					// not read.
					m_numStatementNo++;
					AddAnalysedToken("StNo", 0, m_numStatementNo.ToString());
					AddAnalysedToken("end", 0, "end");
					if (i + 1 < m_numAnalizedWords)
					{
						m_syntaxAnalysisErrorMessageList.Add("endの後に文は書けません.文=" + m_numStatementNo.ToString());
					}
					break;
				}
				else if (m_analyzedWords[i].type == "Name" && m_analyzedWords[i].str == "return")
				{
					// return: the expression is compiled after StNo and followed by a return
					// token, which Eval_return uses to go back to the caller.
					i++;
					CopyTokenBuffer(ref i);
					m_numPolishBuffer = 0;
					PolishTransform();
					m_numStatementNo++;
					AddAnalysedToken("StNo", 0, m_numStatementNo.ToString());
					FlushPolishToAnalysedToken();
					AddAnalysedToken("return", 0, "return");
					m_numStatement.ToString();
				}
				else
				{
					// Any other statement is an expression, such as an assignment or a call,
					// compiled whole.
					CopyTokenBuffer(ref i);
					m_numPolishBuffer = 0;
					PolishTransform();
					m_numStatementNo++;
					AddAnalysedToken("StNo", 0, m_numStatementNo.ToString());
					FlushPolishToAnalysedToken();
				}
			}
		}

		private void PushPolishStack(TokenData TK)
		{
			m_polishStack[m_ptrPolishStack++] = TK;
		}
		/// <summary>
		/// Popping an empty stack gives an Empty token, which the pop loops below use as their stop
		/// signal.
		/// </summary>
		private TokenData PopPolishStack()
		{
			if (m_ptrPolishStack == 0)
			{
				return new TokenData("Empty", 0, "");
			}
			return m_polishStack[--m_ptrPolishStack];
		}
		private void AddToPolishBuffer(TokenData TK)
		{
			m_polishBuffer[m_numPolishBuffer] = TK;
			m_numPolishBuffer++;
		}
		/// <summary>
		/// An incoming ( never pops anything and always lands on top of the stack.
		/// </summary>
		private void PushPolishStackWithPriority(TokenData TK)
		{
			if (m_ptrPolishStack > 0)
			{
				// The <= test pops operators of equal priority first, which makes them
				// left-associative: 8-3-2 gives 3. Only = is right-associative, so a = b = 1 sets
				// both. A ( waiting on the stack has priority 0, so it stops the popping.
				while (m_ptrPolishStack > 0 && (TK.priority < m_polishStack[m_ptrPolishStack - 1].priority || TK.priority == m_polishStack[m_ptrPolishStack - 1].priority && TK.operation != "=") && (TK.operation != "("))
				{
					AddToPolishBuffer(PopPolishStack());
				}
			}
			PushPolishStack(TK);
		}
		/// <summary>
		/// Handles ): operators move to the output until a ( (dropped) or a Func (moved to the
		/// output, closing the call). For f(a+b) the output is ArgEnd a b + Func.
		/// </summary>
		private void popProcS()
		{
			TokenData TK = PopPolishStack();
			while (TK.operation != "Empty")
			{
				if (TK.operation == "(")
				{
					return;
				}
				if (TK.operation == "Func")
				{
					AddToPolishBuffer(TK);
					return;
				}
				AddToPolishBuffer(TK);
				TK = PopPolishStack();
			}
		}
		/// <summary>
		/// Handles a comma between arguments: the finished argument's operators go to the output
		/// and the Func marker is pushed back so the call stays open.
		/// </summary>
		private void popProcF()
		{
			TokenData TK = PopPolishStack();
			while (TK.operation != "Empty")
			{
				if (TK.operation == "Func")
				{
					PushPolishStack(TK);
					return;
				}
				AddToPolishBuffer(TK);
				TK = PopPolishStack();
			}
		}

		/// <summary>
		/// Moves operators to the output until the Block marker opened by an inline if, then or
		/// else, which is dropped.
		/// </summary>
		private void popProcBlock()
		{
			TokenData TK = PopPolishStack();
			while (TK.operation != "Empty")
			{
				if (TK.operation == "Block")
				{
					return;
				}
				AddToPolishBuffer(TK);
				TK = PopPolishStack();
			}
		}
		/// <summary>
		/// Moves every entry left on the stack to the output, top first, at the end of an
		/// expression.
		/// </summary>
		private void FlushPolishStackToPolishBuffer()
		{
			TokenData TK = PopPolishStack();
			while (m_ptrPolishStack > 0)
			{
				AddToPolishBuffer(TK);
				TK = PopPolishStack();
			}
			if (TK.operation != "Empty")
			{
				AddToPolishBuffer(TK);
			}
		}
		/// <summary>
		/// Copies the words after if up to then into m_analyzedTokens and leaves i just past then;
		/// without then it copies to the end of the statement.
		/// </summary>
		private void if論理式(ref int i)
		{
			m_numAnalizedTokens = 0;
			i++;
			if (i < m_numAnalizedWords)
			{
				while (i < m_numAnalizedWords)
				{
					if (m_analyzedWords[i].type == "Name" && m_analyzedWords[i].str == "then")
					{
						i++;
						return;
					}
					m_analyzedTokens[m_numAnalizedTokens++] = m_analyzedWords[i++];
				}
			}
		}
		/// <summary>
		/// Copies every word from i to the end of the statement and leaves i at the word count.
		/// </summary>
		private void CopyTokenBuffer(ref int i)
		{
			m_numAnalizedTokens = 0;
			while (i < m_numAnalizedWords)
			{
				m_analyzedTokens[m_numAnalizedTokens] = m_analyzedWords[i];
				m_numAnalizedTokens++;
				i++;
			}
		}
		/// <summary>
		/// Copies one dim item: stops at a comma outside parentheses and leaves i on it, so the
		/// commas inside a(2,3) are kept.
		/// </summary>
		private void token複写Comma(ref int i)
		{
			m_numAnalizedTokens = 0;
			int ParenCount = 0;
			while (i < m_numAnalizedWords)
			{
				if (m_analyzedWords[i].type == "Delimiter" && m_analyzedWords[i].str == "(")
				{
					ParenCount++;
				}
				else if (m_analyzedWords[i].type == "Delimiter" && m_analyzedWords[i].str == ")")
				{
					ParenCount--;
				}
				else if (ParenCount == 0 && m_analyzedWords[i].type == "Delimiter" && m_analyzedWords[i].str == ",")
				{
					return;
				}
				m_analyzedTokens[m_numAnalizedTokens] = m_analyzedWords[i];
				m_numAnalizedTokens++;
				i++;
			}
		}
		/// <summary>
		/// for初期化, for判定 and for増分 share one body: copy words up to the next semicolon and step
		/// past it, or copy to the end of the statement.
		/// </summary>
		private void for初期化(ref int i)
		{
			m_numAnalizedTokens = 0;
			if (i < m_numAnalizedWords)
			{
				while (i < m_numAnalizedWords)
				{
					if (m_analyzedWords[i].type == "Delimiter" && m_analyzedWords[i].str == ";")
					{
						i++;
						return;
					}
					m_analyzedTokens[m_numAnalizedTokens++] = m_analyzedWords[i++];
				}
			}
		}
		private void for判定(ref int i)
		{
			m_numAnalizedTokens = 0;
			if (i < m_numAnalizedWords)
			{
				while (i < m_numAnalizedWords)
				{
					if (m_analyzedWords[i].type == "Delimiter" && m_analyzedWords[i].str == ";")
					{
						i++;
						return;
					}
					m_analyzedTokens[m_numAnalizedTokens++] = m_analyzedWords[i++];
				}
			}
		}
		private void for増分(ref int i)
		{
			m_numAnalizedTokens = 0;
			if (i < m_numAnalizedWords)
			{
				while (i < m_numAnalizedWords)
				{
					if (m_analyzedWords[i].type == "Delimiter" && m_analyzedWords[i].str == ";")
					{
						i++;
						return;
					}
					m_analyzedTokens[m_numAnalizedTokens++] = m_analyzedWords[i++];
				}
			}
		}
		/// <summary>
		/// Appends one token to the program; the value of m_numStatement before the call is the
		/// index that jump placeholders store.
		/// </summary>
		private void AddAnalysedToken(string op, int pr, string str)
		{
			m_statements[m_numStatement].operation = op;
			m_statements[m_numStatement].priority = pr;
			m_statements[m_numStatement].str = str;
			m_numStatement++;
		}
		/// <summary>
		/// Pre-increments, so the first open if uses slot 1; BP is the StNo index, IfP the
		/// condition's placeholder and ThenP the else goto placeholder, which else sets.
		/// </summary>
		private void IfPush(int BP, int IfP, int ThenP)
		{
			m_ifStackP++;
			m_ifStack[m_ifStackP].bp = BP;
			m_ifStack[m_ifStackP].ifP = IfP;
			m_ifStack[m_ifStackP].thenP = ThenP;
			m_ifStack[m_ifStackP].type = "if";
		}
		/// <summary>
		/// Opens a loop level and clears its break count; BP is the jump-back index and IfP the
		/// exit placeholder, while repeat passes the index after its StNo, which until leaves as it
		/// is.
		/// </summary>
		private void DoPush(int BP, int IfP, int ThenP, string Type)
		{
			m_doStackP++;
			m_doStack[m_doStackP].bp = BP;
			m_doStack[m_doStackP].ifP = IfP;
			m_doStack[m_doStackP].thenP = ThenP;
			m_doStack[m_doStackP].type = Type;
			m_numBreak[m_doStackP] = 0;
		}
		/// <summary>
		/// Appends the output of the last PolishTransform to the program.
		/// </summary>
		private void FlushPolishToAnalysedToken()
		{
			for (int i = 0; i < m_numPolishBuffer; i++)
			{
				m_statements[m_numStatement++] = m_polishBuffer[i];
			}
		}
		/// <summary>
		/// operandPermitted records whether an operand is expected: there, + - ++ -- are prefix
		/// operators and a name followed by ( opens a call; after an operand the same symbols are
		/// binary or postfix. Priorities from high to low: . 500, ^ 400, prefix 300, * / % mod 200,
		/// binary + - 100, comparisons 50, ! 40, || &amp;&amp; %% 30, assignments and postfix 10.
		/// </summary>
		private void PolishTransform()
		{
			m_numPolishBuffer = 0;
			m_ptrPolishStack = 0;
			int i = 0;
			bool operandPermitted = true;
			for (; i < m_numAnalizedTokens; i++)
			{
				if (operandPermitted)
				{
					if (m_analyzedTokens[i].type == "Delimiter")
					{
						if (m_analyzedTokens[i].str == "+" || m_analyzedTokens[i].str == "-")
						{
							// Prefix + and - get a $ suffix so Eval can tell them from the binary
							// ones. For -2^2, ^ at 400 does not pop -$ at 300, giving 2 2 ^ -$,
							// which is -4.
							PushPolishStackWithPriority(new TokenData(m_analyzedTokens[i].str + "$", 300, m_analyzedTokens[i].str));
							continue;
						}
					}
					if (m_analyzedTokens[i].type == "Delimiter")
					{
						if (m_analyzedTokens[i].str == "++" || m_analyzedTokens[i].str == "--")
						{
							PushPolishStackWithPriority(new TokenData(m_analyzedTokens[i].str + "$", 300, m_analyzedTokens[i].str));
							continue;
						}
					}
					// ! sits below the comparisons: ! 1 == 2 gives 1 2 == ! and evaluates to 1.
					if (m_analyzedTokens[i].type == "Delimiter" && m_analyzedTokens[i].str == "!")
					{
						PushPolishStackWithPriority(new TokenData(m_analyzedTokens[i].str, 40, m_analyzedTokens[i].str));
						continue;
					}
					if (m_analyzedTokens[i].type == "Delimiter" && m_analyzedTokens[i].str == "(")
					{
						PushPolishStackWithPriority(new TokenData(m_analyzedTokens[i].str, 0, m_analyzedTokens[i].str));
						continue;
					}
					// An if inside an expression goes to the output at once, with a Block marker
					// on the stack that then, else or endif closes.
					if (m_analyzedTokens[i].type == "Name" && m_analyzedTokens[i].str == "if")
					{
						AddToPolishBuffer(new TokenData("if", 0, m_analyzedTokens[i].str));
						PushPolishStack(new TokenData("Block", 0, m_analyzedTokens[i].str));
						continue;
					}
					// A name directly followed by ( is a call or an array element: ArgEnd goes out
					// first so Eval can find where the arguments start, Func waits on the stack,
					// and the ( is skipped.
					if (m_analyzedTokens[i].type == "Name")
					{
						if (i < m_numAnalizedTokens - 1)
						{
							if (m_analyzedTokens[i + 1].type == "Delimiter")
							{
								if (m_analyzedTokens[i + 1].str == "(")
								{
									AddToPolishBuffer(new TokenData("ArgEnd", 0, m_analyzedTokens[i].str));
									PushPolishStack(new TokenData("Func", 0, m_analyzedTokens[i].str));
									i++;
									continue;
								}
							}
						}
					}
					// Any other non-delimiter word (Name, Number or String) is an operand and goes
					// out as is; after it an operator is expected.
					if (m_analyzedTokens[i].type != "Delimiter")
					{
						AddToPolishBuffer(new TokenData(m_analyzedTokens[i].type, 0, m_analyzedTokens[i].str));
						operandPermitted = false;
						continue;
					}
					// A delimiter where an operand is expected, such as a leading *, ends the
					// conversion with an error; what was converted so far is still flushed.
					m_syntaxAnalysisErrorMessageList.Add("001 区切記号の位置の誤り。逆ポーランド変換中のエラー。");
					break;
				}
				// The branches below handle the operator position and leave an operand expected
				// next, except after ), which ends an operand.
				operandPermitted = true;
				if (m_analyzedTokens[i].type == "Delimiter")
				{
					if (m_analyzedTokens[i].str == "+" || m_analyzedTokens[i].str == "-")
					{
						PushPolishStackWithPriority(new TokenData(m_analyzedTokens[i].str, 100, m_analyzedTokens[i].str));
						continue;
					}
				}
				if (m_analyzedTokens[i].type == "Delimiter")
				{
					if (m_analyzedTokens[i].str == "++" || m_analyzedTokens[i].str == "--")
					{
						// After an operand, ++ and -- are postfix, with priority 10 and no $
						// suffix.
						PushPolishStackWithPriority(new TokenData(m_analyzedTokens[i].str, 10, m_analyzedTokens[i].str));
						continue;
					}
				}
				if (m_analyzedTokens[i].type == "Delimiter")
				{
					if (m_analyzedTokens[i].str == "+=" || m_analyzedTokens[i].str == "-=")
					{
						PushPolishStackWithPriority(new TokenData(m_analyzedTokens[i].str, 10, m_analyzedTokens[i].str));
						continue;
					}
				}
				if (m_analyzedTokens[i].type == "Delimiter")
				{
					if (m_analyzedTokens[i].str == "*=" || m_analyzedTokens[i].str == "/=")
					{
						PushPolishStackWithPriority(new TokenData(m_analyzedTokens[i].str, 10, m_analyzedTokens[i].str));
						continue;
					}
				}

				// Because an incoming = leaves an equal-priority = on the stack, a = b = 1
				// compiles to a b 1 = =, so the inner assignment runs first.
				if (m_analyzedTokens[i].type == "Delimiter" && m_analyzedTokens[i].str == "=")
				{
					PushPolishStackWithPriority(new TokenData(m_analyzedTokens[i].str, 10, m_analyzedTokens[i].str));
				}
				else
				{
					if (m_analyzedTokens[i].type == "Delimiter")
					{
						// || && and %% share one priority and group from the left: a || b && c is
						// read as (a || b) && c.
						if (m_analyzedTokens[i].str == "||" || m_analyzedTokens[i].str == "&&" || m_analyzedTokens[i].str == "%%")
						{
							PushPolishStackWithPriority(new TokenData(m_analyzedTokens[i].str, 30, m_analyzedTokens[i].str));
							continue;
						}
					}
					if (m_analyzedTokens[i].type == "Delimiter")
					{
						// => and =< are rewritten to >= and <= so Eval only sees one spelling.
						if (m_analyzedTokens[i].str == "==" || m_analyzedTokens[i].str == "!=" || m_analyzedTokens[i].str == ">" || m_analyzedTokens[i].str == ">=" || m_analyzedTokens[i].str == "=>" || m_analyzedTokens[i].str == "<" || m_analyzedTokens[i].str == "<=" || m_analyzedTokens[i].str == "=<")
						{
							if (m_analyzedTokens[i].str == "=>")
							{
								m_analyzedTokens[i].str = ">=";
							}
							else if (m_analyzedTokens[i].str == "=<")
							{
								m_analyzedTokens[i].str = "<=";
							}
							PushPolishStackWithPriority(new TokenData(m_analyzedTokens[i].str, 50, m_analyzedTokens[i].str));
							continue;
						}
					}
					if (m_analyzedTokens[i].type == "Delimiter")
					{
						if (m_analyzedTokens[i].str == "*" || m_analyzedTokens[i].str == "/" || m_analyzedTokens[i].str == "%")
						{
							PushPolishStackWithPriority(new TokenData(m_analyzedTokens[i].str, 200, m_analyzedTokens[i].str));
							continue;
						}
					}
					// mod arrives as a Name, not a delimiter, and gets the same priority as %.
					if (m_analyzedTokens[i].type == "Name" && m_analyzedTokens[i].str == "mod")
					{
						PushPolishStackWithPriority(new TokenData(m_analyzedTokens[i].str, 200, m_analyzedTokens[i].str));
					}
					else if (m_analyzedTokens[i].type == "Delimiter" && m_analyzedTokens[i].str == "^")
					{
						PushPolishStackWithPriority(new TokenData(m_analyzedTokens[i].str, 400, m_analyzedTokens[i].str));
					}
					else if (m_analyzedTokens[i].type == "Delimiter" && m_analyzedTokens[i].str == ")")
					{
						// ) closes a group or a call; the result counts as an operand, so an
						// operator must follow.
						popProcS();
						operandPermitted = false;
					}
					else if (m_analyzedTokens[i].type == "Delimiter" && m_analyzedTokens[i].str == ".")
					{
						// . binds tighter than any other operator, so ns.x + 1 is (ns.x) + 1.
						PushPolishStackWithPriority(new TokenData(m_analyzedTokens[i].str, 500, m_analyzedTokens[i].str));
					}
					else if (m_analyzedTokens[i].type == "Delimiter" && m_analyzedTokens[i].str == ",")
					{
						popProcF();
					}
					else
					{
						if (m_analyzedTokens[i].type == "Name")
						{
							// An inline then or else closes the pending Block, goes to the output
							// and opens a new Block.
							if (m_analyzedTokens[i].str == "then" || m_analyzedTokens[i].str == "else")
							{
								popProcBlock();
								AddToPolishBuffer(new TokenData(m_analyzedTokens[i].str, 0, m_analyzedTokens[i].str));
								PushPolishStack(new TokenData("Block", 0, m_analyzedTokens[i].str));
								operandPermitted = true;
								continue;
							}
						}
						if (m_analyzedTokens[i].type == "Name" && m_analyzedTokens[i].str == "endif")
						{
							popProcBlock();
							AddToPolishBuffer(new TokenData(m_analyzedTokens[i].str, 0, m_analyzedTokens[i].str));
							operandPermitted = true;
						}
						else
						{
							// Any other word in operator position, for example a second name right
							// after a name, ends the conversion with an error.
							m_syntaxAnalysisErrorMessageList.Add("002 名前の位置または演算子の誤り。逆ポーランド変換中のエラー。");
							break;
						}
					}
				}
			}
			// Whatever is left on the stack goes out, also after an error break.
			FlushPolishStackToPolishBuffer();
		}
		/// <summary>
		/// Runs the program from index 0. Each step sets m_nextIP to the following index, handles
		/// the token and moves there, so jumps, calls and returns work by overwriting m_nextIP.
		/// Operands and names are pushed; operator tokens pop their operands and push a result. The
		/// loop ends past the last token or at an end token, which adds a message first.
		/// </summary>
		public void Eval()
		{
			NameData NM, V;
			int ProgramCounter = 0;
			PushEvalStack(new NameData("*Function*"));
			while (ProgramCounter < m_numStatement)
			{
				m_nextIP = ProgramCounter + 1;
				if (m_statements[ProgramCounter].operation == "end")
				{
					m_evalErrorMessageList.Add("プログラムの終了です。カウンタ=" + ProgramCounter.ToString());
					return;
				}
				switch (m_statements[ProgramCounter].operation)
				{
					case "+":
						Eval_add();
						break;
					case "-":
						Eval_sub();
						break;
					case "%":
						Eval_mod();
						break;
					case "*":
						Eval_mult();
						break;
					case "mod":
						Eval_mod();
						break;
					case "/":
						Eval_dev();
						break;
					case "^":
						Eval_exp();
						break;
					case "=":
						Eval_set();
						break;
					case "++":
						Eval_PPset();
						break;
					case "--":
						Eval_MMset();
						break;
					case "++$":
						Eval_BeforPPset();
						break;
					case "--$":
						Eval_BeforMMset();
						break;
					case "-$":
						Eval_minus();
						break;
					case "+$":
						Eval_plus();
						break;
					case "+=":
						Eval_AsignPset();
						break;
					case "-=":
						Eval_AsignMset();
						break;
					case "*=":
						Eval_AsignMultset();
						break;
					case "/=":
						Eval_AsignDivset();
						break;
					case "==":
						Eval_equal();
						break;
					case "!=":
						Eval_not_equal();
						break;
					case ">":
						Eval_greater_than();
						break;
					case ">=":
						Eval_greater_than_equal();
						break;
					case "<":
						Eval_less_than();
						break;
					case "<=":
						Eval_less_than_equal();
						break;
					case "||":
						Eval_or();
						break;
					case "&&":
						Eval_and();
						break;
					case "%%":
						Eval_exclusive_or();
						break;
					case "!":
						Eval_not();
						break;
					case "ArgEnd":
						Eval_Arg();
						break;
					case "Func":
						Eval_func(m_statements[ProgramCounter].str);
						break;
					case "*dimStart":
						Eval_dimStart(m_statements[ProgramCounter].str);
						break;
					case "dim":
						Eval_dim();
						break;
					case "*PStart*":
						Eval_PStart();
						break;
					case "*Parm*":
						Eval_Param(m_statements[ProgramCounter].str);
						break;
					case "return":
						Eval_return();
						break;
					case ".":
						Eval_MemberAccess();
						break;
					// StNo starts a statement: the operand stack is emptied, dropping any value
					// left by the previous statement, and the number is kept for call bookkeeping.
					case "StNo":
						m_statementNo = int.Parse(m_statements[ProgramCounter].str);
						m_ptrEvalStack = 0;
						break;
					// goto pops its target index, pushed by the Number token just before it.
					case "goto":
						NM = Eval(PopEvalStack());
						m_nextIP = (int)NM.val;
						break;
					// then pops the target first and the condition second; a nonzero condition
					// goes on to the next token and zero jumps. Non-numeric operands record an
					// error and go on.
					case "then":
						V = Eval(PopEvalStack());
						NM = Eval(PopEvalStack());
						if (NM.type == "Number" && V.type == "Number")
						{
							if (NM.val != 0.0)
							{
								break;
							}
							m_nextIP = (int)V.val;
							break;
						}
						m_evalErrorMessageList.Add("評価エラーです");
						break;
					// Operands and any token without a case here, such as *PEnd*, go through
					// PushEvalStack.
					default:
						PushEvalStack(m_statements[ProgramCounter]);
						break;
				}
				ProgramCounter = m_nextIP;
				Eval_Display_Result(ProgramCounter);
			}
		}
		/// <summary>
		/// String and Number tokens become nameless values, numbers through double.Parse, so 1e5
		/// and 2.5 are accepted; Name tokens stay unresolved names so an assignment can still find
		/// the variable; any other token becomes 0.
		/// </summary>
		private void PushEvalStack(TokenData TK)
		{
			string operation = TK.operation;
			if (operation == "String")
			{
				m_evalStack[m_ptrEvalStack] = new NameData("", TK.str);
			}
			else if (operation == "Number")
			{
				m_evalStack[m_ptrEvalStack] = new NameData("", double.Parse(TK.str));
			}
			else if (operation == "Name")
			{
				m_evalStack[m_ptrEvalStack] = new NameData(TK.str);
			}
			else
			{
				m_evalStack[m_ptrEvalStack] = new NameData("", 0.0);
			}
			m_ptrEvalStack++;
		}
		private void PushEvalStack(NameData NM)
		{
			m_evalStack[m_ptrEvalStack] = NM;
			m_ptrEvalStack++;
		}
		/// <summary>
		/// Pushes the dim target's name, typed *dimStart, so Eval_dim can find where the item's
		/// values start.
		/// </summary>
		private void Eval_dimStart(string S)
		{
			m_evalStack[m_ptrEvalStack] = new NameData(S);
			m_evalStack[m_ptrEvalStack].type = "*dimStart";

			m_ptrEvalStack++;
		}

		/// <summary>
		/// Adds one zero-valued entry per index combination by recursion: P holds the sizes with
		/// the last dimension at P[0], N counts down, and S carries the index text built so far. At
		/// N below zero the entry name(S) is stored; indexes made here run from 1 to the size.
		/// </summary>
		private void Eval_Array_gen(string nameDT, NameData[] P, int N, string S)
		{
			int I;
			if (N < 0)
			{
				m_nameTable[m_ptrNameTable++] = new NameData(nameDT + "(" + S + ")", 0.0);
				return;
			}
			for (I = 1; I <= P[N].val; I++)
			{
				Eval_Array_gen(nameDT, P, N - 1, S + "," + I.ToString());
			}
		}

		/// <summary>
		/// A plain name, with only its marker on the stack, becomes one variable set to 0.
		/// Otherwise the sizes above ARGEND are popped, last dimension first, and names are made
		/// with the first index from 0 to size-1 and the rest from 1 to size: dim a(2,3) creates
		/// a(0,1), a(0,2), a(0,3), a(1,1), a(1,2), a(1,3).
		/// </summary>
		private void Eval_dim()
		{
			NameData[] P = new NameData[200];
			NameData DT;
			DT = PopEvalStack();
			int N;
			if (DT.type == "*dimStart")
			{
				m_nameTable[m_ptrNameTable++] = new NameData(DT.name, 0.0);
				return;
			}
			N = 0;
			while (m_ptrEvalStack >= 0 && DT.type != "ARGEND")
			{
				P[N++] = DT;
				DT = PopEvalStack();
			}
			DT = PopEvalStack();
			if (DT.type != "*dimStart")
			{
				m_evalErrorMessageList.Add("**System Error(Dim文)");
				return;
			}
			int myN = N - 1;
			if (myN >= 0)
			{
				for (int i = 0; i <= P[myN].val - 1; ++i)
				{
					Eval_Array_gen(DT.name, P, myN - 1, i.ToString());
				}
			}
		}
		/// <summary>
		/// ArgEnd runs before the arguments are evaluated and pushes a marker; Eval_func and
		/// Eval_dim pop down to it to count the arguments.
		/// </summary>
		private void Eval_Arg()
		{
			m_evalStack[m_ptrEvalStack] = new NameData("ARGEND");
			m_evalStack[m_ptrEvalStack].type = "ARGEND";
			m_ptrEvalStack++;
		}
		/// <summary>
		/// An empty stack yields a value named $$Undefined$$, which Eval turns into 0.
		/// </summary>
		private NameData PopEvalStack()
		{
			NameData popEvalStack = new NameData("$$Undefined$$");
			if (m_ptrEvalStack > 0)
			{
				m_ptrEvalStack--;
				popEvalStack = m_evalStack[m_ptrEvalStack];
			}
			return popEvalStack;
		}

		/// <summary>
		/// Strings and numbers come back as they are, Refer values follow their table index, and
		/// names are looked up from the newest table entry down, following Refer links to the
		/// variable they point to. An unknown name is added with value 0 and that new entry is
		/// returned, so reading a variable creates it.
		/// </summary>
		private NameData Eval(NameData NM)
		{
			int I;
			string type;
			if ((type = NM.type) != null)
			{
				switch (type)
				{
					case "String":
						return NM;
					case "Number":
						return NM;
					case "Refer":
						return Eval(m_nameTable[(int)NM.val]);
				}
			}
			if (NM.name == "$$Undefined$$")
			{
				return new NameData("", 0.0);
			}
			m_nameTable[m_ptrNameTable] = NM;
			I = -1;
			for (int i = m_ptrNameTable - 1; i >= 0; i--)
			{
				if (m_nameTable[i].name == NM.name)
				{
					I = i;
					break;
				}
			}
			if (I < 0)
			{
				m_nameTable[m_ptrNameTable] = new NameData(NM.name, 0.0);
				m_ptrNameTable++;
				return new NameData(NM.name, 0.0);
			}
			while (m_nameTable[I].type == "Refer")
			{
				I = (int)m_nameTable[I].val;
			}
			return m_nameTable[I];
		}
		/// <summary>
		/// NM1 is popped first and is the right operand. Two numbers add, two strings join, and a
		/// string with a number joins the number's text on its side, so 'a' + 1 gives a1; any other
		/// mix gives 0.
		/// </summary>
		private void Eval_add()
		{
			NameData NM1;
			NameData NM2;
			NM1 = Eval(PopEvalStack());
			NM2 = Eval(PopEvalStack());
			if (NM2.type != "Number" || NM1.type != "Number")
			{
				if (NM2.type != "String" || NM1.type != "String")
				{
					if (NM2.type == "String" && NM1.type == "Number")
					{
						PushEvalStack(new NameData("", NM2.text + NM1.val.ToString()));
						return;
					}
					if (NM2.type == "Number" && NM1.type == "String")
					{
						PushEvalStack(new NameData("", NM2.val.ToString() + NM1.text));
						return;
					}
					PushEvalStack(new NameData("", 0.0));
					return;
				}
				PushEvalStack(new NameData("", NM2.text + NM1.text));
				return;
			}
			PushEvalStack(new NameData("", NM2.val + NM1.val));
		}

		/// <summary>
		/// Non-numeric operands add no error message; the result is the string 計算できません, which flows
		/// into later operations. The other arithmetic operators, the unary signs, the logical
		/// operators and ordered comparisons of mixed types do the same.
		/// </summary>
		private void Eval_sub()
		{
			NameData NM1, NM2;
			NM1 = Eval(PopEvalStack());
			NM2 = Eval(PopEvalStack());
			if (NM2.type != "Number" || NM1.type != "Number")
			{
				PushEvalStack(new NameData("", "計算できません"));
				return;
			}
			PushEvalStack(new NameData("", NM2.val - NM1.val));
		}
		private void Eval_mult()
		{
			NameData NM1, NM2;
			NM1 = Eval(PopEvalStack());
			NM2 = Eval(PopEvalStack());
			if (NM2.type != "Number" || NM1.type != "Number")
			{
				PushEvalStack(new NameData("", "計算できません"));
				return;
			}
			PushEvalStack(new NameData("", NM2.val * NM1.val));
		}
		/// <summary>
		/// Division follows double rules, so dividing by zero gives an infinity or NaN rather than
		/// an exception.
		/// </summary>
		private void Eval_dev()
		{
			NameData NM1, NM2;
			NM1 = Eval(PopEvalStack());
			NM2 = Eval(PopEvalStack());
			if (NM2.type != "Number" || NM1.type != "Number")
			{
				PushEvalStack(new NameData("", "計算できません"));
				return;
			}
			PushEvalStack(new NameData("", NM2.val / NM1.val));
		}
		private void Eval_exp()
		{
			NameData NM1, NM2;
			NM1 = Eval(PopEvalStack());
			NM2 = Eval(PopEvalStack());
			if (NM2.type != "Number" || NM1.type != "Number")
			{
				PushEvalStack(new NameData("", "計算できません"));
				return;
			}
			PushEvalStack(new NameData("", Math.Pow(NM2.val, NM1.val)));
		}
		/// <summary>
		/// Both operands are truncated to long before the remainder, so 7.9 mod 3 is 7 % 3 = 1 and
		/// -7 mod 3 is -1. A right operand between -1 and 1 truncates to 0, and the long remainder
		/// then throws DivideByZeroException.
		/// </summary>
		private void Eval_mod()
		{
			NameData NM1, NM2;
			NM1 = Eval(PopEvalStack());
			NM2 = Eval(PopEvalStack());
			if (NM2.type != "Number" || NM1.type != "Number")
			{
				PushEvalStack(new NameData("", "計算できません"));
				return;
			}
			PushEvalStack(new NameData("", (double)((long)NM2.val % (long)NM1.val)));
		}
		private void Eval_minus()
		{
			NameData NM1;
			NM1 = Eval(PopEvalStack());
			if (NM1.type != "Number")
			{
				PushEvalStack(new NameData("", "計算できません"));
				return;
			}
			PushEvalStack(new NameData("", -NM1.val));
		}
		private void Eval_plus()
		{
			NameData NM1;
			NM1 = Eval(PopEvalStack());
			if (NM1.type != "Number")
			{
				PushEvalStack(new NameData("", "計算できません"));
				return;
			}
			PushEvalStack(new NameData("", NM1.val));
		}
		/// <summary>
		/// Comparison and logic results are numbers, 1.0 for true and 0.0 for false, which the then
		/// token reads as nonzero and zero.
		/// </summary>
		private void Eval_Boolean(bool R)
		{
			if (R)
			{
				PushEvalStack(new NameData("", 1.0));
				return;
			}
			PushEvalStack(new NameData("", 0.0));
		}
		/// <summary>
		/// Numbers compare by value and strings with string.Compare; a number against a string is
		/// never equal, so 1 == '1' gives 0.
		/// </summary>
		private void Eval_equal()
		{
			NameData NM1, NM2;

			NM1 = Eval(PopEvalStack());
			NM2 = Eval(PopEvalStack());
			if (NM2.type != "Number" || NM1.type != "Number")
			{
				if (NM2.type != "String" || NM1.type != "String")
				{
					Eval_Boolean(false);
					return;
				}
				Eval_Boolean(string.Compare(NM2.text, NM1.text) == 0);
				return;
			}
			Eval_Boolean(NM2.val == NM1.val);
		}
		/// <summary>
		/// Mixed types count as not equal and give 1.
		/// </summary>
		private void Eval_not_equal()
		{
			NameData NM1, NM2;

			NM1 = Eval(PopEvalStack());
			NM2 = Eval(PopEvalStack());
			if (NM2.type != "Number" || NM1.type != "Number")
			{
				if (NM2.type != "String" || NM1.type != "String")
				{
					Eval_Boolean(true);
					return;
				}
				Eval_Boolean(string.Compare(NM2.text, NM1.text) != 0);
				return;
			}
			Eval_Boolean(NM2.val != NM1.val);
		}
		/// <summary>
		/// Strings are ordered by string.Compare under the current culture's rules; a number
		/// against a string pushes the error string instead of 0 or 1.
		/// </summary>
		private void Eval_greater_than()
		{
			NameData NM1, NM2;

			NM1 = Eval(PopEvalStack());
			NM2 = Eval(PopEvalStack());
			if (NM2.type != "Number" || NM1.type != "Number")
			{
				if (NM2.type != "String" || NM1.type != "String")
				{
					PushEvalStack(new NameData("", "計算できません"));
					return;
				}
				Eval_Boolean(string.Compare(NM2.text, NM1.text) > 0);
				return;
			}
			Eval_Boolean(NM2.val > NM1.val);
		}
		private void Eval_greater_than_equal()
		{
			NameData NM1, NM2;

			NM1 = Eval(PopEvalStack());
			NM2 = Eval(PopEvalStack());
			if (NM2.type != "Number" || NM1.type != "Number")
			{
				if (NM2.type != "String" || NM1.type != "String")
				{
					PushEvalStack(new NameData("", "計算できません"));
					return;
				}
				Eval_Boolean(string.Compare(NM2.text, NM1.text) >= 0);
				return;
			}
			Eval_Boolean(NM2.val >= NM1.val);
		}
		private void Eval_less_than()
		{
			NameData NM1, NM2;

			NM1 = Eval(PopEvalStack());
			NM2 = Eval(PopEvalStack());
			if (NM2.type != "Number" || NM1.type != "Number")
			{
				if (NM2.type != "String" || NM1.type != "String")
				{
					PushEvalStack(new NameData("", "計算できません"));
					return;
				}
				Eval_Boolean(string.Compare(NM2.text, NM1.text) < 0);
				return;
			}
			Eval_Boolean(NM2.val < NM1.val);
		}
		private void Eval_less_than_equal()
		{
			NameData NM1, NM2;

			NM1 = Eval(PopEvalStack());
			NM2 = Eval(PopEvalStack());
			if (NM2.type != "Number" || NM1.type != "Number")
			{
				if (NM2.type != "String" || NM1.type != "String")
				{
					PushEvalStack(new NameData("", "計算できません"));
					return;
				}
				Eval_Boolean(string.Compare(NM2.text, NM1.text) <= 0);
				return;
			}
			Eval_Boolean(NM2.val <= NM1.val);
		}
		/// <summary>
		/// Both operands are evaluated before the operator runs, so there is no short-circuit: a
		/// side effect on the right, such as i++, always happens.
		/// </summary>
		private void Eval_or()
		{
			NameData NM1, NM2;

			NM1 = Eval(PopEvalStack());
			NM2 = Eval(PopEvalStack());
			if (NM2.type != "Number" || NM1.type != "Number")
			{
				PushEvalStack(new NameData("", "計算できません"));
				return;
			}
			Eval_Boolean(NM2.val != 0.0 || NM1.val != 0.0);
		}
		private void Eval_and()
		{
			NameData NM1, NM2;

			NM1 = Eval(PopEvalStack());
			NM2 = Eval(PopEvalStack());
			if (NM2.type != "Number" || NM1.type != "Number")
			{
				PushEvalStack(new NameData("", "計算できません"));
				return;
			}
			Eval_Boolean(NM2.val != 0.0 && NM1.val != 0.0);
		}
		/// <summary>
		/// %% is true when exactly one operand is nonzero.
		/// </summary>
		private void Eval_exclusive_or()
		{
			NameData NM1, NM2;

			NM1 = Eval(PopEvalStack());
			NM2 = Eval(PopEvalStack());
			if (NM2.type != "Number" || NM1.type != "Number")
			{
				PushEvalStack(new NameData("", "計算できません"));
				return;
			}
			Eval_Boolean(NM2.val != 0.0 ^ NM1.val != 0.0);
		}
		/// <summary>
		/// ! gives 1 for 0 and 0 for any other number.
		/// </summary>
		private void Eval_not()
		{
			NameData NM1;

			NM1 = Eval(PopEvalStack());
			if (NM1.type != "Number")
			{
				PushEvalStack(new NameData("", "計算できません"));
				return;
			}
			Eval_Boolean(NM1.val == 0.0);
		}
		/// <summary>
		/// Has no body; it is called after every step with the next program counter.
		/// </summary>
		private void Eval_Display_Result(int ProgramCounter)
		{
		}
		/// <summary>
		/// Index of the newest table entry with the same name, or -1.
		/// </summary>
		private int Eval_set_search(NameData P)
		{
			for (int i = m_ptrNameTable - 1; i >= 0; i--)
			{
				if (m_nameTable[i].name == P.name)
				{
					return i;
				}
			}
			return -1;
		}
		/// <summary>
		/// Finds the storage slot for a name: the newest matching entry, followed through Refer
		/// links so a by-reference parameter leads to the caller's variable; an unknown name gets a
		/// new entry set to 0.
		/// </summary>
		private int Eval_set_pointer(NameData P)
		{
			int retI = Eval_set_search(P);
			if (retI >= 0)
			{
				while (m_nameTable[retI].type == "Refer")
				{
					retI = (int)m_nameTable[retI].val;
				}
				return retI;
			}
			m_nameTable[m_ptrNameTable] = new NameData(P.name, 0.0);
			retI = m_ptrNameTable++;
			return retI;
		}
		/// <summary>
		/// The right side is evaluated but the left side is popped raw, since only its name is
		/// needed. Type, text and number are written into the target slot and the value is pushed
		/// again, so an assignment can sit inside a larger expression.
		/// </summary>
		private void Eval_set()
		{
			NameData V, P_V;
			int I;
			V = Eval(PopEvalStack());
			P_V = PopEvalStack();
			I = Eval_set_pointer(P_V);
			m_nameTable[I].text = V.text;
			m_nameTable[I].type = V.type;
			m_nameTable[I].val = V.val;
			PushEvalStack(V);
		}
		/// <summary>
		/// Strings become String values; int, float, double, decimal and bool become numbers, true
		/// being 1; other types use their ToString text and record an error. An unknown namespace
		/// or name gives an empty string and an error. The namespace name is also entered as a
		/// variable if missing, and the result is stored under ns.name, replacing an older entry,
		/// and pushed.
		/// </summary>
		private void Eval_MemberAccess()
		{
			NameData rightNameData, leftNameData, newNameData;
			rightNameData = Eval(PopEvalStack());	// X.rightNameData
			leftNameData = PopEvalStack();			// leftNameData.X
			Eval_set_pointer(leftNameData);
			if (m_externalVariables.ContainsKey(leftNameData.name))
			{
				if (m_externalVariables[leftNameData.name].ContainsKey(rightNameData.name))
				{
					object objTemp = m_externalVariables[leftNameData.name][rightNameData.name];

					if( objTemp is string)
					{
						leftNameData.type = "String";
						leftNameData.text = (objTemp as string);
					}
					else if( objTemp is int )
					{
						leftNameData.type = "Number";
						leftNameData.val = (int)objTemp;
					}
					else if( objTemp is float )
					{
						leftNameData.type = "Number";
						leftNameData.val = (float)objTemp;
					}
					else if( objTemp is double )
					{
						leftNameData.type = "Number";
						leftNameData.val = (double)objTemp;
					}
					else if( objTemp is decimal )
					{
						leftNameData.type = "Number";
						leftNameData.val = (double)(decimal)objTemp;
					}
					else if( objTemp is bool)
					{
						leftNameData.type = "Number";
						leftNameData.val = (bool)objTemp ? 1 : 0;
					}
					else
					{
						leftNameData.type = "String";
						leftNameData.text = objTemp.ToString();
						m_evalErrorMessageList.Add(string.Format("エラー：未対応の型: '{0}'", objTemp.GetType().ToString()));
					}
				}
				else
				{
					leftNameData.type = "String";
					leftNameData.text = "";
					m_evalErrorMessageList.Add(string.Format("エラー：名前空間'{0}'に存在しない変数: '{1}'", leftNameData.name, rightNameData.name));
				}
			}
			else
			{
				leftNameData.type = "String";
				leftNameData.text = "";
				m_evalErrorMessageList.Add(string.Format("エラー：未定義の名前空間: '{0}'", leftNameData.name));
			}

			newNameData = new NameData();
			newNameData = leftNameData;
			newNameData.name = leftNameData.name + "." + rightNameData.name;

			int I = Eval_set_search(newNameData);
			if (I == -1)
			{
				m_nameTable[m_ptrNameTable] = newNameData;
				m_ptrNameTable++;
			}
			else
			{
				m_nameTable[I] = newNameData;
			}
			PushEvalStack(newNameData);
		}
		/// <summary>
		/// Postfix ++: the operand is evaluated and pushed before its table slot is raised by 1;
		/// Eval_BeforPPset does the two steps in the opposite order.
		/// </summary>
		private void Eval_PPset()
		{
			NameData V_P;
			int I;
			V_P = PopEvalStack();
			PushEvalStack(Eval(V_P));
			I = Eval_set_pointer(V_P);
			m_nameTable[I].val = m_nameTable[I].val + 1.0;
		}
		private void Eval_MMset()
		{
			NameData V_P;
			int I;
			V_P = PopEvalStack();
			PushEvalStack(Eval(V_P));
			I = Eval_set_pointer(V_P);
			m_nameTable[I].val = m_nameTable[I].val - 1.0;
		}
		/// <summary>
		/// += adds two numbers and otherwise turns the variable into a string: a number 1 += 'x'
		/// gives 1x, a string += a number appends the number's text, and any other pair appends the
		/// right text. The updated variable is pushed.
		/// </summary>
		private void Eval_AsignPset()
		{
			NameData V, V_P;
			int I;
			V = Eval(PopEvalStack());
			V_P = PopEvalStack();
			I = Eval_set_pointer(V_P);
			if (m_nameTable[I].type == "Number" && V.type == "Number")
			{
				m_nameTable[I].val = m_nameTable[I].val + V.val;
			}
			else if (m_nameTable[I].type == "Number" && V.type == "String")
			{
				m_nameTable[I].type = "String";
				m_nameTable[I].text = m_nameTable[I].val.ToString() + V.text;
			}
			else if (m_nameTable[I].type == "String" && V.type == "Number")
			{
				m_nameTable[I].type = "String";
				m_nameTable[I].text = m_nameTable[I].text + V.val;
			}
			else
			{
				m_nameTable[I].type = "String";
				m_nameTable[I].text += V.text;
			}
			PushEvalStack(Eval(V_P));
		}
		/// <summary>
		/// -=, *= and /= only work on two numbers; otherwise the variable is left as it was and an
		/// error is recorded.
		/// </summary>
		private void Eval_AsignMset()
		{
			NameData V, V_P;
			int I;
			V = Eval(PopEvalStack());
			V_P = PopEvalStack();
			I = Eval_set_pointer(V_P);
			if (m_nameTable[I].type == "Number" && V.type == "Number")
			{
				m_nameTable[I].val = m_nameTable[I].val - V.val;
			}
			else
			{
				m_evalErrorMessageList.Add("演算の型が異なります");
			}
			PushEvalStack(Eval(V_P));
		}
		private void Eval_AsignMultset()
		{
			NameData V, V_P;
			int I;
			V = Eval(PopEvalStack());
			V_P = PopEvalStack();
			I = Eval_set_pointer(V_P);
			if (m_nameTable[I].type == "Number" && V.type == "Number")
			{
				m_nameTable[I].val = m_nameTable[I].val * V.val;
			}
			else
			{
				m_evalErrorMessageList.Add("演算の型が異なります");
			}
			PushEvalStack(Eval(V_P));
		}
		private void Eval_AsignDivset()
		{
			NameData V, V_P;
			int I;
			V = Eval(PopEvalStack());
			V_P = PopEvalStack();
			I = Eval_set_pointer(V_P);
			if (m_nameTable[I].type == "Number" && V.type == "Number")
			{
				m_nameTable[I].val = m_nameTable[I].val / V.val;
			}
			else
			{
				m_evalErrorMessageList.Add("演算の型が異なります");
			}
			PushEvalStack(Eval(V_P));
		}
		/// <summary>
		/// Prefix ++: raises the variable's slot by 1, then evaluates and pushes it.
		/// </summary>
		private void Eval_BeforPPset()
		{
			NameData V_P;
			int I;
			V_P = PopEvalStack();
			m_nameTable[m_ptrNameTable] = V_P;
			I = Eval_set_pointer(V_P);
			m_nameTable[I].val = m_nameTable[I].val + 1.0;
			PushEvalStack(Eval(V_P));
		}
		private void Eval_BeforMMset()
		{
			NameData V_P;
			int I;
			V_P = PopEvalStack();
			m_nameTable[m_ptrNameTable] = V_P;
			I = Eval_set_pointer(V_P);
			m_nameTable[I].val = m_nameTable[I].val - 1.0;
			PushEvalStack(Eval(V_P));
		}

		/// <summary>
		/// Builds a nameless result from the given text, number and type for the built-in
		/// functions.
		/// </summary>
		private NameData Eval_func(string S, double V, string T)
		{
			return new NameData("")
			{
				type = T,
				val = V,
				text = S
			};
		}
		/// <summary>
		/// Saves the return index on the program stack as *progStart, then moves the rest of the
		/// operand stack, the caller's unfinished expression, above it top first, entering any
		/// names in the name table. A *function* marker holding the caller's statement number is
		/// then added to the name table, and execution goes on at the function's StNo.
		/// </summary>
		private void Eval_funCall(FunctionName FName)
		{
			int ptr;
			string S;
			ptr = FName.ptr;
			S = FName.name;
			NameData NM_tmp;
			m_progStack[m_ptrProgStack++] = new NameData("*progStart", (double)m_nextIP);
			while (m_ptrEvalStack > 0)
			{
				NM_tmp = PopEvalStack();
				if (NM_tmp.type != "Number" && NM_tmp.type != "String")
				{
					Eval_set_pointer(NM_tmp);
				}
				m_progStack[m_ptrProgStack++] = NM_tmp;
				// Each saved entry is also written to the eval message list as a trace line.
				m_evalErrorMessageList.Add("ProgStack =" + NM_tmp.name + " " + NM_tmp.type);
			}
			m_nextIP = ptr;
			int numNtBef = m_ptrNameTable;
			m_nameTable[m_ptrNameTable++] = new NameData("*function*", S);
			m_nameTable[numNtBef].val = m_statementNo;
		}

		/// <summary>
		/// Empties the operand stack and moves saved entries back from the program stack until
		/// *progStart, which holds the return index; saved top first and restored from the top, the
		/// caller's stack returns in its first order. The return value is pushed on top, and
		/// name-table entries are dropped down to and including the newest *function* marker, which
		/// also restores m_statementNo.
		/// </summary>
		private void Eval_return()
		{
			NameData NM = Eval(PopEvalStack());
			NameData PCcont;
			m_ptrEvalStack = 0;
			while (m_ptrProgStack > 0)
			{
				PCcont = m_progStack[--m_ptrProgStack];
				if (PCcont.name == "*progStart")
				{
					m_nextIP = (int)PCcont.val;
					break;
				}
				PushEvalStack(PCcont);
			}
			PushEvalStack(NM);
			while (m_ptrNameTable > 0)
			{
				PCcont = m_nameTable[--m_ptrNameTable];
				if (PCcont.name == "*function*")
				{
					m_statementNo = (int)PCcont.val;
					return;
				}
			}
		}

		/// <summary>
		/// m_ptrArg counts down from the argument count, and since m_argData holds the last
		/// argument at index 0, the first *Parm* receives the first argument.
		/// </summary>
		private void Eval_PStart()
		{
			m_ptrArg = m_numArg;
		}
		/// <summary>
		/// Binds one parameter as a new table entry. A number or string argument is stored as a
		/// value; a name argument makes the parameter a Refer to that variable, searched among
		/// entries older than the newest *function* marker, so assigning to the parameter changes
		/// that variable. A name not found binds 0 with an error, and running out of arguments
		/// records an error and binds nothing.
		/// </summary>
		private void Eval_Param(string Pname)
		{
			if (m_ptrArg <= 0)
			{
				m_evalErrorMessageList.Add("引数の数が合いません.");
				return;
			}
			int I, V_P;

			NameData P = m_argData[--m_ptrArg];
			I = m_ptrNameTable;
			m_nameTable[m_ptrNameTable++] = new NameData(Pname);
			string type;
			if ((type = P.type) != null)
			{
				if (type == "Number" || type == "String")
				{
					m_nameTable[I].type = P.type;
					m_nameTable[I].text = P.text;
					m_nameTable[I].val = P.val;
					return;
				}
			}
			V_P = m_ptrNameTable - 1;
			while (V_P >= 0 && m_nameTable[V_P].name != "*function*")
			{
				V_P--;
			}
			while (V_P >= 0 && m_nameTable[V_P].name != P.name)
			{
				V_P--;
			}
			if (V_P < 0 || m_nameTable[V_P].name != P.name)
			{
				m_evalErrorMessageList.Add("変数" + P.name + "が見つかりません.");
				m_nameTable[I].type = "Number";
				m_nameTable[I].val = 0.0;
				return;
			}
			m_nameTable[I].type = "Refer";
			m_nameTable[I].val = (double)V_P;
		}
		/// <summary>
		/// Pops the arguments down to the ARGEND marker into m_argData, last argument first and
		/// without evaluating them. A user function is called through Eval_funCall; otherwise a
		/// built-in runs, or the name is read as an array element, and the result is pushed.
		/// </summary>
		private void Eval_func(string Fname)
		{
			int i, j;
			string S;
			double dVal;
			string sT;
			NameData localNM;
			NameData NM;
			NM = PopEvalStack();
			m_numArg = 0;
			while (m_ptrEvalStack > 0 && NM.type != "ARGEND")
			{
				m_argData[m_numArg] = NM;
				m_numArg++;
				NM = PopEvalStack();
			}
			S = "";
			dVal = 0.0;
			sT = "Number";
			// 組込関数の中には，1 オペランドのものがあり 評価系スタックから 1 つのデータを取り出し，対応する関数を呼び出す．
			// 標準関数は 1～2 オペランドを取る．評価系スタックから引数の個数分のデータを取り出し，対応する関数を呼び出す．
			m_functionNameTable[m_numberOfFunction].name = Fname;
			// The name just written to slot m_numberOfFunction stops this search, so i equals the
			// count exactly when no user function has that name.
			i = 0;
			while (m_functionNameTable[i].name != Fname)
			{
				i++;
			}
			if (i != m_numberOfFunction)
			{
				Eval_funCall(m_functionNameTable[i]);
				return;
			}
			// sin, cos and tan take radians, as Math does; ToString turns a number into text, and
			// MsgBox adds its argument's text to the eval message list and returns it as a string.
			switch (Fname)
			{
				case "sin":
					localNM = Eval_func(S, Math.Sin(Eval(m_argData[0]).val), sT);
					break;
				case "cos":
					localNM = Eval_func(S, Math.Cos(Eval(m_argData[0]).val), sT);
					break;
				case "tan":
					localNM = Eval_func(S, Math.Tan(Eval(m_argData[0]).val), sT);
					break;
				case "abs":
					localNM = Eval_func(S, Math.Abs(Eval(m_argData[0]).val), sT);
					break;
				case "ToString":
					double dTemp = Eval(m_argData[0]).val;
					localNM = Eval_func(dTemp.ToString(), dVal, "String");
					break;
				case "MsgBox":
					localNM = Eval(m_argData[0]);
					if (localNM.type == "Number")
					{
						S = localNM.val.ToString();
					}
					else
					{
						S = localNM.text;
					}

					this.m_evalErrorMessageList.Add(S);
					localNM = Eval_func(S, 0.0, "String");
					break;
				// Array access: the arguments, evaluated in source order, are joined into a name
				// such as a(1,2), matching the names Eval_dim creates; the entry is found or
				// created with 0 and pushed with that name, so an assignment can target it.
				default:
					localNM = Eval(m_argData[m_numArg - 1]);
					S = Fname + "(" + localNM.val.ToString();
					j = m_numArg - 2;
					while (j >= 0)
					{
						localNM = Eval(m_argData[j]);
						S = S + "," + localNM.val.ToString();
						j--;
					}
					S += ")";
					i = Eval_set_pointer(new NameData(S));
					localNM = Eval(m_nameTable[i]);
					break;
			}

			PushEvalStack(localNM);
		}
	}
}
