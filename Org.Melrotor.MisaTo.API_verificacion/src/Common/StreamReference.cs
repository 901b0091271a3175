/*
 * StreamReference is an abstract source of two streams and an optional name. GlobalDigestsSearch
 * gathers signer digest references through addSigners and files through addFile, then
 * processHashes hashes each file and matches the results. Each file is hashed once with every
 * algorithm that any signer names, and the group of digests is cached in hashes4File by path.
 * searchMatches then gives each signer reference the file's digest for each of its algorithms.
 * Signers must be added before processHashes, because the algorithms are fixed when a file is
 * first hashed. clean empties all four collections.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Crypto;
using Org.Melrotor.MisaTo.MelrotorCrypto;

namespace Org.Melrotor.MisaTo.API_verificacion.Common
{
    public abstract class StreamReference
    {
        public abstract Stream getDataSignedStream();
        public abstract Stream getDataShowStream();

        /// <summary>
        /// Null means no name is suggested.
        /// </summary>
        public virtual string getSuggestedName()
        {
            return null;
        }
    }

    public class GlobalDigestsSearch
    {
        /// <summary>
        /// Digests per file path, filled by processHash4File and read by searchMatches; an entry is
        /// never replaced until clean.
        /// </summary>
        public Dictionary<string, DigestsGroup<DigestAlgorithm>> hashes4File = new Dictionary<string, DigestsGroup<DigestAlgorithm>>();
        public List<FileDigestReference> lfdr = new List<FileDigestReference>();
        /// <summary>
        /// files keeps insertion order and drives both processing passes; fileData4files holds the
        /// same paths.
        /// </summary>
        public List<string> files = new List<string>();
        public Dictionary<string, FileData2> fileData4files = new Dictionary<string, FileData2>();

        public void clean()
        {
            files.Clear();
            fileData4files.Clear();
            lfdr.Clear();
            hashes4File.Clear();
        }

        public void addSigners(FileDigestReference fdr)
        {
            lfdr.Add(fdr);
        }

        /// <summary>
        /// A path already present is ignored and its first FileData2 is kept; f may be null, which
        /// processHashes checks.
        /// </summary>
        public void addFile(string path, FileData2 f)
        {
            if (!files.Contains(path))
            {
                files.Add(path);
                fileData4files.Add(path, f);
            }
        }

        /// <summary>
        /// True while any signer reference still has found unset; false when none were added.
        /// </summary>
        public Boolean hashPendingMatches()
        {
            foreach (FileDigestReference fdr in lfdr)
            {
                if (!fdr.found)
                    return true;
            }

            return false;
        }

        public void processHashes()
        {
            FileData2.status oldstatus;

            foreach (string filePath in files)
            {
                // HASHING is only a default; the status is restored only when the file has a
                // FileData2.
                oldstatus = FileData2.status.HASHING;

                if (fileData4files[filePath] != null)
                {
                    oldstatus = fileData4files[filePath]._status;
                    fileData4files[filePath].change_status(FileData2.status.HASHING);
                }
                processHash4File(filePath);
                if (fileData4files[filePath] != null)
                    fileData4files[filePath].change_status(oldstatus);
            }

            searchMatches();
        }

        /// <summary>
        /// Se encarga de procesar los hashes de la firma de los ficheros referenciados
        /// Lanza en un momento el progreso porcentual de hasheo en caso de que el fichero a hashear sea de una cierta longitud
        /// y además tenga la posibilidad de lanzarlo
        /// El DigestsGroup creado y usado en esta función se usará en la función searchMatches
        /// Este se guarda también en hashes4File
        /// </summary>
        /// <param name="fName">Nombre del fichero a hashear</param>
        private void processHash4File(string fName)
        {
            if (hashes4File.ContainsKey(fName))
                return;

            // Collects the algorithm of every digest of every signer, so one read of the file
            // feeds all of them.
            DigestsGroup<DigestAlgorithm> hashes = new DigestsGroup<DigestAlgorithm>();
            foreach (FileDigestReference fdr in lfdr)
            {
                foreach (FileDigestReference.DigestReference dr in fdr.listDigest)
                {
                    hashes.addDigest(dr.digest.digestAlg, dr.digest.digestAlg);
                }
            }

            Stream ins=null;
            try { ins = new FileStream(fName, FileMode.Open, FileAccess.Read); }
            // A file that cannot be read gets no digests, so it matches no signer.
            catch { return; }

            int n;
            int longt = 0;
            long totalB = 0;
            long tamanioTotal = 0;
            // Length is known only for seekable streams; otherwise tamanioTotal stays 0 and no
            // progress is reported.
            if (ins.CanSeek)
                tamanioTotal = ins.Length;
            FileData2 myCurFile = null;
            if (fileData4files.ContainsKey(fName))
                myCurFile = fileData4files[fName];
            Byte[] buf = new Byte[8192];
            while (true)
            {
                longt++;
                // Progress is checked every 100 blocks; for a 5,000,000-byte file the first report
                // comes after 99 blocks (811,008 bytes) and shows "(16%)".
                if (longt >= 100)
                {
                    if (myCurFile!=null && tamanioTotal > 1000000L) //Si el doc es mayor que 1MB
                        myCurFile.change_status(Common.FileData2.status.HASHING, string.Format("({0:0}%)", (totalB * 100d) / tamanioTotal));
                    longt = 0;
                }
                n = ins.Read(buf, 0, buf.Length);
                if (n <= 0)
                    break;
                totalB += n;
                hashes.updateBlock(buf, 0, n);
            }
            Utilities.tryClose(ins);            
            
            // Added only after a full read, so a file that failed to open has no entry and is
            // skipped when matching.
            hashes4File.Add(fName, hashes);
        }

        private void searchMatches()
        {
            foreach (string filePath in files)
            {
                DigestsGroup<DigestAlgorithm> dig;
                if (!hashes4File.TryGetValue(filePath, out dig))
                    continue;
                foreach (FileDigestReference fdr in lfdr)
                {
                    foreach (FileDigestReference.DigestReference dr in fdr.listDigest)
                    {
                        // Each digest reference gets the file's digest for its own algorithm
                        // together with the file path.
                        fdr.tryCmsDigest(dig[dr.digest.digestAlg], filePath);
                    }
                }
            }
        }

        /// <summary>
        /// Wraps a fresh IDigest for one algorithm; the string constructor first resolves the name
        /// to an OID through DigestUtilities, and the other fields are not set here.
        /// </summary>
        public class HashFilterGlobal
        {
            public IDigest filter;
            public byte[] value;
            public Boolean processed;
            public string document;

            public HashFilterGlobal(DerObjectIdentifier doi)
            {
                filter = DigestUtilities.GetDigest(doi);
            }

            public HashFilterGlobal(string id)
                : this(DigestUtilities.GetObjectIdentifier(id))
            {
            }
        }


    }
}
