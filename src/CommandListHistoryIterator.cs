/*
 * Walks a CommandListHistory by position, where Increment stops at the last index and Decrement
 * stops at 0, and GetValue returns an empty string for any position outside the list.
 */
using System;

namespace Editor {
    class CommandListHistoryIterator {
        readonly CommandListHistory _history;
        int _position;

        internal CommandListHistoryIterator(CommandListHistory history) {
            _history = history;
        }

        internal CommandListHistoryIterator(CommandListHistory history,bool isEnd){
            if (isEnd) {
                // The end iterator starts at Count-1, so for an empty history it starts at -1 and
                // GetValue returns an empty string.
                _history=history;_position = _history.Count-1;return;
            }
            _history = history;
        }

        internal string GetValue() {
            if (_position < 0 || _history.Count <= _position) {
                return "";
            }
            return _history[_position];
        }

        internal void Increment() {
            _position++;
            // Stops at the last entry; on an empty history this sets the position to -1.
            if (_position >= _history.Count) {
                _position = _history.Count - 1;
            }
        }

        internal void Decrement() {
            _position--;
            if (_position < 0) {
                _position = 0;
            }
        }

        internal bool IsEnd() {
            return _position >= _history.Count;
        }

        internal bool IsBegin() {
            return _position <= 0;
        }
    }
}
