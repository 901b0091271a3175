/*
 * Names digest algorithms by OID and computes or holds digest values with BouncyCastle.
 * DigestAlgorithm.FromOid keeps one shared instance per OID string. Digest asks DigestUtilities
 * for an engine by that OID, is fed through updateBlock and finalizes the engine once in getHash.
 * BaseDigest holds a value with no engine, and copyData moves a finished value and its algorithm
 * from one instance to another.
 */
using System.Collections.Generic;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;

namespace Org.Melrotor.MisaTo.MelrotorCrypto
{
    /// <summary>
    /// A digest algorithm, one instance per OID, so instances compare by reference.
    /// </summary>
    public class DigestAlgorithm
    {
        /// <summary>
        /// Keyed by the dotted OID string rather than the object, so equal OIDs from separate
        /// parses share one instance.
        /// </summary>
        private static readonly Dictionary<string, DigestAlgorithm> known = new Dictionary<string, DigestAlgorithm>();

        public readonly DerObjectIdentifier id;
        public readonly string name;

        private DigestAlgorithm(DerObjectIdentifier id)
        {
            this.id = id;
            this.name = DigestUtilities.GetAlgorithmName(id);
        }

        public static DigestAlgorithm FromName(string name)
        {
            return FromOid(DigestUtilities.GetObjectIdentifier(name));
        }

        public static DigestAlgorithm FromOid(DerObjectIdentifier oid)
        {
            // The lock makes the look-up and the insertion one step, so two threads asking for a
            // new OID still get the same instance.
            lock (known)
            {
                DigestAlgorithm alg;
                if (!known.TryGetValue(oid.Id, out alg))
                {
                    alg = new DigestAlgorithm(oid);
                    known.Add(oid.Id, alg);
                }
                return alg;
            }
        }

        /// <summary>
        /// Lets a DerObjectIdentifier be passed wherever a DigestAlgorithm is expected, going
        /// through the same shared-instance look-up.
        /// </summary>
        public static implicit operator DigestAlgorithm(DerObjectIdentifier oid)
        {
            return FromOid(oid);
        }

        public override string ToString()
        {
            return name;
        }
    }

    /// <summary>
    /// A digest value and its algorithm.
    /// </summary>
    public class BaseDigest
    {
        public DigestAlgorithm digestAlg;
        protected byte[] hash;

        public virtual byte[] getHash()
        {
            return hash;
        }

        public virtual void resetCalculation()
        {
            hash = null;
        }

        public void copyData(BaseDigest other)
        {
            digestAlg = other.digestAlg;
            // Goes through getHash, so copying from a Digest finalizes that digest first.
            hash = other.getHash();
        }
    }

    /// <summary>
    /// A digest fed block by block; the value is final at the first getHash.
    /// </summary>
    public class Digest : BaseDigest
    {
        private IDigest engine;

        public Digest(DigestAlgorithm alg)
        {
            digestAlg = alg;
            resetCalculation();
        }

        public static Digest FromPrecalculatedData(DigestAlgorithm alg, byte[] value)
        {
            Digest d = new Digest(alg);
            // Setting hash after construction makes getHash return this value and never finalize
            // the unused engine.
            d.hash = value;
            return d;
        }

        public override void resetCalculation()
        {
            hash = null;
            // A new engine on each reset discards any blocks fed so far.
            engine = DigestUtilities.GetDigest(digestAlg.id);
        }

        public void updateBlock(byte[] data, int offset, int length)
        {
            engine.BlockUpdate(data, offset, length);
        }

        public override byte[] getHash()
        {
            // DoFinal runs only while hash is null; later updateBlock calls do not change the
            // cached value until resetCalculation.
            if (hash == null)
                hash = DigestUtilities.DoFinal(engine);
            return hash;
        }
    }
}
