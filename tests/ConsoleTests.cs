/*
 * Checks the builder's null defaults and the bound console's behaviour: the first prompt, running
 * lines with Enter, continuation prompts for blocks, error messages, history recall with Up and
 * Down, and moving the pop-ups along with the box. Each test builds a new console, so engine state
 * and history don't carry over between tests.
 */
using System.Drawing;
using System.Windows.Forms;
using Editor.DefaultWindow;
using Xunit;

namespace Editor.Tests {
    public class ConsoleTests {
        [Fact]
        public void BindWorksWithTheNullDefaultsAndWithTheCallersWindows() {
            var builder = new IronPythonTextBoxBuilder();
            // Bind with no windows set falls back to a null object for each of the four parts.
            builder.Bind();
            Assert.IsType<NullTextBox>(builder.PytohnTextBox);
            Assert.IsType<NullTextOutput>(builder.TextOutput);
            Assert.IsType<NullIntelisence>(builder.IntelisenceWindow);
            Assert.IsType<NullHelp>(builder.HelpWindow);

            var console = new BoundConsole();
            // The controller's Initialize writes the first prompt, so it is in the output before
            // anything is typed.
            Assert.Equal(">>> ", console.Output.Text.ToString());
            Assert.False(console.List.Status.Visible);
            Assert.False(console.Help.Visible);
        }

        [Fact]
        public void EnterRunsTheLineAndShowsItsOutput() {
            var console = new BoundConsole();
            // Enter on an empty line echoes it and shows a new prompt, which gives the blank line
            // at the start of the expected output.
            console.Box.Enter();
            console.Box.Type("print(1+1)");
            console.Box.Enter();
            Assert.Equal("", console.Box.Text);
            console.Box.Type("3*4");
            // Escape closes the list that typing opened, so Enter runs '3*4' and its value 12 is
            // echoed.
            console.Box.Escape();
            console.Box.Enter();
            console.Box.Type("for x in range(2):");
            // A line ending with a colon is incomplete, so Enter prompts with '... ' instead of
            // running it; block is read before the empty line that ends the block.
            console.Box.Enter();
            console.Box.Type("  print(x)");
            console.Box.Enter();
            string block = console.Output.Text.ToString();
            // The empty line completes the block, which then runs and prints 0 and 1.
            console.Box.Enter();
            console.Box.Type("undefinedname");
            console.Box.Enter();

            // Line ends are normalised only here; block keeps its CRLFs, so its assertion uses
            // them.
            string output = console.Output.Text.ToString().Replace("\r\n", "\n");
            Assert.StartsWith(">>> \n\n>>> print(1+1)\n2\n", output);
            Assert.Contains(">>> 3*4\n12\n", output);
            Assert.EndsWith(">>> for x in range(2):\r\n...   print(x)\r\n... ", block);
            Assert.Contains("...   print(x)\n... \n0\n1\n", output);
            // An undefined name shows just the error message, followed by a fresh prompt.
            Assert.EndsWith(">>> undefinedname\nname 'undefinedname' is not defined\n>>> ", output);
        }

        [Fact]
        public void UpAndDownRecallTheHistory() {
            var console = new BoundConsole();
            // Before any command runs the controller has no history iterator, so Up leaves the box
            // empty.
            console.Box.Down(Keys.Up);
            Assert.Equal("", console.Box.Text);
            console.Box.Run("x = 1");
            console.Box.Run("y = 2");
            console.Box.Run("z = 3");

            // The first Up shows the newest command without stepping back, marks the key handled
            // and puts the caret at the end, 5 for 'z = 3'.
            Assert.True(console.Box.Down(Keys.Up).Handled);
            Assert.Equal("z = 3", console.Box.Text);
            Assert.Equal(5, console.Box.Caret);
            // Each later Up steps back one entry.
            console.Box.Down(Keys.Up);
            Assert.Equal("y = 2", console.Box.Text);
            // Down steps forward one entry; the Up after it steps back again because a recall is
            // already showing.
            console.Box.Down(Keys.Down);
            Assert.Equal("z = 3", console.Box.Text);
            console.Box.Down(Keys.Up);
            Assert.Equal("y = 2", console.Box.Text);
        }

        [Fact]
        public void MovingTheBoxMovesTheListAndTheHelp() {
            var console = new BoundConsole();
            // Move raises the box's location event, which the controller passes on; both pop-ups
            // must then be at their new places.
            console.Box.Move();
            Assert.Equal(new Point(100, 220), console.List.Status.Location);
            Assert.Equal(new Point(100, 200), console.Help.Location);
        }
    }
}
