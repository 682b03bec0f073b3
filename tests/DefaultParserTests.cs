/*
 * Exercises the older parser together with a dictionary that reads a live PythonEngine. It covers
 * member lists after a dot, overload help after an opening parenthesis, the word under the caret
 * and its replacement, trailer tokens, and names bound to None. Help here writes parameters as
 * 'Type name, ' with a space after the comma, unlike the newer help.
 */
using System;
using System.Linq;
using System.Reflection;
using Editor.DefaultParser;
using IronPython.Hosting;
using Xunit;

namespace Editor.Tests {
    public class DefaultParserTests {
        [Fact]
        public void TheOlderParserListsMembersGivesSignaturesAndReplacesTheWord() {
            var engine = new PythonEngine();
            // System has to be imported in the engine for the dictionary to resolve it.
            engine.Execute("import System");
            var dictionary = new IronPythonDefaultDictionary(engine);
            var parser = new PyParser(dictionary);

            // Caret 19 is the end of the text, right after the dot, so the parse asks for the list
            // and not the help.
            IParseResult result = parser.Parse("x = System.Console.", 19, null);
            Assert.True(result.IsShowIntelisence());
            Assert.False(result.IsShowHelp);
            string[] members = dictionary.GetChild(result);
            Assert.Contains("WriteLine", members);
            Assert.Contains("Out", members);
            // Members inherited from object, such as ToString, are left out of the list.
            Assert.DoesNotContain("ToString", members);

            result = parser.Parse("System.Console.WriteLine(", 25, null);
            Assert.False(result.IsShowIntelisence());
            Assert.True(result.IsShowHelp);
            string help = dictionary.GetHelp(result).Single().Help;
            // The help comes back as one entry whose text has one line per overload.
            Assert.Equal(typeof(Console).GetMember("WriteLine").Length, help.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Length);
            Assert.Contains("Void WriteLine(String format, Object arg0)", help);
            // len is a Python builtin, not a .NET method, so no help is shown for it.
            Assert.False(parser.Parse("len(", 4, null).IsShowHelp);

            // Caret 17 falls just after 'Cons'; Replace swaps the whole word and returns 20, the
            // index just past 'Console' (13 + 7).
            result = parser.Parse("print(System.Cons, 1)", 17, null);
            Assert.Equal("Cons", result.GetWord());
            Assert.True(result.IsShowIntelisence());
            Assert.Equal(20, result.Replace("Console"));
            Assert.Equal("print(System.Console, 1)", result.Text);
            Assert.Equal("pri", parser.Parse("pri", 3, null).GetWord());
            Assert.Contains("print", dictionary.GetChild(parser.Parse("pri", 3, null)));
            // Each dotted part is picked up as one token with its subscription attached.
            Assert.Equal(new[] { "a[0]", "b[1]" }, ((ParseResult)parser.Parse("a[0].b[1].", 10, null)).GetPickUpTokens());
            engine.Execute("n = None");
            // A name bound to None gives an empty list and an empty help, not an error.
            Assert.Empty(dictionary.GetChild(parser.Parse("n.", 2, null)));
            Assert.Empty(dictionary.GetHelp(parser.Parse("n.f(", 4, null)));
        }
    }
}
