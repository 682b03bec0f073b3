/*
 * Runs console input in a PythonEngine, collecting lines until they form complete input. Input,
 * prompts and results are echoed into an EventMemoryStream, whose Wrote handler forwards the
 * buffered text to the ITextOutout. The constructor puts the executable's folder and its Lib
 * subfolder on the Python path. SetTextOutput must be called before anything is written.
 */
using System;
using System.Text;
using IronPython.Hosting;
using System.IO;
using System.Reflection;
using System.Windows.Forms;


namespace Editor
{
	class IronPythonEngine : IEngine
	{
		private ITextOutout _textOutput;
		private PythonEngine _engine;
		private StringBuilder _commadLine = new StringBuilder();
		private EventMemoryStream ms = new EventMemoryStream();
		
		internal IronPythonEngine(PythonEngine engine)
		{
			_engine = engine;
			string exepath = Assembly.GetExecutingAssembly().Location;
			_engine.AddToPath(Path.GetDirectoryName(exepath));
			_engine.AddToPath(Path.Combine(Path.GetDirectoryName(exepath), "Lib"));
			_engine.Sys.executable = exepath;
			_engine.Sys.prefix = Path.GetDirectoryName(exepath);
			ms.Wrote += new EventHandler(ms_Wrote);
		}
		public void Execute(string input)
		{
			_commadLine.Append(input + "\n");
			bool isPS1;
			try
			{
				// False while more lines are needed, as after "def f():", which prints a "... "
				// prompt. A parse error counts as complete, so the error is reported when the
				// input runs.
				isPS1 = _engine.ParseInteractiveInput(_commadLine.ToString(), input.Length != 0);
			}
			catch
			{
				isPS1 = true;
			}
			if (!isPS1)
			{
				AppendResult(input + "\r\n... ");
				return;
			}

			string result = "";
			AppendResult(input + "\r\n");

			try
			{
				ms.Position = 0;
				// Python's standard output goes to the same stream, so printed text also reaches
				// the output.
				_engine.SetStandardOutput(ms);
				_engine.ExecuteToConsole(_commadLine.ToString());
			}
			catch (Exception e)
			{
				if (result == "")
				{
					result = e.Message;
				}
			}

			AppendResult(result + "\r\n");
			// The buffer is cleared only after execution, so a multi-line block runs as one unit.
			_commadLine.Length = 0;
			AppendResult(">>> ");
		}
		public void SetTextOutput(ITextOutout textOutput)
		{
			_textOutput = textOutput;
		}

		private void AppendResult(string text)
		{
			StreamWriter m = new StreamWriter(ms, Encoding.Default);
			m.Write(text);
			m.Flush();
		}

		private void ms_Wrote(object sender, EventArgs e)
		{
			// Reads from the start and then empties the stream, so each write is forwarded once.
			ms.Position = 0;
			StreamReader sr = new StreamReader(ms, Encoding.Default, false);
			string result = sr.ReadToEnd();
			ms.SetLength(0);
			_textOutput.OutputText(result);
		}
	}
}
