using System;
using System.IO;
using Org.Melrotor.MisaTo.MelrotorCrypto;
using Org.Melrotor.MisaTo.MelrotorCrypto.Configuration;

namespace Org.Melrotor.MisaTo.API_Firma
{
    /// <summary>
    /// PDF signatures: the visible stamp (page, position, texts, image), the passwords and the
    /// kind of signature.
    /// </summary>
    [CustomSerializable]
    public class PdfConfig : ICloneable
    {
        public class sigPage
        {
            public enum Position
            {
                FIRST,
                LAST,
                SPECIFIC
            }

            /// <summary>An index out of the range gives FIRST.</summary>
            public static Position getPosition(int index)
            {
                return Enum.IsDefined(typeof(Position), index) ? (Position)index : Position.FIRST;
            }
        }

        public enum sigPosition
        {
            LEFT_DOWN,
            CENTER_DOWN,
            RIGHT_DOWN,
            LEFT_UP,
            CENTER_UP,
            RIGHT_UP,
            ADVANCED
        }

        /// <summary>PADES: adbe.pkcs7.detached (or .sha1); CADES: ETSI.CAdES.detached; LTV: CAdES with the DSS.</summary>
        public enum PAdESType
        {
            PADES,
            CADES,
            LTV
        }

        public delegate bool Ask4PassDelegate(out string pass, string filename);

        /// <summary>An index out of the range gives LEFT_DOWN.</summary>
        public static sigPosition getSigPos(int index)
        {
            return Enum.IsDefined(typeof(sigPosition), index) ? (sigPosition)index : sigPosition.LEFT_DOWN;
        }

        /// <summary>Bytes reserved for the signature besides the chain.</summary>
        [CustomSerializable]
        public int csizeConf = 8192;
        [CustomSerializable]
        public sigPage.Position Page;
        [CustomSerializable]
        public int pageSpecific = 1;
        [CustomSerializable]
        public sigPosition Position;
        /// <summary>ADVANCED placement, in percent of the page.</summary>
        [CustomSerializable]
        public float rel_x;
        [CustomSerializable]
        public float rel_y;
        [CustomSerializable]
        public float rel_w;
        [CustomSerializable]
        public float rel_h;
        /// <summary>Page size the ADVANCED placement was drawn on.</summary>
        [CustomSerializable]
        public int pageW;
        [CustomSerializable]
        public int pageH;
        [CustomSerializable]
        public bool showStampSign;
        [CustomSerializable]
        public string reason;
        [CustomSerializable]
        public string location;
        [CustomSerializable]
        public string imagePath;
        [CustomSerializable]
        public bool onlyImage;
        /// <summary>An empty signature field of this name takes the stamp.</summary>
        [CustomSerializable]
        public string namefield;
        [CustomSerializable]
        public string pass4PDF;
        /// <summary>The last password accepted at the prompt in this run.</summary>
        public string prevpass4PDF;
        public Ask4PassDelegate ask4PassDel;
        [CustomSerializable]
        public PAdESType Type;
        [CustomSerializable]
        public bool pkcs7sha1;
        [CustomSerializable]
        public bool attachDigestOnDetached;

        public PdfConfig()
        {
        }

        public PdfConfig(bool doDefaultInitialization) : this()
        {
            if (doDefaultInitialization)
            {
                showStampSign = true;
                Page = sigPage.Position.FIRST;
                Position = sigPosition.LEFT_DOWN;
                Type = PAdESType.PADES;
            }
        }

        public bool hasImage()
        {
            return !Utils.isEmpty(imagePath) && File.Exists(imagePath);
        }

        public PdfConfig Clone()
        {
            return (PdfConfig)MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
