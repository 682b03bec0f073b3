/*
 * Tests the newer parser's layers from the bottom up. The layers are the lexer's token types and
 * its round trip, token lookup by index and by leading text, parsing that builds on the last
 * result, and word replacement. The tests also cover the trailer-chain grammar, type resolution
 * against a scripted resolver, and help lookup by XML document id. Resolver records every name the
 * type walk asks for, so tests can check exactly when resolution falls back to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Editor.Parser;
using Editor.Parser.IronPythonParser;
using Xunit;

namespace Editor.Tests {
    public class ParserTests {
        /// <summary>
        /// Joins the token types with spaces so that a whole lex can be compared as one string.
        /// </summary>
        static string Types(PyTokenCollection tokens) {
            return string.Join(" ", tokens.Select(token => token.Type));
        }

        [Fact]
        public void TheLexerGivesTheTextBackAndTypesEachToken() {
            // Holds every numeric, string and bracket form: 0x1F lexes as hexinteger, 017 as
            // octinteger, 7L as integer, 1.5, .5e-3 and 2j as floatnumber1 to 3, '$' as other. The
            // escaped quote in r'a\'b' does not end the string, and the unterminated 'open at the
            // end still lexes as shortstring1.
            string text = "x=0x1F+017+7L+1.5+.5e-3+2j # c\r\nr'a\\'b' \"s\" '''l\n''' \"\"\"m\"\"\" f(a)[b]{c}.d $'open";
            PyTokenCollection tokens = new PyLexer().Lex(text);
            // The lexer drops no characters: the tokens join back into the text, and their total
            // length equals its length.
            Assert.Equal(text, tokens.GetOriginalText());
            Assert.Equal(text.Length, tokens.GetLength());
            Assert.Equal("identifier symbol hexinteger symbol octinteger symbol integer symbol floatnumber1 symbol floatnumber2 symbol floatnumber3 whitespace comment newline "
                + "shortstring1 whitespace shortstring2 whitespace longstring1 whitespace longstring2 whitespace identifier parenOpen identifier parenClose bracketOpen identifier bracketClose "
                + "braceOpen identifier braceClose dot identifier whitespace other shortstring1", Types(tokens));

            // An unclosed triple-quoted string runs to the end of the text as longstring4, taking
            // in the newline and the dot.
            Assert.Equal("identifier symbol longstring4", Types(new PyLexer().Lex("s=\"\"\"open\n.")));
            // With true as the second argument, lexing starts inside an open triple-quoted string.
            // Text up to ''' is longstring5, text up to """ is longstring6, and text with no
            // closing quotes is entirely longstring3.
            Assert.Equal("longstring5 dot identifier", Types(new PyLexer().Lex("end'''.x", true)));
            Assert.Equal("longstring6", Types(new PyLexer().Lex("a\"\"\"", true)));
            Assert.Equal("longstring3", Types(new PyLexer().Lex("still open", true)));
        }

        [Fact]
        public void TokensAreFoundByIndexAndByLeadingText() {
            // GetTokenAt returns the token covering an index and the index's offset within it:
            // index 1 is the 'b' of 'ab', index 2 is the dot at offset 0.
            PyTokenCollection tokens = new PyLexer().Lex("ab.cd");
            int offset;
            Assert.Equal("ab", tokens.GetTokenAt(1, out offset).Text);
            Assert.Equal(1, offset);
            Assert.Equal(".", tokens.GetTokenAt(2, out offset).Text);
            Assert.Equal(0, offset);
            // Index 5 is the text length, so both it and a negative index give null.
            Assert.Null(tokens.GetTokenAt(5));
            Assert.Null(tokens.GetTokenAt(-1));

            // GetSubTokens keeps the leading tokens whose whole text the string covers: 'cd' is
            // dropped against 'ab.c', and 'a' covers no whole token.
            Assert.Equal(new[] { "ab", ".", "cd" }, tokens.GetSubTokens("ab.cde").Select(token => token.Text));
            Assert.Equal(new[] { "ab", "." }, tokens.GetSubTokens("ab.c").Select(token => token.Text));
            Assert.Empty(tokens.GetSubTokens("a"));
            // Whitespace tokens are removed, leaving a, the dot and b.
            Assert.Equal(3, new PyLexer().Lex("a . b").CreateWithoutWhiteSpace().Count);
        }

        [Fact]
        public void ParsingBuildsOnTheLastResultWithoutCuttingRepeats() {
            // The second Parse is given the result for the text one character shorter; the
            // expression must still be all of 'a.a', with the repeated name kept.
            var parser = new PythonParser();
            IParseResult first = parser.Parse("a.a", 3, null);
            var result = (Parser.ParseResult)parser.Parse("a.a.", 4, first);
            Assert.Equal("a.a.", result.Text);
            Assert.Equal("a.a", result.IntelisenceExpression.ToOriginalText().Trim().Replace(" ", ""));
        }

        /// <summary>
        /// Parses the text with the given caret, replaces the word there with selected, and returns
        /// the new caret index along with the new text.
        /// </summary>
        static int Replace(string text, int caret, string selected, out string newText) {
            var result = new PythonParser().Parse(text, caret, null);
            int index = result.Replace(selected);
            newText = result.Text;
            return index;
        }

        [Fact]
        public void ReplacePutsTheChoiceInPlaceOrBesideTheToken() {
            string text;
            // Empty text keeps the text empty and the caret at 0, while a result built over an
            // empty token collection inserts the word and returns its length, 6.
            Assert.Equal(0, Replace("", 0, "System", out text));
            Assert.Equal("", text);
            var empty = new Parser.ParseResult(new PyTokenCollection(), 0, null, null, new PyLexer());
            Assert.Equal(6, empty.Replace("System"));
            Assert.Equal("System", empty.Text);
            // A caret at the end of a partial word replaces it, so 'Con' becomes 'Console' and the
            // caret goes to 14; after a trailing dot the word is appended instead.
            Assert.Equal(14, Replace("System.Con", 10, "Console", out text));
            Assert.Equal("System.Console", text);
            Assert.Equal(14, Replace("System.", 7, "Console", out text));
            Assert.Equal("System.Console", text);
            // These cases fix when the identifier at the caret is swapped whole and when the word
            // is inserted beside it: 'Con' and 'Cxn' are replaced, 'x' is not, giving 'Consolex'.
            Replace("a.Con.b", 2, "Console", out text);
            Assert.Equal("a.Console.b", text);
            Replace("a.x.b", 2, "Console", out text);
            Assert.Equal("a.Consolex.b", text);
            Replace("a.Cxn.b", 3, "Console", out text);
            Assert.Equal("a.Console.b", text);
            // A partial argument inside parentheses is replaced the same way.
            Replace("f(Sys)", 5, "System", out text);
            Assert.Equal("f(System)", text);
        }

        [Fact]
        public void ThePyParserTakesTrailerChainsAndRejectsTheRest() {
            // Input is space-separated tokens; a primary followed by any chain of attribute, call
            // and subscription trailers is accepted, including nested parentheses and dictionary
            // displays, and ToOriginalText drops the trailing space.
            var parser = new PyParser();
            Assert.Equal("System .Console .WriteLine", parser.Parse("System .Console .WriteLine ").ToOriginalText());
            Assert.Equal("f ( 1 , ( x ) ) .c [ 0 ]", parser.Parse("f ( 1 , ( x ) ) .c [ 0 ] ").ToOriginalText());
            Assert.Equal("{ 1 : [ 2 ] } .keys", parser.Parse("{ 1 : [ 2 ] } .keys ").ToOriginalText());
            // Each of these throws: empty or blank input, a leading dot or operator, a dangling
            // dot or open call, a mismatched bracket, two names side by side, and a number after a
            // dot.
            foreach (string bad in new[] { "", " ", ".a", "a .", "a ( ", "a ( ] ", "a b", "a .1", "+ a" }) {
                Assert.Throws<ParseErrorException>(() => parser.Parse(bad));
            }
            // An Empty expression gives the empty string.
            Assert.Equal("", new PyExpression(ExpressionType.Empty).ToOriginalText());
        }

        /// <summary>
        /// Answers from Names and gives Unknown for any other name, logging every name asked so
        /// tests can tell which texts reached it.
        /// </summary>
        class Resolver : INameResolve {
            public readonly List<string> Asked = new List<string>();
            public readonly Dictionary<string, PyTypeInfo> Names = new Dictionary<string, PyTypeInfo>();

            public PyTypeInfo GetIdentifier(string name) {
                Asked.Add(name);
                PyTypeInfo info;
                return Names.TryGetValue(name, out info) ? info : new PyTypeInfo(null, name, KindOfType.Unknown);
            }
        }

        static PyTypeInfo TypeOf(Resolver resolver, string text) {
            return new PyParser().Parse(text).GetTypeInfo(resolver);
        }

        [Fact]
        public void TypeInfoFollowsDotNetMembersAndAsksForTheRest() {
            var resolver = new Resolver();
            resolver.Names["Console"] = new PyTypeInfo(typeof(Console), "Console", KindOfType.DotNetClass);
            resolver.Names["args"] = new PyTypeInfo(typeof(string[]), "args", KindOfType.DotNetVariable);
            resolver.Names["list"] = new PyTypeInfo(typeof(List<int>), "list", KindOfType.DotNetVariable);
            resolver.Names["domain"] = new PyTypeInfo(typeof(AppDomain), "domain", KindOfType.DotNetVariable);
            resolver.Names["module"] = new PyTypeInfo(null, "module", KindOfType.PythonNameSpace);

            // A method group resolves to DotNetMethod, with the method's return type as DotNetType
            // and the member itself kept.
            PyTypeInfo info = TypeOf(resolver, "Console .ReadLine ");
            Assert.Equal(KindOfType.DotNetMethod, info.KindOfType);
            Assert.Equal(typeof(string), info.DotNetType);
            Assert.Equal("ReadLine", info.MemberInfo.Name);
            // A call moves on to the return value, so Length on the returned string is an Int32
            // variable, and ExampleText keeps the full expression.
            info = TypeOf(resolver, "Console .ReadLine ( ) .Length ");
            Assert.Equal(KindOfType.DotNetVariable, info.KindOfType);
            Assert.Equal(typeof(int), info.DotNetType);
            Assert.Equal("Console .ReadLine ( ) .Length", info.ExampleText);
            Assert.Equal(typeof(ConsoleKeyInfo), TypeOf(resolver, "Console .ReadKey ( ) ").DotNetType);
            // Indexing yields the element type of an array and the item type of a generic list.
            Assert.Equal(typeof(string), TypeOf(resolver, "args [ 0 ] ").DotNetType);
            Assert.Equal(typeof(int), TypeOf(resolver, "list [ 0 ] ").DotNetType);
            // An event member gives DotNetEvent; a nested type gives DotNetClass, and calling that
            // type gives a variable.
            Assert.Equal(KindOfType.DotNetEvent, TypeOf(resolver, "domain .UnhandledException ").KindOfType);
            Assert.Equal(KindOfType.DotNetClass, TypeOf(typeof(Environment), "SpecialFolder").KindOfType);
            Assert.Equal(KindOfType.DotNetVariable, TypeOf(typeof(Environment), "SpecialFolder ( )").KindOfType);

            // From here on the log is checked. When reflection cannot settle a step, the resolver
            // is asked with the expression text up to that step and the result is Unknown. Such
            // steps are an unknown member, a call on a property, or any member of a Python
            // namespace.
            resolver.Asked.Clear();
            Assert.Equal(KindOfType.Unknown, TypeOf(resolver, "Console .WriteLine2 ").KindOfType);
            Assert.Equal(KindOfType.Unknown, TypeOf(resolver, "args .Length ( ) ").KindOfType);
            Assert.Equal(KindOfType.Unknown, TypeOf(resolver, "module .f ( 1 ) ").KindOfType);
            Assert.Equal(new[] { "Console", "Console .WriteLine2", "args", "args .Length ( )", "module", "module .f", "module .f ( 1 )" }, resolver.Asked);
        }

        /// <summary>
        /// Resolves trailers on a class bound to the name C, for checks on nested members.
        /// </summary>
        static PyTypeInfo TypeOf(Type classType, string trailers) {
            var resolver = new Resolver();
            resolver.Names["C"] = new PyTypeInfo(classType, "C", KindOfType.DotNetClass);
            return TypeOf(resolver, "C ." + trailers);
        }

        /// <summary>
        /// Finds a public method by its exact parameter types.
        /// </summary>
        static MethodBase Method(Type type, string name, params Type[] parameters) {
            return type.GetMethod(name, parameters);
        }

        [Fact]
        public void HelpTextIsLookedUpByDocumentId() {
            // One member per id form: an array parameter, a constructor (#ctor), a by-ref
            // parameter (@), a generic method (``1 and ``0), and a member with no summary.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "<doc><members>"
                + "<member name=\"M:System.Console.WriteLine(System.String,System.Object[])\"><summary>\n  Writes\n  a line. </summary></member>"
                + "<member name=\"M:System.Text.StringBuilder.#ctor(System.Int32)\"><summary>Makes one.</summary></member>"
                + "<member name=\"M:System.Int32.TryParse(System.String,System.Int32@)\"><summary>Parses.</summary></member>"
                + "<member name=\"M:System.Array.IndexOf``1(``0[],``0)\"><summary>Finds.</summary></member>"
                + "<member name=\"M:System.Console.Beep\"><param name=\"x\">no summary</param></member>"
                + "</members></doc>");
            var cache = new XmlHelpCache();
            Assert.False(cache.Contains(typeof(Console).Assembly));
            cache.AddXml(typeof(Console).Assembly, path);
            // Help is still found after the file is deleted, so AddXml has read it by then.
            File.Delete(path);
            Assert.True(cache.Contains(typeof(Console).Assembly));

            // The summary is trimmed and its line breaks and runs of spaces collapse, so '\n
            // Writes\n  a line. ' gives 'Writes a line.'.
            Assert.Equal("Writes a line.", cache.GetHelp(Method(typeof(Console), "WriteLine", typeof(string), typeof(object[]))));
            Assert.Equal("Makes one.", cache.GetHelp(typeof(StringBuilder).GetConstructor(new[] { typeof(int) })));
            Assert.Equal("Parses.", cache.GetHelp(Method(typeof(int), "TryParse", typeof(string), typeof(int).MakeByRefType())));
            // A member with no summary and a member missing from the file both give the empty
            // string.
            Assert.Equal("", cache.GetHelp(Method(typeof(Console), "Beep")));
            Assert.Equal("", cache.GetHelp(Method(typeof(Console), "WriteLine", typeof(string))));
            // The generic IndexOf<T>(T[], T) is matched through its ``1 and ``0 id.
            Assert.Equal("Finds.", cache.GetHelp(typeof(Array).GetMethods().First(method => method.Name == "IndexOf" && method.IsGenericMethod && method.GetParameters().Length == 2)));

            var helps = new HelpContentCollection {
                new HelpContent(Method(typeof(int), "TryParse", typeof(string), typeof(int).MakeByRefType()) as MethodInfo, cache),
                new HelpContent(Method(typeof(string), "Join", typeof(string), typeof(IEnumerable<string>)) as MethodInfo, cache),
                new HelpContent(Method(typeof(Console), "Write", typeof(char[])) as MethodInfo, cache) };
            // MethodDefine writes the return type, the name and the parameters with short type
            // names: a by-ref parameter keeps its &, a generic type shows its argument in angle
            // brackets, and an array keeps [].
            Assert.Equal(new[] { "Boolean TryParse(String s,Int32& result)", "String Join(String separator,IEnumerable<String> values)", "Void Write(Char[] buffer)" },
                helps.Select(help => help.MethodDefine));
        }
    }
}
