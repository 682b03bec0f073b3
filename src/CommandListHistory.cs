/*
 * Keeps an append-only list of command strings with index and count access, and hands out
 * iterators: the begin iterator starts at index 0 and the end iterator at the last index.
 */
using System.Collections.Generic;

namespace Editor {
    class CommandListHistory {
        readonly List<string> _list = new List<string>();

        internal void Add(string command) {
            _list.Add(command);
        }

        internal string this[int index] {
            get { return _list[index]; }
        }

        internal int Count {
            get { return _list.Count; }
        }

        internal CommandListHistoryIterator GetBeginIterator() {
            return new CommandListHistoryIterator(this);
        }

        internal CommandListHistoryIterator GetEndIterator() {
            return new CommandListHistoryIterator(this,true);
        }
    }
}
