/*
 * Caches file digests by path and algorithm, so that a file is read at most once for the
 * algorithms the cache lacks. processDigestGroup fills each digest of a group from the cache, or
 * computes all missing ones together in a single pass over the file in 64 KiB blocks and then
 * stores them. Entries are never removed, so a file changed after caching keeps its old values.
 */
using System.Collections.Generic;
using Org.Melrotor.MisaTo.MelrotorCrypto;
using System.IO;
using Org.Melrotor.MisaTo.API_verificacion.CAdES;
using Org.Melrotor.MisaTo.API_verificacion.XAdES;

namespace Org.Melrotor.MisaTo.API_verificacion.Common
{
    class CacheFileDigests
    {
        private Dictionary<string, Dictionary<DigestAlgorithm, BaseDigest>> cache = new Dictionary<string, Dictionary<DigestAlgorithm, BaseDigest>>();
        public void processDigestGroup<TypeReference>(DigestsGroup<TypeReference> group, string filePath)
        {
            List<BaseDigest> digests2calc = new List<BaseDigest>();

            foreach(KeyValuePair<TypeReference, BaseDigest> igrupos in group)
            {
                //verificar contra cache
                BaseDigest digest = igrupos.Value;
                // A cache hit copies the stored result; a miss resets the digest and queues it for
                // computation.
                BaseDigest digest2 = getCachedDigest(filePath, digest.digestAlg);
                if (digest2 == null)
                {
                    digest.resetCalculation();
                    digests2calc.Add(digest);
                }
                else
                {
                    digest.copyData(digest2);
                }
            }
            // When every algorithm was cached, the file is not opened at all.
            if (digests2calc.Count == 0)
            {
                return;
            }
            using (Stream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                // Each block of up to 65536 bytes is fed to every queued digest, so one read
                // serves all algorithms.
                byte[] buffer = new byte[0x10000];
                while (true)
                {
                    int readed = fs.Read(buffer, 0, buffer.Length);
                    if (readed <= 0)
                        break;

                    foreach (Digest d in digests2calc)
                    {
                        d.updateBlock(buffer, 0, readed);
                    }
                }
            }
            foreach (BaseDigest b in digests2calc)
            {
                cacheDigest(filePath, b);
            }
        }

        private BaseDigest getCachedDigest(string filePath, DigestAlgorithm digestAlgorithm)
        {
            if (!cache.ContainsKey(filePath))
            {
                return null;
            }
            foreach (KeyValuePair<DigestAlgorithm, BaseDigest> pair in cache[filePath])
            {
                // Matching is done by == on the algorithm, scanning the per-file entries.
                if (pair.Key == digestAlgorithm)
                {
                    return pair.Value;
                }
            }
            return null;
        }
        
        private void cacheDigest(string filePath, BaseDigest digest)
        {
            if (!cache.ContainsKey(filePath))
            {
                cache.Add(filePath, new Dictionary<DigestAlgorithm, BaseDigest>());
            }
            // The first result stored for a path and algorithm is kept and later ones are ignored;
            // the cached entry is a new Digest built from the hash value, not the group's own
            // object.
            if (!cache[filePath].ContainsKey(digest.digestAlg))
            {
                Digest d = Digest.FromPrecalculatedData(digest.digestAlg, digest.getHash());
                cache[filePath].Add(digest.digestAlg, d);
            }
        }
    }
}
