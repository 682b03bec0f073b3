/*
 * Connects the text box controller, parser, dictionary, popup and help controllers and the
 * execution engine, and reacts to text box events. Each text change is parsed together with the
 * previous parse result. The parse decides whether help and the completion popup are shown and
 * refreshes the list from the dictionary. Arrow and page keys move the selection, Ctrl+Space opens
 * the popup, Enter either runs the line or inserts the selected item, and an operator character
 * inserts a prefix-matched item. _result holds the latest parse and supplies the edited word and
 * the text.
 */
using System;
using System.Windows.Forms;

namespace Editor
{
	/// <summary>
	/// インテリセンスシステムのコアとなるクラス。
	/// </summary>
	public class IntelisenceCore
	{
		private IParseResult _result;
		private int _currentIndex;
		private bool _isFormVisible;
		private bool _isHelpVisible;

		readonly private IIntelisenceDictionary _dictionary;
		readonly private IPythonParser _parser;
		readonly private HelpController _helpController;
		readonly private IntelisenceController _intelisenceController;
		readonly private PythonTextBoxController _textBoxController;
		readonly private ITextOutout _textOutput;
		readonly private IEngine _engine;

		#region ctor
		internal IntelisenceCore(IIntelisenceDictionary dictionary, PythonTextBoxController textBoxCont, HelpController helpCont, IntelisenceController inteliCont, IEngine engine, ITextOutout textOutput, IPythonParser parser)
		{
			this._dictionary = dictionary;
			this._parser = parser;
			// Parsing empty text gives a starting result, so EditWord and Text work before the
			// first edit and the first real parse has a previous result.
			this._result = this._parser.Parse("", 0, null);

			this._helpController = helpCont;
			this._intelisenceController = inteliCont;

			this._engine = engine;
			this._textOutput = textOutput;
			// The builder passes the same text output to the text box controller, so engine output
			// reaches the same place.
			this._engine.SetTextOutput(this._textOutput);

			this._textBoxController = textBoxCont;
			// These handlers keep this object reachable through the text box controller, so the
			// builder does not need to store it.
			this._textBoxController.TextChanged += new EventHandler<TextChangedEventArgs>(this._textBoxController_TextChanged);
			this._textBoxController.Initialized += new EventHandler(this._textBoxController_Initialized);
			this._textBoxController.KeyDown += new KeyEventHandler(this._textBoxController_KeyDown);
			this._textBoxController.KeyPress += new KeyPressEventHandler(this._textBoxController_KeyPress);
			this._textBoxController.LocationChangedAndWindowLocationChanged += new EventHandler(this._textBoxController_LocationChangedAndWindowLocationChanged);

		}

		void _textBoxController_LocationChangedAndWindowLocationChanged(object sender, EventArgs e)
		{
			this._intelisenceController.UpdatePosition(this._textBoxController.GetBasePositoin());
			this._helpController.SetWindowPos(this._textBoxController.GetBasePositoin());			

		}
		#region _textBoxController_イベントハンドラ類
		/// <summary>
		/// Set by Ctrl+Space so that the KeyPress following that KeyDown, the space itself, is
		/// swallowed once.
		/// </summary>
		bool disableKeyProc = false;

		void _textBoxController_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (this.disableKeyProc)
			{
				this.disableKeyProc = false;
				e.Handled = true;
				return;
			}

