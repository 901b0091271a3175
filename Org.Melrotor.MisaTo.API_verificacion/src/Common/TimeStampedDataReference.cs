/*
 * Supplies the bytes a timestamp covers: a signer's signature value when built from a
 * SignerInformation, otherwise the byte array given.
 */
using Org.BouncyCastle.Cms;

namespace Org.Melrotor.MisaTo.API_verificacion.Common
{
    public class TimeStampedDataReference
    {
        private SignerInformation info;
        private byte[] data;

        public TimeStampedDataReference(SignerInformation info)
        {
            this.info = info;
        }
        public TimeStampedDataReference(byte[] data)
        {
            this.data = data;
        }

        public byte[] getData()
        {
            if (info != null)
            {
                return info.GetSignature();
            }
            else if (data != null)
            {
                return data;
            }
            // Reached only when the instance was built with a null argument.
            return null;
        }
    }
}
