using System;
using System.IO;

namespace CustomDataStructures
{
    /// <summary>
    /// Reads at most a given number of bytes from another stream, from its current position, e.g.
    /// so that a GZipStream stops at the end of its block.
    /// </summary>
    public class FixedLengthReadStream : Stream
    {
        private readonly Stream source;
        private readonly long length;
        private readonly bool leaveOpen;
        private long position;

        /// <param name="source">The stream read from.</param>
        /// <param name="length">The number of bytes that can be read.</param>
        /// <param name="leaveOpen">Whether the source stays open when this stream is closed.</param>
        public FixedLengthReadStream(Stream source, long length, bool leaveOpen)
        {
            this.source = source;
            this.length = length;
            this.leaveOpen = leaveOpen;
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override long Length
        {
            get { return this.length; }
        }

        /// <summary>
        /// The number of bytes read so far.
        /// </summary>
        public override long Position
        {
            get { return this.position; }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Returns 0 once length bytes have been read.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            int allowed = (int)Math.Min(count, this.length - this.position);
            if (allowed <= 0)
            {
                return 0;
            }
            int n = this.source.Read(buffer, offset, allowed);
            this.position += n;
            return n;
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !this.leaveOpen)
            {
                this.source.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