			switch (e.KeyChar)
			{
				case '\r':
					// Runs the line when no popup is shown or no entry prefix-matches; otherwise
					// Enter inserts the selection.
					if (this.IsFormVisible == false || _intelisenceController.GetSelectedString() == "")
					{
						ChangeFormVisibleFromBoolean(false);

						string text;
						int index;

						// The line is stored in history, the parser state is reset and the text is
						// executed, then the box is cleared, so the next parse starts from empty
						// text.
						this._textBoxController.GetText(out text, out index);
						this._textBoxController.SetCommandHistory(text);
						this._parser.ResetStatus();
						this._engine.Execute(text);
						this._textBoxController.SetText("",0);

						EndHelp();
						e.Handled = true;
						return;
					}
					else
					{
						string selectedString = this._intelisenceController.GetSelectedString();
						if (selectedString != "")
						{
							// Unlike the execute path, e.Handled stays false here.
							EntrySelectItem(selectedString);
							return;
						}
					}
					break;
				
				case '\x1B':		//ESC
					// Escape closes help first; a second Escape closes the popup.
					if (IsHelpVisible)
					{
						this.IsHelpVisible = false;
						return;
					}
					if (IsFormVisible)
					{
						this.IsFormVisible = false;
						return;
					}
					break;

				default:
					// While the popup is up, an operator commits a prefix-matched selection: "Len"
					// followed by '(' inserts Length. e.Handled is left false.
					if (Array.IndexOf(_operatorList, e.KeyChar) >= 0)
					{
						if (this._intelisenceController.Visible == false)
						{
							return;
						}
						string selectedString = this._intelisenceController.GetSelectedString();
						if (selectedString != "")
						{
							EntrySelectItem(selectedString);
						}
					}
					break;
			}
		}

		#region operatorList
		/// <summary>
		/// Kept as int values; Array.IndexOf compares the typed char against them by its code.
		/// </summary>
		readonly private int[] _operatorList = new int[] { 
			'(',
			')',
			'[',
			']',
			'{',
			'}',
			'@',
			',',
			':',
			'.',
			'`',
			'=',
			';',
			'+',
			'-',
			'*',
			'/',
			'%',
			'&',
			'|',
			'^',
			'>',
			'<',
			'\'',
			'\"',
			'#',
			'\\',
			'$',
			'?',
			' ', 
			'\t' };
		#endregion

		void _textBoxController_KeyDown(object sender, KeyEventArgs e)
		{
			// With the popup open, Up and Down are marked handled and the page keys are not. Enter
			// is marked handled here, and KeyPress decides between inserting and running.
			if (this.IsFormVisible)
			{
				switch (e.KeyCode) 
				{
					case Keys.PageDown:
						this._intelisenceController.ScrollTo(10);
						break;

					case Keys.PageUp:
						this._intelisenceController.ScrollTo(-10);
						break;

					case Keys.Down:
						this._intelisenceController.ScrollTo(1);
						e.Handled = true;
						break;

					case Keys.Up:
						this._intelisenceController.ScrollTo(-1);
						e.Handled = true;
						break;

					case Keys.Left:
					case Keys.Right:
						{
							string text;
							int index;

							this._textBoxController.GetText(out text, out index);
							// Left and Right hide the popup through ChangeCursorPos.
							ChangeCursorPos(index);
							break;
						}
					case Keys.Enter:
						e.Handled = true;
						break;
				}
			} 
			else
			{
				switch (e.KeyCode)
				{
					case Keys.Space:
						if (e.Control)
						{
							e.Handled = true;
							this.disableKeyProc = true;
							// Fetches the list for the last parse result even if the parser did
							// not ask for the popup.
							this._pickList = this._dictionary.GetChild(this._result);
							this._intelisenceController.SetList(this.PickUpList);
							this.IsFormVisible = true;
						}
						break;
				}
			}
		}

		void _textBoxController_Initialized(object sender, EventArgs e)
		{
			// Parses empty text at start-up, as after Enter, to set the initial popup and help
			// state.
			ChangeText("", Keys.Enter, 0);
		}

