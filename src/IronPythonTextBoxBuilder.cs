/*
 * Assembles the editor. Bind fills every unset property with a default, builds the controllers,
 * injects the windows and creates the IntelisenceCore that wires them together. Set the properties
 * before calling Bind.
 */
using Editor.DefaultWindow;
using IronPython.Hosting;
using Editor.DefaultParser;
using Editor.Parser;

namespace Editor
{
	/// <summary>
	/// 各インタフェース(Python部を除く)を実装し、それをまとめてコンパイル前エディタの作成。
	/// </summary>
	public class IronPythonTextBoxBuilder
	{
		public IHelpWindow HelpWindow { get; set; }
		public IIntelisenceWindow IntelisenceWindow { get; set; }
		public IPythonParser PythonParser { get; set; }
		public IPythonTextBox PytohnTextBox { get; set; }
		public IIntelisenceDictionary IntelisenceDictionary { get; set; }
		public ITextOutout TextOutput { get; set; }
		public IEngine Engine { get; set; }

		public void Bind()
		{
			// When both Engine and IntelisenceDictionary are defaulted they share this one
			// PythonEngine; when only one of them is defaulted, it gets its own engine.
			PythonEngine pythonEngine = null;
			if (this.Engine == null)
			{
				if (pythonEngine == null)
				{
					pythonEngine = new PythonEngine();
				}
				this.Engine = new IronPythonEngine(pythonEngine);
			}

			if (this.TextOutput == null)
			{
				this.TextOutput = new NullTextOutput();
			}

			if (this.IntelisenceWindow == null)
			{
				this.IntelisenceWindow = new NullIntelisence();
			}

			if (this.HelpWindow == null)
			{
				this.HelpWindow = new NullHelp();
			}

			if (this.PytohnTextBox == null)
			{
				this.PytohnTextBox = new NullTextBox();
			}

			if (this.IntelisenceDictionary == null)
			{
				if (pythonEngine == null)
				{
					pythonEngine = new PythonEngine();
				}
				this.IntelisenceDictionary = new Editor.Parser.PythonDictionary(pythonEngine);
			}

			if (this.PythonParser == null)
			{
				this.PythonParser = new Editor.Parser.PythonParser();
			}

			IntelisenceController intelisenceController = new IntelisenceController();
			HelpController helpController = new HelpController();
			PythonTextBoxController pythonTextBoxController = new PythonTextBoxController(PytohnTextBox, TextOutput);

			intelisenceController.Injection(IntelisenceWindow);
			// Windows are injected and hidden before the core subscribes to events.
			intelisenceController.Visible = false;

			helpController.Injection(HelpWindow);
			helpController.Visible = false;

			// Not stored: the core stays reachable through its handlers on the text box
			// controller.
			new IntelisenceCore(IntelisenceDictionary, pythonTextBoxController, helpController, intelisenceController, Engine, TextOutput, PythonParser);
			// Called last, so the core's Initialized handler is already subscribed.
			pythonTextBoxController.Initialize();
		}
	}
}
