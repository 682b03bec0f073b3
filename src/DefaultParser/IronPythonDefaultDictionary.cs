/*
 * Supplies completion names and help text for a Python console by evaluating the dotted prefix of
 * the word being typed in a PythonEngine. GetChild and GetHelp both hand their tokens to
 * GetReturnType, which evaluates leading tokens in Python until a value other than a module
 * appears, then follows the remaining tokens through reflection. If the walk ends without a .NET
 * type, as for a module or an empty prefix, the names come from Python's dir(). Otherwise they are
 * the public member names of that type, static for a type object and instance for a value. Help
 * text is built from reflected member signatures.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using IronPython.Hosting;
using IronPython.Runtime;
using IronPython.Runtime.Calls;
using IronPython.Runtime.Types;

namespace Editor.DefaultParser
{

	/// <summary>
	/// IronPython用辞書。
	/// おまけで入っています。
	/// </summary>
	class IronPythonDefaultDictionary : IIntelisenceDictionary
	{
		/// <summary>
		/// Added only when dir() is asked for the global scope, that is for an empty prefix, and
		/// then sorted together with the dir() names.
		/// </summary>
		private readonly string[] _reserveWords = new string[] { 
			"and", "del", "for", "is", "raise", "assert", "elif", "from", "lambda", "return",
			"break", "else", "global", "not", "try", "class", "except", "if", "or", "while",
			"continue", "exec", "import", "pass", "yield", "def", "finally", "in", "print",
			"help" };

		/// <summary>
		/// Every Evaluate of the token walk and every dir() call runs in this engine.
		/// </summary>
		private PythonEngine _engine;

		internal IronPythonDefaultDictionary(PythonEngine engine)
		{
			this._engine = engine;
		}

		#region IIntelisenceDictionary       メンバー

		/// <summary>
		/// 以下の方法で、トークンを列挙し、対象となる型とそのメンバーを列挙する。
		/// ・検索するトークンは、Objectでできて
		/// いる。ここから、
		/// ・Moduleの場合。
		/// → dir(Objectname)する。
		/// ・Instance、staticの場合。
		/// → reflectionで、メンバーを調べる。
		/// arg1.arg2.まで、辞書登録する。
		/// </summary>
		/// <param name="parseResult"></param>
		/// <returns></returns>
		public string[] GetChild(IParseResult parseResult)
		{
			// Requires the concrete ParseResult; any other IParseResult leaves result null.
			ParseResult result = parseResult as ParseResult;

			string[] tokenList = result.GetPickUpTokens();

			System.Type dotNetType;
			bool isInstance;
			// Every failure (a Python error, None, a builtin function or an unresolved member)
			// gives an empty list instead of an exception.
			bool isSuccess = GetReturnType(tokenList, out dotNetType, out isInstance);
			if (isSuccess == false)
			{
				return new string[] { };
			}

			//全部表示する場合。
			if (dotNetType == null)
			{
				// No .NET type means the prefix is a module or empty: tokens ["os"] become
				// dir(os), and no tokens become dir(), with the keywords merged in by CreateArray.
				string text = CreateFullText(tokenList, 0, tokenList.Length);
				string[] texts = GetPythonDir(text);
				System.Array.Sort(texts);
				return texts;
			}
			//ドットネットなメンバーを表示する場合。
			BindingFlags bindingFlags = GetBindingFlags(isInstance);
			List<MemberInfo> memberInfoList = GetMembersInfoList(dotNetType, bindingFlags);

			List<string> memberNameList = new List<string>();
			// Overloads share a name, so duplicates are dropped; for example, the several
			// String.Format overloads add one entry.
			foreach (MemberInfo memberInfo in memberInfoList)
			{
				if (memberNameList.Contains(memberInfo.Name) == false)
				{
					memberNameList.Add(memberInfo.Name);
				}
			}

			// Sorted so that IntelisenceController.EditChanged can take the first entry that is
			// not less than the typed text.
			memberNameList.Sort();
			return memberNameList.ToArray();
		}

		/// <summary>
		/// 型の、メソッド・プロパティ・イベント・コンストラクタを
		/// フィルターチェックなしで、ぶっちゃけ、列挙する。
		/// ※ネストした、型はまだ、こちらでは調査されていない。
		/// </summary>
		/// <param name="dotNetType"></param>
		/// <param name="bindingFlags"></param>
		/// <returns></returns>
		private List<MemberInfo> GetMembersInfoList(System.Type dotNetType, BindingFlags bindingFlags)
		{
			List<MemberInfo> memberInfoList = new List<MemberInfo>();

			MethodInfo[] methodInfos = dotNetType.GetMethods(bindingFlags);
			memberInfoList.AddRange(methodInfos);

			PropertyInfo[] propertyInfos = dotNetType.GetProperties(bindingFlags);
			memberInfoList.AddRange(propertyInfos);

			EventInfo[] eventInfos = dotNetType.GetEvents(bindingFlags);
			memberInfoList.AddRange(eventInfos);

			// Instance is always added, so even a static lookup (Static|Public) lists the public
			// instance constructors; they carry the name .ctor, which GetDotNetHelp tests for.
			ConstructorInfo[] constructorInfos = dotNetType.GetConstructors(bindingFlags | BindingFlags.Instance);
			memberInfoList.AddRange(constructorInfos);

			return memberInfoList;
		}

		private BindingFlags GetBindingFlags(bool isInstance)
		{
			// Only public members: instance ones for values and member results, static ones for
			// type objects.
			BindingFlags bindingFlags;
			if (isInstance)
			{
				bindingFlags = BindingFlags.Instance | BindingFlags.Public;
			}
			else
			{
				bindingFlags = BindingFlags.Static | BindingFlags.Public;
			}

			return bindingFlags;
		}


		/// <summary>
		/// void : 実行系以外の結果形態。
		/// dotNetType : SystemTypeの形表現。
		/// isInstance : フラグ。
		/// </summary>
		/// <param name="tokenList"></param>
		/// <param name="dotNetType"></param>
		/// <param name="isInstance"></param>
		private bool GetReturnType(string[] tokenList, out System.Type dotNetType, out bool isInstance)
		{
			// Walks tokens from left to right. While no .NET type is known, each whole prefix is
			// evaluated; a module keeps dotNetType null, so the next, longer prefix is evaluated
			// as well. Once a type is set, later tokens are resolved only by reflection. For
			// example, with s bound to a string, ["s","Trim()"] gives String from Python and then
			// String from Trim's return type. Empty input returns true with a null type.
			dotNetType = null;
			isInstance = false;
			bool isSuccess = true;

			for (int i = 0; i < tokenList.Length; i++)
			{
				string token = tokenList[i];
				if (dotNetType == null)
				{
					object answer;
					try
					{
						// Evaluates tokens 0..i joined with dots; any Python error ends the walk
						// as a failure.
						answer = this._engine.Evaluate(CreateFullText(tokenList, 0, i + 1));
					}
					catch (System.Exception)
					{
						isSuccess = false;
						break;
					}
					// None has no type to follow, so the lookup fails.
					if (answer == null)
					{
						isSuccess = false;
						break;
					}
					System.Type answerType = answer.GetType();

					#region 失敗
					if (answerType == typeof(BuiltinFunction))
					{
						//組み込み関数はだめだよ。
						isSuccess = false;
						break;
					}
					#endregion

					// A DynamicType is a type object, so its .NET type is used with static
					// members. Any other value is an instance of its own runtime type.
					if (answerType != typeof(PythonModule))
					{
						if (answer is DynamicType)
						{
							DynamicType tempType = (DynamicType)answer;
							dotNetType = tempType.type;
						}
						else
						{
							dotNetType = answer.GetType();
							isInstance = true;
						}
					}
				}
				else
				{
					string operand = token;
					// A token such as "Trim()" or "Split(',')" is reduced to Trim or Split before
					// the lookup.
					if (IsMethod(operand))
					{
						operand = GetMethodName(operand);
					}

					BindingFlags bindingFlags;
					if (isInstance)
					{
						bindingFlags = BindingFlags.Instance | BindingFlags.Public;
					}
					else
					{
						bindingFlags = BindingFlags.Static | BindingFlags.Public;
					}

					bool isContinue = false;

					//メソッド定義の取得。
					if (isContinue == false)
					{
						// Overloads are not told apart: the first public method found with the
						// name decides the return type, whatever the arguments are.
						MemberInfo[] methodInfos = dotNetType.FindMembers(MemberTypes.Method,
							bindingFlags,
							new MemberFilter(delegate(MemberInfo m, object filterCriteria)
							{
								return (string)filterCriteria == m.Name;
							}),
							operand);
						if (methodInfos.Length > 0)
						{
							dotNetType = ((MethodInfo)methodInfos[0]).ReturnType;
							isInstance = true;
							isContinue = true;
						}
					}

					//プロパティ定義の取得。
					if (isContinue == false)
					{
						// Properties are tried only if no method matched. Fields are not searched,
						// so a field token ends the walk as a failure.
						PropertyInfo propertyInfo = dotNetType.GetProperty(operand, bindingFlags);
						if (propertyInfo != null)
						{
							dotNetType = propertyInfo.PropertyType;
							isInstance = true;
							isContinue = true;
						}
					}

					//いずれでも取得できなかった場合。
					if (isContinue == false)
					{
						isSuccess = false;
						break;
					}
				}
			}
			return isSuccess;
		}

		/// <summary>
		/// Joins count tokens starting at index with dots: ["a","b","c"], 0, 2 gives "a.b", and
		/// count 0 gives an empty string.
		/// </summary>
		private string CreateFullText(string[] tokenList, int index, int count)
		{
			System.Text.StringBuilder textBuilder = new System.Text.StringBuilder();
			for (int i = 0; i < count; i++)
			{
				if (textBuilder.Length != 0)
				{
					textBuilder.Append(".");
				}
				textBuilder.Append(tokenList[i + index]);
			}
			return textBuilder.ToString();
		}

		public string[] GetPythonDir(string cls)
		{
			object answer;
			try
			{
				// An empty cls becomes dir(), which lists the names in the current scope; any
				// error gives an empty list.
				answer = _engine.Evaluate(string.Format("dir({0})", cls));
			}
			catch
			{
				return new string[] { };
			}
			string questionResult = answer.ToString();
			// From the text of the result, each single-quoted run of letters, digits and
			// underscores becomes one name; for example, "['x', 'y_1']" gives x and y_1.
			Regex matchExpression = new Regex("\\'([a-zA-Z0-9_]+)\\'");
			MatchCollection matches = matchExpression.Matches(questionResult);
			return CreateArray(matches, cls == "");
		}

		private string[] CreateArray(MatchCollection matches, bool isAddReservedAdd)
		{
			List<string> resultList = new List<string>();
			for (int i = 0; i < matches.Count; i++)
			{
				resultList.Add(matches[i].Groups[1].Value);
			}
			// Without the flag the dir() order is kept; GetChild sorts the result afterwards
			// anyway.
			if (!isAddReservedAdd)
			{
				return resultList.ToArray();
			}
			for (int i = 0; i < this._reserveWords.Length; i++)
			{
				resultList.Add(this._reserveWords[i]);
			}
			resultList.Sort();
			return resultList.ToArray();
		}


		/// <summary>
		/// 文字列がメソッド指定かどうか。かっこありで。
		/// </summary>
		/// <param name="token"></param>
		/// <returns></returns>
		private static bool IsMethod(string token)
		{
			// True for a name followed by an opening parenthesis with no parenthesis before it:
			// "Trim()" matches, but "(x)" and "Length" do not.
			Regex methodPattern = new Regex(@"^(?<name>[^\(\)]+)\(");
			return methodPattern.IsMatch(token);
		}

		/// <summary>
		/// メソッド指定からメソッド名を取り出す。かっこなしで。
		/// </summary>
		/// <param name="token"></param>
		/// <returns></returns>
		private static string GetMethodName(string token)
		{
			// Returns the text before the first '('; it is only called after IsMethod has matched.
			Regex methodPattern = new Regex(@"^(?<name>[^\(\)]+)\(");
			Match match = methodPattern.Match(token);
			return match.Groups["name"].Value;
		}

		public HelpContentCollection GetHelp(IParseResult parseResult)
		{
			ParseResult result = parseResult as ParseResult;

			// Help tokens end with the member being asked about; an empty list gives no help.
			string[] tokenList = result.GetHelpTokens();
			if (tokenList.Length == 0)
			{
				return new HelpContentCollection();
			}

			System.Type dotNetType;
			bool isInstance;
			bool isSuccess;

			//直前がタイプを調べてみる。
			{
				// Resolves everything except the last token first: ["s","Trim"] resolves s, and a
				// single token leaves an empty prefix, which succeeds with no type.
				string[] preTokenList = new string[tokenList.Length - 1];
				System.Array.Copy(tokenList, 0, preTokenList, 0, tokenList.Length - 1);
				isSuccess = GetReturnType(preTokenList, out dotNetType, out isInstance);
				if (isSuccess == false)
				{
					return new HelpContentCollection();
				}
			}

			//前のタイプが確定している場合、直前とまとめて調べる。
			if (dotNetType != null)
			{
				// The prefix is a .NET type, so the last token is looked up among its members.
				return GetDotNetHelp(tokenList, dotNetType, isInstance);
			}
			else
			{
				//直前のものも調べる。
				isSuccess = GetReturnType(tokenList, out dotNetType, out isInstance);
				// The prefix was a module or empty, so the whole token list was resolved. If that
				// reached a type, the last token is looked up in it; a token naming a type object
				// then matches no member and lists only constructors.
				if (dotNetType != null)
				{
					return GetDotNetHelp(tokenList, dotNetType, isInstance);
				}
			}
			return new HelpContentCollection();
		}

		#region HelpTextBox作成
		/// <summary>
		/// Builds one HelpContent with one line for each member whose name equals the last token,
		/// so each overload gets its own line, plus one line for every constructor of the type.
		/// Lines follow the order methods, properties, events, constructors.
		/// </summary>
		private HelpContentCollection GetDotNetHelp(string[] tokenList, System.Type dotNetType, bool isInstance)
		{
			BindingFlags bindingFlags = GetBindingFlags(isInstance);
			List<MemberInfo> memberInfoList = GetMembersInfoList(dotNetType, bindingFlags);

			string crntToken = tokenList[tokenList.Length - 1];
			StringBuilder text = new StringBuilder();

			foreach (MemberInfo memberInfo in memberInfoList)
			{
				if (memberInfo.Name == crntToken)
				{
					MethodInfo methodInfo = memberInfo as MethodInfo;
					if (methodInfo != null)
					{
						text.AppendLine(CreateMethodHelp(methodInfo));
					}
					PropertyInfo propertyInfo = memberInfo as PropertyInfo;
					if (propertyInfo != null)
					{
						text.AppendLine(CreatePropertyHelp(propertyInfo));
					}
					EventInfo eventInfo = memberInfo as EventInfo;
					if (eventInfo != null)
					{
						text.AppendLine(CreateEventHelp(eventInfo));
					}
				}
				else if (memberInfo.Name == ".ctor")
				{
					ConstructorInfo constructorInfo = memberInfo as ConstructorInfo;
					text.AppendLine(CreateConstructorHelp(constructorInfo));
				}
			}

			return new HelpContentCollection
			{
				new HelpContent(text.ToString()),
			};
		}

		/// <summary>
		/// For example, the (char c, int count) constructor of String gives "String String(Char c,
		/// Int32 count)".
		/// </summary>
		private string CreateConstructorHelp(ConstructorInfo constructor)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(constructor.DeclaringType.Name);
			sb.Append(" ");
			sb.Append(constructor.DeclaringType.Name);
			sb.Append("(");

			ParameterInfo[] parameterInfos = constructor.GetParameters();
			for (int i = 0; i < parameterInfos.Length; i++)
			{
				if (i != 0)
				{
					sb.Append(", ");
				}
				sb.Append(parameterInfos[i].ParameterType.Name);
				sb.Append(" ");
				sb.Append(parameterInfos[i].Name);
			}
			sb.Append(")");

			return sb.ToString();
		}

		/// <summary>
		/// Shows the type the lookup ran on (ReflectedType) and the event name, not the handler
		/// type.
		/// </summary>
		private string CreateEventHelp(EventInfo eventInfo)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(eventInfo.ReflectedType.Name);
			sb.Append(" ");
			sb.Append(eventInfo.Name);

			return sb.ToString();
		}

		/// <summary>
		/// Prefixes the access mode, e.g. "[R] Int32 Length" for String.Length.
		/// </summary>
		private string CreatePropertyHelp(PropertyInfo property)
		{
			StringBuilder sb = new StringBuilder();
			if (property.CanRead && property.CanWrite)
				sb.Append("[R/W] ");
			if (!property.CanRead && property.CanWrite)
				sb.Append("[W] ");
			if (property.CanRead && !property.CanWrite)
				sb.Append("[R] ");


			sb.Append(property.PropertyType.Name);
			sb.Append(" ");
			sb.Append(property.Name);

			return sb.ToString();
		}

		/// <summary>
		/// Types use their short Name, so String.Substring(int, int) reads "String Substring(Int32
		/// startIndex, Int32 length)".
		/// </summary>
		private string CreateMethodHelp(MethodInfo method)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(method.ReturnType.Name);
			sb.Append(" ");
			sb.Append(method.Name);
			sb.Append("(");

			ParameterInfo[] parameterInfos = method.GetParameters();
			for (int i = 0; i < parameterInfos.Length; i++)
			{
				if (i != 0)
				{
					sb.Append(", ");
				}
				sb.Append(parameterInfos[i].ParameterType.Name);
				sb.Append(" ");
				sb.Append(parameterInfos[i].Name);
			}
			sb.Append(")");

			return sb.ToString();
		}

		private string GetPythonHelp(string cls)
		{
			MemoryStream ms = new MemoryStream();
			this._engine.Sys.DefaultEncoding = Encoding.Default;
			this._engine.SetStandardOutput(ms);
			try
			{
				_engine.Execute(string.Format("help({0})", cls));
			}
			catch
			{
				return "";
			}

			ms.Position = 0;
			StreamReader sr = new StreamReader(ms, Encoding.Default, false);
			string result = sr.ReadToEnd();
			// 不要な行を削除しているのはここだけ
			result = result.Replace(" | ", "");
			result = result.Replace("    ", " ");

			Regex expressionHeader = new Regex(@"^Help on.+\r\n");
			result = expressionHeader.Replace(result, "");
			expressionHeader = new Regex(@"^ *\r?\r\n", RegexOptions.Multiline);
			result = expressionHeader.Replace(result, "");
			return result;
		}
		#endregion

		#endregion
	}
}
