using System.Collections;
using System.Collections.Generic;
using Org.Melrotor.MisaTo.MelrotorCrypto;

namespace Org.Melrotor.MisaTo.API_verificacion.Common
{
    /// <summary>
    /// Digests of one stream under several keys, all fed by the same blocks.
    /// </summary>
    public class DigestsGroup<TypeReference> : IEnumerable<KeyValuePair<TypeReference, BaseDigest>>
    {
        private Dictionary<TypeReference, BaseDigest> digests = new Dictionary<TypeReference, BaseDigest>();

        /// <summary>
        /// A key already in the group keeps its digest.
        /// </summary>
        public void addDigest(TypeReference key, DigestAlgorithm algorithm)
        {
            if (!digests.ContainsKey(key))
                digests.Add(key, new Digest(algorithm));
        }

        public void updateBlock(byte[] data, int offset, int length)
        {
            foreach (BaseDigest d in digests.Values)
                ((Digest)d).updateBlock(data, offset, length);
        }

        public BaseDigest this[TypeReference key]
        {
            get { return digests[key]; }
        }

        public IEnumerator<KeyValuePair<TypeReference, BaseDigest>> GetEnumerator()
        {
            return digests.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
