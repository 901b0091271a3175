using System;
using System.IO;

namespace Org.Melrotor.MisaTo.API_Firma
{
    /// <summary>
    /// What is signed: a file, a stream or a hash already computed. outStreams holds the files
    /// written for it.
    /// </summary>
    public class DataToSign
    {
        private readonly string fileName;
        private readonly Stream stream;
        private readonly byte[] hash;
        public IOStreams outStreams = new IOStreams();

        public DataToSign(string fileName)
        {
            this.fileName = fileName;
        }

        public DataToSign(Stream stream)
        {
            this.stream = stream;
        }

        public DataToSign(byte[] hash)
        {
            this.hash = hash;
        }

        public string FileName
        {
            get { return fileName; }
        }

        /// <summary>
        /// False for a precomputed hash, which has no data to read.
        /// </summary>
        public bool IsStream()
        {
            return hash == null;
        }

        public byte[] Hash
        {
            get { return hash; }
        }

        public Stream OpenStream()
        {
            if (stream != null)
                return stream;
            if (fileName != null)
                return new FileStream(fileName, FileMode.Open, FileAccess.Read);
            throw new InvalidOperationException();
        }
    }

    public class ResultDetailed
    {
        public enum Result
        {
            OK,
            FAIL
        }

        public Result result;
        public string info;

        public ResultDetailed(Result result) : this(result, null)
        {
        }

        public ResultDetailed(Result result, string info)
        {
            this.result = result;
            this.info = info;
        }

        public static implicit operator ResultDetailed(Result result)
        {
            return new ResultDetailed(result);
        }

        public static explicit operator Result(ResultDetailed r)
        {
            return r.result;
        }
    }

    public class SignException : Exception
    {
        public SignException(string message) : base(message)
        {
        }
    }
}
