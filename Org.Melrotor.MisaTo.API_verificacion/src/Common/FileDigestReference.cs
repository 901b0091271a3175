using System.Collections.Generic;
using Org.BouncyCastle.Utilities;
using Org.Melrotor.MisaTo.MelrotorCrypto;
using Org.Melrotor.MisaTo.API_verificacion.CAdES;

namespace Org.Melrotor.MisaTo.API_verificacion.Common
{
    /// <summary>
    /// The digests a detached signature (or timestamp) signs, to find the file they were taken
    /// from among others.
    /// </summary>
    public class FileDigestReference
    {
        public class DigestReference
        {
            public BaseDigest digest;
            /// <summary>
            /// The signer that signs the digest, or null for a timestamp's message imprint.
            /// </summary>
            public CmsSigner signer;
        }

        public Cms cms;
        public List<DigestReference> listDigest = new List<DigestReference>();
        public bool found = false;
        public string file;

        public FileDigestReference(Cms cms)
        {
            this.cms = cms;
            if (cms.isTs)
                listDigest.Add(new DigestReference() { digest = cms.GlobalCmsDigest });
            else
                foreach (CmsSigner signer in cms.signers)
                    if (signer.match.dataDigest != null)
                        listDigest.Add(new DigestReference() { digest = signer.match.dataDigest, signer = signer });
        }

        /// <summary>
        /// Compares a file's digest with the signed ones of its algorithm; on a match the file is
        /// the signed one and the signer's data matches.
        /// </summary>
        public void tryCmsDigest(BaseDigest fileDigest, string filePath)
        {
            foreach (DigestReference dr in listDigest)
            {
                if (dr.digest.digestAlg != fileDigest.digestAlg || !Arrays.AreEqual(dr.digest.getHash(), fileDigest.getHash()))
                    continue;
                found = true;
                file = filePath;
                if (dr.signer == null)
                {
                    cms.GlobalCmsDigestCMP = fileDigest;
                }
                else
                {
                    dr.signer.match.dataDigestCMP = fileDigest;
                    dr.signer.match.matchData = true;
                }
            }
        }
    }
}
