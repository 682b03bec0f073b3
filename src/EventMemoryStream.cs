/*
 * Works as a memory stream that raises Wrote after each call to the block Write overload. Handlers
 * run synchronously, after the base stream has stored the bytes.
 */
using System;
using System.IO;

namespace Editor
{
    public class EventMemoryStream : MemoryStream
    {
        public event EventHandler Wrote;

        private void OnWrote()
        {
            if (Wrote != null)
            {
                Wrote(this, new EventArgs());
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            base.Write(buffer, offset, count);
            OnWrote();
        }
    }
}
