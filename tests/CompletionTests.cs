/*
 * Drives a bound console with simulated keys and checks the completion list and the method help.
 * Typed text opens the list, Enter puts the chosen name into the box, and Escape closes the list.
 * An opening parenthesis after a callable shows one help entry per overload or constructor.
 * Documented supplies a member whose summary must appear in the help with its whitespace
 * collapsed.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace Editor.Tests {
    /// <summary>
    /// The help test loads this by assembly name; the extra spaces and line break in Add's summary
    /// check that the help joins them with single spaces.
    /// </summary>
    public class Documented {
        /// <summary>
        /// Adds   two
        /// numbers.
        /// </summary>
        public static int Add(int a, int b) {
            return a + b;
        }
    }

    public class CompletionTests {
        [Fact]
        public void TheListShowsNamesAndMembersAndTheChoiceIsInserted() {
            var console = new BoundConsole();
            // Three letters are enough to open the list, and it holds keywords such as import as
            // well as builtins.
            console.Box.Type("pri");
            Assert.True(console.List.Status.Visible);
            Assert.Contains("import", console.List.List);
            Assert.Equal("print", console.List.Selected);
            console.Box.Escape();
            Assert.False(console.List.Status.Visible);

            // These run as whole lines, so the names they bind exist in the engine scope when
            // later text is typed.
            console.Box.Run("import System");
            console.Box.Run("x = System.Text.StringBuilder()");
            // A trailing dot lists what the namespace before it holds, both types and nested
            // namespaces.
            console.Box.Type("System.");
            Assert.Contains("Console", console.List.List);
            Assert.Contains("Text", console.List.List);
            console.Box.Type("Cons");
            // Enter swaps the partial word 'Cons' for the choice instead of running the line; the
            // caret lands after it, at 14, the length of 'System.Console'.
            console.Box.Enter();
            Assert.Equal("System.Console", console.Box.Text);
            Assert.Equal(14, console.Box.Caret);
            console.Box.Type(".");
            Assert.Contains("WriteLine", console.List.List);
            Assert.Contains("Out", console.List.List);
            // Properties are listed under their own name, not as their get_ accessor methods.
            Assert.DoesNotContain("get_Out", console.List.List);

            console.Box.SetText("", 0);
            // A dot typed after an unfinished word completes that word first, so 'Cons.' becomes
            // 'Console.' and the list then shows Console's members.
            console.Box.Type("System.Cons.");
            Assert.Equal("System.Console.", console.Box.Text);
            Assert.Contains("ReadLine", console.List.List);

            console.Box.SetText("", 0);
            // x holds a StringBuilder instance, so its members come from that .NET type, methods
            // and properties alike.
            console.Box.Type("x.");
            Assert.Contains("Append", console.List.List);
            Assert.Contains("Length", console.List.List);
            console.Box.SetText("", 0);
            // Control+Space on empty text opens the full list without typing; the space character
            // that follows is not inserted, and the list holds user variables and keywords.
            console.Box.Down(Keys.Space | Keys.Control);
            console.Box.Press(' ');
            Assert.Equal("", console.Box.Text);
            Assert.True(console.List.Status.Visible);
            Assert.Contains("x", console.List.List);
            Assert.Contains("while", console.List.List);
            // Moving the caret with Left closes the list.
            console.Box.Down(Keys.Left);
            Assert.False(console.List.Status.Visible);
        }

        [Fact]
        public void TheHelpShowsEveryOverloadWithItsSummary() {
            var console = new BoundConsole();
            console.Box.Run("import System");
            console.Box.Type("System.Console.WriteLine");
            // With the list closed, the parenthesis is typed as text and opens the help.
            console.Box.Escape();
            console.Box.Type("(");
            Assert.True(console.Help.Visible);
            // The expected count comes from reflection, one entry per overload. Array parameters
            // keep their brackets and commas have no space after them.
            int overloads = typeof(Console).GetMember("WriteLine").Length;
            Assert.Equal(overloads, console.Help.Helps.Count);
            Assert.Contains("Void WriteLine(String format,Object[] arg)", console.Help.Helps.Select(help => help.MethodDefine));
            // Closing the call hides the help.
            console.Box.Type(")");
            Assert.False(console.Help.Visible);

            console.Box.SetText("", 0);
            console.Box.Type("System.Text.StringBuilder");
            console.Box.Escape();
            console.Box.Type("(");
            // Calling a type lists its constructors, each written with the type name as both
            // return type and name.
            Assert.Equal(typeof(StringBuilder).GetConstructors().Length, console.Help.Helps.Count);
            Assert.Contains("StringBuilder StringBuilder(Int32 capacity)", console.Help.Helps.Select(help => help.MethodDefine));
            // Escape also hides the help.
            console.Box.Escape();
            Assert.False(console.Help.Visible);

            console.Box.SetText("", 0);
            console.Box.Run("import clr");
            // The test assembly is referenced by name so that Documented can be imported from
            // Python.
            console.Box.Run("clr.AddReference('Editor.Tests')");
            console.Box.Run("from Editor.Tests import Documented");
            console.Box.Type("Documented.Add");
            console.Box.Escape();
            console.Box.Type("(");
            // The single entry's text is the signature, a CRLF, then the summary with its line
            // break and repeated spaces collapsed.
            Assert.Equal("Int32 Add(Int32 a,Int32 b)\r\nAdds two numbers.", console.Help.Helps.Single().ToString());
        }
    }
}
