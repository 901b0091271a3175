using System;
using Org.Melrotor.MisaTo.API_verificacion.Common;
using Org.Melrotor.MisaTo.MelrotorCrypto;
using Org.Melrotor.MisaTo.MelrotorCrypto.Revocation;

namespace Org.Melrotor.MisaTo.API_verificacion.Interfaces
{
    /// <summary>
    /// One signer of a CMS or XML signature: its certificate chain, signing time, checks, digests
    /// and EPES data.
    /// </summary>
    public interface ICmsSigner
    {
        string getSignerSubjectDN();
        ICms getICms();
        ManageCert getMGCert();
        DateTime? getSigningTime();
        SignMatch getMatch();
        BaseDigest getDataDigest();
        BaseDigest getExternalDigest();
        bool IsAttachedRevocation();
        void fillEpes();
        EpesData getEpes();
    }
}
