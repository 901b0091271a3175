/*
 * Wraps a seekable stream so that writes never change the bytes it held when wrapped, and keeps a
 * registry of named file or stream handles. OverwriteStream tracks its own logical position and
 * length. Any write at a logical offset below the original length is discarded, and the rest goes
 * to the wrapped stream at the same offset. A caller can therefore rewrite a whole document and
 * only the part past the old end reaches storage. IOStreams maps names either to a path opened
 * later through Open or to a stream supplied directly, and closes, replaces or deletes them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Org.Melrotor.MisaTo.MelrotorCrypto;
using Org.Melrotor.MisaTo.MelrotorCrypto.Configuration;

namespace Org.Melrotor.MisaTo.API_Firma
{
    public class OverwriteStream : System.IO.Stream
    {
        System.IO.Stream originalStream;
        /// <summary>
        /// Logical length, starting at zero. Writes raise it to the furthest byte written,
        /// SetLength sets it directly, and SeekOrigin.End is resolved against it.
        /// </summary>
        long internalLen;
        /// <summary>
        /// Logical position seen by callers; it may lie inside the preserved region, where writes
        /// are only counted.
        /// </summary>
        long internalPosition;
        /// <summary>
        /// Offset in the wrapped stream where the next write lands; it is clamped to originalSize,
        /// so it never points into the preserved bytes.
        /// </summary>
        long realPosition;
        /// <summary>
        /// Length of the wrapped stream at construction; no byte before this offset is written
        /// through this wrapper.
        /// </summary>
        long originalSize;
        
        public override bool CanRead
        {
            // Write-only: Read throws, so this wrapper cannot serve as a source.
            get { return false; }
        }

        public override bool CanSeek
        {
            get { return originalStream.CanSeek; }
        }

        public override bool CanWrite
        {
            get { return true; }
        }

        public override void Flush()
        {
            originalStream.Flush();
        }

        public override long Length
        {
            get { return internalLen; }
        }

        public override long Position
        {
            get
            {
                return internalPosition;
            }
            set
            {
                internalPosition = value;
                // Only the bookkeeping changes here; the wrapped stream is not moved until the
                // next Write.
                SetRealPosition(internalPosition);
                
            }
        }

        /// <summary>
        /// Maps a logical offset onto the wrapped stream: every offset below originalSize maps to
        /// originalSize, and later ones map to themselves. With originalSize 100, p 40 gives 100
        /// and p 130 gives 130.
        /// </summary>
        void SetRealPosition(long p)
        {
            if (p < originalSize)
            {
                realPosition = originalSize;
            }
            else
            {
                realPosition = p;
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new System.IO.IOException();
        }

        /// <summary>
        /// Resolves against the logical position or length, not the wrapped stream, and makes no
        /// range check; Begin uses the offset as given. With internalLen 150, Seek(-10, End) sets
        /// Position to 140.
        /// </summary>
        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            switch (origin)
            {
                case System.IO.SeekOrigin.Current: offset += internalPosition; break;
                case System.IO.SeekOrigin.End: offset += internalLen; break;
            }
            Position = offset;
            return internalPosition;
        }

        public override void SetLength(long value)
        {
            internalLen = value;

            // The logical length may drop below originalSize, but the wrapped stream is never
            // shortened below it, so truncation keeps the preserved bytes.
            if (internalLen >= originalSize)
            {
                originalStream.SetLength(internalLen);
            }
            else
            {
                originalStream.SetLength(originalSize);
            }
        }

        void EnsurePosition()
        {
            // Seeks the wrapped stream to where the logical position writes, never inside the
            // preserved bytes; this needs a seekable stream, even though CanSeek may report false.
            SetRealPosition(internalPosition);
            if(originalStream.Position != realPosition)
            {
                originalStream.Seek(realPosition, System.IO.SeekOrigin.Begin);
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            EnsurePosition();
            // Length grows to the end of this write even when the whole write falls inside the
            // preserved region and nothing is passed on.
            internalLen = Math.Max(internalLen, internalPosition + count);
            byte[] buffer2 = buffer;
            // Example: with originalSize 100, position 90 and count 20, the first 10 bytes are
            // dropped and bytes 10..19 of the caller's range are written at 100.
            if(internalPosition < originalSize)
            {
                // count2 is the number of leading bytes that overlap the preserved region; only
                // the tail past originalSize is copied into a fresh array.
                if(internalPosition+count > originalSize)
                {
                    int count2 = (int)(originalSize - internalPosition);
                    buffer2 = new byte[count-count2];
                    Array.Copy(buffer, count2+offset, buffer2, 0, buffer2.Length);
                    count = count - count2;
                    offset = 0;
                    // Advances past the dropped prefix, so the final increment covers only the
                    // bytes actually written.
                    internalPosition += count2;
                }
                else
                {
                    // Wholly inside the preserved region: the position advances as if the bytes
                    // were written, and nothing reaches the wrapped stream.
                    internalPosition += count;
                    return;
                }
            }

            // Here internalPosition is at least originalSize, and EnsurePosition has already
            // placed the wrapped stream at that same offset.
            originalStream.Write(buffer2, offset, count);
            internalPosition += count;
        }

        public override void Close()
        {
            // Closing this wrapper closes the wrapped stream too.
            originalStream.Close();
        }

        public OverwriteStream(System.IO.Stream orig)
        {
            originalStream = orig;
            // The wrapped stream's length is read once, so later changes to that stream do not
            // move the boundary.
            originalSize = orig.Length;
        }
    }

    /// <summary>
    /// Holds named streams. An entry is either a path that Open opens on demand or a stream
    /// supplied by the caller, and a null stream marks an entry that exists but is closed.
    /// </summary>
    public class IOStreams
    {
        internal class InternalStream
        {
            /// <summary>
            /// File path used by Open and EraseAllOpen; it stays null for entries added from a
            /// stream.
            /// </summary>
            internal string path;
            internal System.IO.Stream stream;
            internal System.IO.FileAccess mode;

            internal InternalStream()
            {
            }

            public InternalStream(string path) : this()
            {
                this.path = path;
            }
        }

        internal Dictionary<string, InternalStream> iStreams;

        /// <summary>
        /// When true, Open creates the target file's parent folders before opening it.
        /// </summary>
        public bool createRecursivePath = true;

        public IOStreams()
        {
            iStreams = new Dictionary<string, InternalStream>();
        }

        /// <summary>
        /// Re-adding a name closes its current stream first, then the new entry replaces it.
        /// </summary>
        public void Add(string name, string filename)
        {
            if (iStreams.ContainsKey(name))
            {
                ForceClose(name);
            }
            iStreams[name] = new InternalStream(filename);
        }

        public void Add(string name, System.IO.Stream toWriteIn)
        {
            // An existing name is closed first and toWriteIn replaces it.
            if (iStreams.ContainsKey(name))
            {
                ForceClose(name);
            }

            InternalStream intStream = new InternalStream();
            intStream.stream = toWriteIn;
            // Access is inferred from CanWrite alone, so a stream that can both read and write is
            // recorded as Write.
            intStream.mode = (toWriteIn.CanWrite ? System.IO.FileAccess.Write : System.IO.FileAccess.Read);
            iStreams[name] = intStream;
        }

        /// <summary>
        /// Closes the named stream and clears it, but keeps the entry so a path-based one can be
        /// reopened; unknown names are ignored.
        /// </summary>
        void ForceClose(string name)
        {
            if (iStreams.ContainsKey(name))
            {
                System.IO.Stream strm = iStreams[name].stream;
                if (strm != null)
                {
                    ForceClose(strm);
                    iStreams[name].stream = null;
                }
            }
        }

        /// <summary>
        /// Exceptions from Close are swallowed, so closing carries on even when a stream fails.
        /// </summary>
        void ForceClose(System.IO.Stream stream)
        {
            if (stream != null)
            {
                try
                {
                    stream.Close();
                }
                catch
                {

                }
            }
        }

        public bool Exists(string name)
        {
            return iStreams.ContainsKey(name);
        }

        /// <summary>
        /// True only when the name is registered and currently holds a stream.
        /// </summary>
        public bool isOpen(string name)
        {
            if (iStreams.ContainsKey(name) == false)
            {
                return false;
            }

            if (iStreams[name].stream == null)
            {
                return false;
            }
            return true;
        }

        public System.IO.Stream GetStream(string name)
        {
            if (Exists(name) == false)
            {
                return null;
            }
            if (isOpen(name) == false)
            {
                return null;
            }
            return iStreams[name].stream;
        }

        /// <summary>
        /// Closes before removing, so a dropped entry does not leave its stream open.
        /// </summary>
        public void Remove(string name)
        {
            if (iStreams.ContainsKey(name))
            {
                Close(name);
                iStreams.Remove(name);
            }
        }

        public void Close(string name)
        {
            ForceClose(name);
        }

        public void CloseAll()
        {
            // Only the stream field of each value is cleared and the dictionary itself is
            // untouched, so enumerating Keys stays valid.
            foreach (string name in iStreams.Keys)
            {
                if (isOpen(name))
                {
                    ForceClose(name);
                }
            }
        }

        /// <summary>
        /// Closes each open entry and deletes its file, ignoring deletion errors, then empties the
        /// registry. Entries that were already closed are dropped without their files being
        /// deleted.
        /// </summary>
        public void EraseAllOpen()
        {
            foreach (KeyValuePair<string, InternalStream> iStream in iStreams)
            {
                if (isOpen(iStream.Key))
                {
                    if (iStream.Value.stream != null)
                    {
                        ForceClose(iStream.Key);
                    }
                    try
                    {
                        System.IO.File.Delete(iStream.Value.path);
                    }
                    catch { }

                }
            }
            // Clearing happens after the loop, since clearing the dictionary while enumerating it
            // would throw.
            iStreams.Clear();
        }

        public System.IO.Stream Open(string name, System.IO.FileMode mode)
        {
            if (iStreams.ContainsKey(name) == false)
            {
                return null;
            }
            // Each FileMode is paired with the access it needs: Open reads, OpenOrCreate reads and
            // writes, and the creating, truncating and appending modes write only.
            System.IO.FileAccess acc = System.IO.FileAccess.Read;


            switch(mode)
            {
            case System.IO.FileMode.Append:
                acc = System.IO.FileAccess.Write;
                break;
            case System.IO.FileMode.Create:
                acc = System.IO.FileAccess.Write;
                break;
            case System.IO.FileMode.CreateNew:
                acc = System.IO.FileAccess.Write;
                break;
            case System.IO.FileMode.Open:
                acc = System.IO.FileAccess.Read;
                break;
            case System.IO.FileMode.OpenOrCreate:
                acc = System.IO.FileAccess.ReadWrite;
                break;
            case System.IO.FileMode.Truncate:
                acc = System.IO.FileAccess.Write;
                break;
            }
            // Any stream already held under this name is closed before a new FileStream replaces
            // it.
            Close(name);
            string filename = iStreams[name].path;
            // Parent folders are created first when createRecursivePath is set; otherwise a
            // missing folder makes the FileStream constructor throw.
            EnsurePath(System.IO.Directory.GetParent(filename).FullName);

            System.IO.FileStream fstream = new System.IO.FileStream(iStreams[name].path, mode, acc);
            iStreams[name].stream = fstream;
            iStreams[name].mode = acc;
            return fstream;
        }


        void EnsurePath(string outPath)
        {
            if(createRecursivePath)
            {
                CryptoUtils.createRecursiveFolder(outPath);
            }
        }


        /// <summary>
        /// Same result as GetStream: null for an unknown name or for a closed entry.
        /// </summary>
        public System.IO.Stream this[string name]
        {
            get
            {
                if (iStreams.ContainsKey(name) == false)
                {
                    return null;
                }
                return iStreams[name].stream;
            }
        }
    }
}