		void _textBoxController_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Parsing comes first, so EditWord reflects the new text before the popup selection
			// follows it.
			this.ChangeText(e.Text, e.LastKey, e.CursorIndex);
			this._intelisenceController.EditChanged(this.EditWord);
		}
		#endregion
		#endregion

		#region パブリックメソッド・プロパティ
		/// <summary>
		/// 編集中の単語。
		/// </summary>
		public string EditWord
		{
			get { return this._result.GetWord(); }
		}


		/// <summary>
		/// PickUpにのせるアイテム。
		/// </summary>
		public string[] PickUpList
		{
			get { return this._pickList; }
		}

		public bool IsFormVisible
		{
			get { return this._isFormVisible; }
			set 
			{
				ChangeFormVisibleFromBoolean(value);
			}
		}

		public bool IsHelpVisible
		{
			get { return this._isHelpVisible; }
			set
			{
				ChangeHelpVisibleFromBoolean(value);
			}
		}

		/// <summary>
		/// 現在のカーソル位置がかわったら動的にかわる。
		/// </summary>
		/// <param name="index"></param>
		public void ChangeCursorPos(int index)
		{
			this._currentIndex = index;
			ChangeFormVisibleFromBoolean(false);
		}

		#region ChangeText
		/// <summary>
		/// テキストのかわり、カーソルの移動。
		/// テキストカーソルがへんわってしまった場合、IntelisenseFormがはずれる。
		/// </summary>
		/// <param name="text"></param>
		/// <param name="index"></param>
		public void ChangeText(string text, Keys key, int index)
		{
			// Help is decided on each parse: when the parse asks for it, fresh content is fetched;
			// otherwise help is cleared.
			IParseResult crntResult = this._parser.Parse(text, index, this._result);

			if (crntResult.IsShowHelp)
			{
				StartHelp(crntResult);
			} else {
				EndHelp();
			}

			this._result = crntResult;
			this._currentIndex = index;

			if (this._result.IsShowIntelisence())
			{
				ChangeFormVisibleFromBoolean(true);
			} else 
			{
				ChangeFormVisibleFromBoolean(false);
			}

			// The list is fetched again on every change while the popup is visible. SetList resets
			// the selection before the TextChanged handler calls EditChanged.
			if (this._isFormVisible)
			{
				this._pickList = this._dictionary.GetChild(this._result);
				this._intelisenceController.SetList(this.PickUpList);
			}
		}

		/// <summary>
		/// PickUpから項目が選択されたとき。
		/// </summary>
		/// <param name="selectedItem"></param>
		public void EntrySelectItem(string selectedItem)
		{
			// Replace returns the caret index after the inserted item; the text box then gets the
			// result's full text.
			this._currentIndex = this._result.Replace(selectedItem);
			this._textBoxController.SetText(this.Text, this._currentIndex);
			ChangeFormVisibleFromBoolean(false);
		}
		#endregion
		#endregion

		#region プライベートメソッド・プロパティ
		/// <summary>
		/// インテリセンスを表示するかしないか。
		/// </summary>
		/// <param name="isVisible"></param>
		private void ChangeFormVisibleFromBoolean(bool isVisible)
		{
			// Acts only on a change, so repeated calls with the same value do not move the popup;
			// the position is updated before the popup is shown.
			if (this._isFormVisible != isVisible)
			{
				this._isFormVisible = isVisible;
				this._intelisenceController.UpdatePosition(this._textBoxController.GetBasePositoin());

				if (this.IsFormVisible)
				{
					this._intelisenceController.Visible = true;

				}
				else
				{

					this._intelisenceController.Visible = false;

				}
			}
		}

		private void ChangeHelpVisibleFromBoolean(bool isVisible)
		{
			this._isHelpVisible = isVisible;
			this._helpController.Visible = isVisible;
		}

		public string Text
		{
			get { return this._result.Text; }
		}
		#endregion

		#region HelpをStartAndShow。
		internal void StartHelp(IParseResult result)
		{
			// Help content comes from the dictionary on every call and is placed at the text box
			// position.
			this._help = this._dictionary.GetHelp(result);
			this._helpController.SetText(_help);
			this._helpController.SetWindowPos(this._textBoxController.GetBasePositoin());
			ChangeHelpVisibleFromBoolean(true);
		}

		internal void EndHelp()
		{
			this._help = new HelpContentCollection();
			ChangeHelpVisibleFromBoolean(false);
		}
		#endregion

		#region メンバー変数
		/// <summary>
		/// 現在のPickUpリスト。
		/// </summary>
		private string[] _pickList = new string[] { };

		/// <summary>
		/// 現在のヘルプリスト
		/// </summary>
		private HelpContentCollection _help = new HelpContentCollection();

		#endregion
	}
}
