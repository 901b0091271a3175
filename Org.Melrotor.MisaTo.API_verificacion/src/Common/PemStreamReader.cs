/*
 * Exposes only the body of one PEM block from a wrapped stream, as a read-only stream. Read pulls
 * one line at a time from a buffered copy of the source into bufferIn through ReadLine. It tests
 * each line against the BEGIN and END regexes and copies body lines into bufferOut, which is
 * handed out across calls through pendingOut and offsetOut. The flags beforeBegin, beforeEnd,
 * endReached and endNotified track the position in the block. Once Read has returned 0, a further
 * call throws EndOfStreamException. Lines before the BEGIN marker are skipped, and after more than
 * 1000 of them Read returns 0.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Org.Melrotor.MisaTo.API_verificacion.Common
{
    public class PemStreamReader : Stream
    {
        /// <summary>
        /// Size of each line buffer; a line longer than 160 bytes is split across several ReadLine
        /// calls, and each piece is tested on its own against the marker regexes.
        /// </summary>
        const int MAX_BUFFER = 160;
        /// <summary>
        /// Limit on unmatched lines read while the BEGIN marker is still being searched for.
        /// </summary>
        const long PEM_MAX_LINE = 1000;

        private Stream unbufferedStream;
        /// <summary>
        /// All reads go through this 8096-byte BufferedStream over the caller's stream, since
        /// ReadLine fetches a single byte per call.
        /// </summary>
        private Stream stream;
        bool endReached;
        bool endNotified;
        byte[] bufferIn = new byte[MAX_BUFFER];
        byte[] bufferOut = new byte[MAX_BUFFER];
        int readed;
        int offsetIn;
        /// <summary>
        /// pendingOut is the next unread byte of bufferOut and offsetOut is the count of valid
        /// bytes; a 65-byte line read 20 bytes at a time leaves pendingOut at 20, 40, 60, then 65.
        /// </summary>
        int pendingOut;
        int offsetOut;
        long pem_max_line;
        bool beforeBegin;
        bool beforeEnd;
        /// <summary>
        /// Counts lines skipped before the BEGIN marker; compared against pem_max_line in Read.
        /// </summary>
        long lines_processed_before;

        Regex beginS;
        Regex endS;


        public PemStreamReader(Stream reader, string type) :
            base()
        {
            this.beforeBegin = true;
            this.pem_max_line = PEM_MAX_LINE;
            this.lines_processed_before = 0;
            // The type is upper-cased, so "certificate" matches "-----BEGIN CERTIFICATE-----";
            // Multiline lets ^ and $ match around the line's trailing newline, and \r? the CR
            // of a CRLF line ending.
            this.beginS = new Regex("^-----BEGIN " + type.ToUpper() + "-----\r?$",
                RegexOptions.Multiline);
            this.endS = new Regex("^-----END " + type.ToUpper() + "-----\r?$",
                RegexOptions.Multiline);
            this.unbufferedStream = reader;
            this.stream = new BufferedStream(this.unbufferedStream, 8096);
            endReached = false;
            endNotified = false;
            pendingOut = 0;

        }

        /// <summary>
        /// True only when the buffered stream is null.
        /// </summary>
        bool isStop()
        {
            if (stream==null)
                return true;

            return false;
        }

        public override bool CanRead
        {
            get
            {
                return true;
            }
        }

        public override bool CanSeek
        {
            get
            {
                return false;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return false;
            }
        }

        public override void Flush()
        {
            throw new NotImplementedException();
        }

        public override long Length
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public override long Position
        {
            get
            {
                // No position is tracked; the stream is forward-only, and Seek likewise returns
                // -1.
                return -1;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override int ReadTimeout
        {
            get
            {
                return base.ReadTimeout;
            }
            set
            {
                base.ReadTimeout = value;
            }
        }

        public override bool CanTimeout
        {
            get
            {
                return stream.CanTimeout;
            }
        }

        /// <summary>
        /// Stores bytes until it has stored an LF, filled count bytes or hit end of source, and
        /// returns how many it stored, LF included; "AB\n" gives 3, and 0 comes back only at end of
        /// source.
        /// </summary>
        private int ReadLine(Stream s, byte[] buffer, int offset, int count)
        {
            if ((buffer.Length - offset) < count)
                throw new InternalBufferOverflowException();

            int i=0;
            int cur=offset;
            int readed;
            byte c;
            
            do
            {
                readed = s.ReadByte();
                if (readed == -1) break;
                c = (byte)readed;
                buffer[cur++] = c;
                i++;
            }
            while ((i < count) && (c != 0x0A));

            return i;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int i;

            // A call after end has already been reported throws instead of returning 0 again.
            if (endNotified)
                throw new System.IO.EndOfStreamException();

            // End was seen and no output is left unread, so the end is reported once with 0.
            if ((endReached == true) && (endNotified == false) && ((offsetOut == 0) || (pendingOut >= offsetOut)))
            {
                endNotified = true;                        
                return 0;
            }


            if ((buffer.Length - offset) < count)
                throw new InternalBufferOverflowException();

            if (count <= 0) throw new ArgumentException();

            int ret=0;
            
            do
            {
                // Output still pending from an earlier line is served before any new line is read.
                if (pendingOut<offsetOut)
                {
                    int readedOut = Math.Min(count,offsetOut-pendingOut);
                    for (i=0;i<readedOut;i++)
                        buffer[offset++]=bufferOut[pendingOut++];
                    count-=readedOut;
                    ret+=readedOut;
                }

                // Stops when the request is filled, or once end was seen and what remained has
                // been handed out.
                if ((count==0) || (endReached))
                    break;

                offsetOut = 0;
                pendingOut = 0;
                
                int validIn = 0;
                if (((offsetIn+validIn) < bufferIn.Length) && (endReached == false))
                {
                    // offsetIn is never assigned, so each line is read at the start of bufferIn.
                    readed = ReadLine(stream,bufferIn,offsetIn+validIn,bufferIn.Length-offsetIn-validIn);
                    if (readed == 0)
                        endReached = true;
                    else
                        validIn+=readed;
                }

                // At end of source validIn is 0 and lin is empty, which matches neither marker.
                string lin = Encoding.ASCII.GetString(bufferIn,offsetIn,validIn);
                if (beforeBegin)
                {
                    if (beginS.Match(lin).Success)
                    {
                        beforeBegin = false;
                        beforeEnd = true;
                        // The BEGIN line itself is not output; the loop goes on with the next
                        // line.
                        continue;
                    }
                    else
                    {
                        lines_processed_before++;
                        // Too many lines without a BEGIN marker: Read returns 0 and marks the
                        // stream as ended.
                        if (lines_processed_before > pem_max_line)
                        {
                            ret = 0;
                            break;
                        }
                        else
                            continue;
                    }
                }

                if (beforeEnd)
                {
                    // The END line is not output; endReached makes the next pass break with what
                    // has been gathered.
                    if (endS.Match(lin).Success)
                    {
                        beforeEnd = false;
                        endReached = true;
                    }
                    else
                    {
                        // The body line, with its line ending, goes to bufferOut; the next pass
                        // hands it to the caller.
                        for (int cur = offsetIn; cur < validIn; cur++)
                            bufferOut[cur] = bufferIn[offsetIn + cur];
                        offsetOut = validIn;
                    }

                }
            }
            while (true);

            // A zero result marks the end, so the next Read throws.
            if (ret == 0)
                endNotified = true;
            
            return ret;

        }

        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            return -1;
        }

        public override void SetLength(long value)
        {
            return;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new IOException("Reader no soporta escritura");
        }


        /// <summary>
        /// Closing the BufferedStream also closes the source stream it wraps.
        /// </summary>
        public override void Close()
        {
            stream.Close();
        }

    }
}
