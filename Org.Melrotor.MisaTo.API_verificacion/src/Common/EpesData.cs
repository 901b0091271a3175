namespace Org.Melrotor.MisaTo.API_verificacion.Common
{
    /// <summary>
    /// The commitment type (RFC 5126) a signer declares.
    /// </summary>
    public enum SignerCommitments
    {
        PROOF_OF_ORIGIN, PROOF_OF_RECEIPT, PROOF_OF_DELIVERY, PROOF_OF_SENDER, PROOF_OF_APPROVAL, PROOF_OF_CREATION
    }

    public enum PolicyHashAlg
    {
        SHA1, SHA256
    }

    /// <summary>
    /// EPES data of a signer: its commitment and the signature policy it follows.
    /// </summary>
    public class EpesData
    {
        public bool hasCommitment = false;
        public SignerCommitments signerCommitment;
        public bool hasPolicy = false;
        public string policyId;
        public PolicyHashAlg policyHashAlg;
        public string policyHashValue;
        public string policyUri;
    }
}
