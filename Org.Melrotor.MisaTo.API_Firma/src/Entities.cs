/*
 * Declares enums that classify an operation, a signature format and a CMS profile, plus a callback
 * signature that reports a path's processing status with optional error detail.
 */
namespace Org.Melrotor.MisaTo.API_Firma
{
    public enum OperationType
    {
        Undefined,
        TimeStamp,
        Signature
    }
    public enum SignatureType
    {
        Undefined,
        TimeStampDetached,
        CmsDetached,
        PDFSignature,
        PDFTimeStamp
    };
    public enum CMSType
    {
        Undefined,
        PKCS7,
        CAdES_BES,
        CAdES_C,
        CAdES_XL
    };

    public delegate void DelegateNotifyStatus(string path, Crypto.status st, string errorDetail);

    namespace Crypto
    {
        public enum status
        {
            START, PROCESSING, SIGNING, FINISHED, ERROR
        }
    }

}
