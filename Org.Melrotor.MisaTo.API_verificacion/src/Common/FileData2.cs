using Org.Melrotor.MisaTo.MelrotorCrypto;

namespace Org.Melrotor.MisaTo.API_verificacion.Common
{
    /// <summary>
    /// What the files of one verification share: the program's extra certificates.
    /// </summary>
    public class VerificationContext
    {
        public GlobalCertStores globalCertStores;
    }

    /// <summary>
    /// A file being verified and the step it is in.
    /// </summary>
    public class FileData2
    {
        public enum status
        {
            CHECKING_REVOCATION, HASHING
        }

        public status _status;
        /// <summary>
        /// What goes with the status, such as the part already hashed ("(40%)").
        /// </summary>
        public string statusInfo;
        public VerificationContext reference;

        public FileData2(VerificationContext reference)
        {
            this.reference = reference;
        }

        public void change_status(status newStatus)
        {
            change_status(newStatus, null);
        }

        public void change_status(status newStatus, string info)
        {
            _status = newStatus;
            statusInfo = info;
        }
    }

    /// <summary>
    /// The signatures a file holds, of one kind.
    /// </summary>
    public class firmaContenedor
    {
        public enum Tipo
        {
            CADES, PDF_SIGNED, XADES
        }

        public Tipo tipo;
        public FileData2 reference;

        public firmaContenedor(FileData2 reference, Tipo tipo)
        {
            this.reference = reference;
            this.tipo = tipo;
        }
    }
}
