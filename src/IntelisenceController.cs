/*
 * Keeps the state of the completion popup (list, selected index, visibility, position and match
 * flags) and pushes it to an IIntelisenceWindow after each change. Injection must come before any
 * other call, because every update calls the window. SetList replaces the list and clears the
 * selection, EditChanged moves the selection to follow the typed word, and ScrollTo moves it for
 * navigation keys.
 */
using System;
using System.Drawing;

namespace Editor
{
	class IntelisenceController
	{
		internal void Injection(IIntelisenceWindow window)
		{
			_window = window;
		}
		
		private IIntelisenceWindow _window;

		private void OnUpdated()
		{
			IntelisenceStatus status = new IntelisenceStatus();
			status.IsAutoSelect = _isAutoSelect;
			status.IsSelected = _isSelected;
			status.Location = _location;
			status.SelectedIndex = _selectedIndex;
			status.Visible = _visible;

			_window.ChangeStatus(status);
		}

		private void OnListUpdated()
		{
			_window.ChangeList(_list);
		}

		private bool _visible;
		private bool _isAutoSelect;
		private bool _isSelected;
		private bool _isCompleteMatch;

		internal string GetSelectedString()
		{
			// A selection counts only after EditChanged has found an entry that starts with the
			// typed text; ScrollTo does not change this.
			if (_isCompleteMatch && _selectedIndex != -1)
			{
				return _list[_selectedIndex];
			}
			else
			{
				return "";
			}
		}

		internal void SetList(string[] list)
		{
			_selectedIndex = -1;
			_isAutoSelect = false;
			_isSelected = false;
			_list = list;

			OnListUpdated();
		}

		internal void EditChanged(string editText)
		{
			_isCompleteMatch = false;
			// Expects a sorted list and picks the first entry not less than the text. With
			// [Append, Clear, Copy], "Co" selects Copy as a prefix match. With "Cz" no entry
			// qualifies, so the old index and flags stay.
			for (int i = 0; i < _list.Length; i++)
			{
				if (editText.CompareTo(_list[i]) <= 0)
				{
					_selectedIndex = i;
					
					if (_list[i].StartsWith(editText))
					{
						_isCompleteMatch = true;
						_isSelected = true;
					}
					else
					{
						_isSelected = false;
					}
					_isAutoSelect = true;
					break;
				}
			}
			OnUpdated();
		}

		internal void ScrollTo(int n)
		{
			if (!_visible)
			{
				return;
			}
			this._selectedIndex += n;
			// Clamped to the list: index 3 of 5 plus 10 gives 4, and an empty list ends at -1.
			if (this._selectedIndex < 0)
			{
				this._selectedIndex = 0;
			}
			if (this._selectedIndex >= this._list.Length)
			{
				this._selectedIndex = this._list.Length - 1;
			}

			this._isAutoSelect = false;
			this._isSelected = true;
			OnUpdated();
		}

		private int _selectedIndex = -1;
		private Point _location = new Point();
		private string[] _list = new String[0];

		internal void UpdatePosition(Point parentWindowScreenPosition)
		{
			//キャレット位置。
			Point inputPoint = Win32.GetCaretPosition();

			// X follows the caret; Y is a fixed 20 pixels below the parent position.
			_location = new Point(parentWindowScreenPosition.X + inputPoint.X, parentWindowScreenPosition.Y + 20);
			OnUpdated();
		}

		internal bool Visible
		{
			get { return this._visible; }
			set 
			{ 
				this._visible = value;
				OnUpdated();
			}
		}
 
	}
}
