/*
 * Builds output file paths for signed or time-stamped files from a name template. The template is
 * either one of four presets chosen through modeExpression or a custom string. Its %-tokens expand
 * to the input's base name and extension, transaction and signature timestamps, random ids, signer
 * names taken from a certificate, and localized words. initializeTrans and initializeSign stamp
 * those values and must run before getPathSalida or getPathFirma, or their tokens expand to
 * nothing. getPathFirma adds the detached-signature extension, and Clone copies every field
 * directly.
 */
using System;
using System.Text;
using Org.Melrotor.MisaTo.MelrotorCrypto;
using Org.Melrotor.MisaTo.MelrotorCrypto.Revocation;
using System.Text.RegularExpressions;
using Org.Melrotor.MisaTo.MelrotorCrypto.Configuration;

namespace Org.Melrotor.MisaTo.API_Firma
{
    [CustomSerializable]
    public class ModoDeSalida : ICloneable
    {
        public enum SignType
        {
            PDF,
            PKCS7,
            TST
        }

        public enum modeExpressionValues
        {
            DEFAULT,
            SIMPLE,
            AUTHEN,
            CUSTODY,
            CUSTOM
        }

        /// <summary>
        /// %f and %F read this to choose between the time-stamp word and the signature words. The
        /// parameterless constructor leaves it at PDF, the first member.
        /// </summary>
        public SignType type;
        [CustomSerializable]
        int _iModeExpression;
        [CustomSerializable]
        string _expression;

        /// <summary>
        /// Filled by initializeTrans; timeTransAlt is the colon-separated form of the same time.
        /// </summary>
        public string dateTrans;
        public string timeTrans;
        public string timeTransAlt;
        public string dateSign;
        public string timeSign;
        public string idSign;
        public string idTrans;
        public string SubjectSign;
        public string NameSign;

        public modeExpressionValues modeExpression
        {
            get
            {
                return (modeExpressionValues)_iModeExpression;
            }
            set
            {
                // Selecting a preset copies its text into _expression, so switching to CUSTOM
                // afterwards keeps that text until expression is assigned.
                if (value != modeExpressionValues.CUSTOM)
                {
                    _expression = getExpression(value);
                }
                _iModeExpression = (int)value;
            }
        }
        /// <summary>
        /// Returns the fixed text for a preset; CUSTOM and any other value return the current
        /// _expression.
        /// </summary>
        public string getExpression(modeExpressionValues mode)
        {
            switch(mode)
            {
                case modeExpressionValues.SIMPLE:
                    return "%n%x";
                case modeExpressionValues.DEFAULT:
                    return "%n_%f%x";
                case modeExpressionValues.AUTHEN:
                    return "%n_%F_%N%x";
                case modeExpressionValues.CUSTODY:
                    // The escaped backslash becomes one character in the result, so on Windows
                    // this preset places the file in a subfolder named from the transaction date,
                    // time and id.
                    return "%D_%H_%I\\%n_%F_%N%x";
                default:
                    return _expression;
            }
        }
        public string expression
        {
            get
            {
                return getExpression(modeExpression);
            }
            set
            {
                // The mode is set first; because the setter leaves _expression alone for CUSTOM,
                // the next assignment is what stores the value.
                modeExpression = modeExpressionValues.CUSTOM;
                _expression = value;
            }
        }

        public void initializeTrans(CertificateInfo certSigner)
        {
            DateTime now = DateTime.Now;
            idTrans = RandomString(12, true);

            dateTrans = now.Year.ToString("0000") + "-" + now.Month.ToString("00") + "-" + now.Day.ToString("00");
            timeTrans = "h" + now.Hour.ToString("00") + "m" + now.Minute.ToString("00") + "s" + now.Second.ToString("00");
            timeTransAlt = now.Hour.ToString("00") + ":" + now.Minute.ToString("00") + ":" + now.Second.ToString("00");

            if (certSigner != null)
            {
                SetCertificateConfig(certSigner);
            }
        }

        /// <summary>
        /// Works like initializeTrans, but for the %d, %h and %i tokens, with an 8-letter id and no
        /// colon-separated time.
        /// </summary>
        public void initializeSign(CertificateInfo certSigner)
        {
            DateTime now = DateTime.Now;
            idSign = RandomString(8, true);

            dateSign = now.Year.ToString("0000") + "-" + now.Month.ToString("00") + "-" + now.Day.ToString("00");
            timeSign = "h" + now.Hour.ToString("00") + "m" + now.Minute.ToString("00") + "s" + now.Second.ToString("00");

            if (certSigner != null)
            {
                SetCertificateConfig(certSigner);
            }
        }

        void SetCertificateConfig(CertificateInfo certSigner)
        {
            // %S uses the full subject DN and %N its simple name, both passed through
            // Utils.makeValidName.
            SubjectSign = Utils.makeValidName(certSigner.certificate.SubjectDN.ToString());
            NameSign = Utils.makeValidName(CryptoUtils.getSimpleName(certSigner.certificate.SubjectDN.ToString()));

        }

        public ModoDeSalida()
        {
            modeExpression = modeExpressionValues.DEFAULT;
        }
        /// <summary>
        /// With true, the type becomes PKCS7; the template stays at DEFAULT, as the parameterless
        /// constructor set it.
        /// </summary>
        public ModoDeSalida(bool doDefaultInitialization) : this()
        {
            if (doDefaultInitialization)
            {
                type = SignType.PKCS7;
                modeExpression = modeExpressionValues.DEFAULT;
            }

        }
        /// <summary>
        /// Each character code is floor(26 * r + 65) with r in [0, 1), so it lies in 65..90, the
        /// letters A to Z. For example, r = 0.5 gives 78, 'N', which becomes 'n' when lowerCase is
        /// set. A new Random is created on each call.
        /// </summary>
        string RandomString(int size, bool lowerCase)
        {
            StringBuilder builder = new StringBuilder();
            Random random = new Random();

            char ch;
            for (int i = 0; i < size; i++)
            {
                ch = Convert.ToChar(Convert.ToInt32(Math.Floor(26 * random.NextDouble() + 65)));
                builder.Append(ch);
            }

            if (lowerCase) return builder.ToString().ToLower();

            return builder.ToString();
        }

        /// <summary>
        /// Expands the current template for one input file name. The name is split at its last dot:
        /// report.v2.pdf gives %n report.v2 and %x .pdf, while a name with no dot, or one ending in
        /// a dot, gives an empty %x. Text between tokens is copied unchanged, and a % followed by a
        /// letter outside the class stays literal.
        /// </summary>
        string calculateExpression(string nameIn)
        {
            Regex regexIn = new Regex(@"[%]([nxDHdhiISNfF])", RegexOptions.CultureInvariant);

            string expression2 = expression;


            Regex regCutExt = new Regex(@"^(.*)(\.[^.]+)$", RegexOptions.CultureInvariant);


            String name, ext;

            Match mExt = regCutExt.Match(nameIn);
            // The captures are read only if the pattern matched.
            if (mExt.Success)
            {
                name = mExt.Groups[1].Captures[0].Value;
                ext = mExt.Groups[2].Captures[0].Value;
            }
            else
            {
                name = nameIn;
                ext = "";
            }

            MatchCollection matches = regexIn.Matches(expression2);
            int index = 0;
            int i = 0;
            StringBuilder result = new StringBuilder();

            String v;
            // Each pass copies the literal text before match i, appends the token's value and
            // moves index past the two-character token; once the matches run out, the remaining
            // tail is copied. With DEFAULT, report.pdf and a PKCS7 type this yields report, an
            // underscore, the signed word, then .pdf. An empty template yields an empty string.
            do
            {

                if (i < matches.Count)
                {
                    if (matches[i].Index > index)
                    {
                        result.Append(expression2.Substring(index, matches[i].Index - index));
                    }

                    v = matches[i].Groups[0].Captures[0].Value;

                    // Token fields that were never stamped are null, and appending null adds
                    // nothing.
                    switch (v)
                    {
                        case "%n": result.Append(name); break;
                        case "%x": result.Append(ext); break;
                        case "%D": result.Append(dateTrans); break;
                        case "%d": result.Append(dateSign); break;
                        case "%H": result.Append(timeTrans); break;
                        case "%h": result.Append(timeSign); break;
                        case "%i": result.Append(idSign); break;
                        case "%I": result.Append(idTrans); break;
                        case "%S": result.Append(this.SubjectSign); break;
                        case "%N": result.Append(this.NameSign); break;
                        // %f and %F differ only for signatures: both give the time-stamp word for
                        // TST, and otherwise %f gives the signed word and %F the signed-by word.
                        case "%f":
                            if (this.type == SignType.TST)
                            {
                                result.Append(Lang.getString("timestamped"));
                            }
                            else
                            {
                                result.Append(Lang.getString("signed"));
                            }
                            break;
                        case "%F":
                            if (this.type == SignType.TST)
                            {
                                result.Append(Lang.getString("timestamped"));
                            }
                            else
                            {
                                result.Append(Lang.getString("signed_by"));
                            }
                            break;
                    }
                    index = matches[i].Index + v.Length;
                    i++;
                }
                else
                {
                    if (index < expression2.Length)
                    {
                        result.Append(expression2.Substring(index, expression2.Length - index));
                    }
                    break;
                }
            }
            while (index < expression2.Length);

            return result.ToString();
        }

        /// <summary>
        /// Returns only the last component of path.
        /// </summary>
        string getFilename(string path)
        {
            string parentFolder = System.IO.Directory.GetParent(path).ToString();
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(path);
            return fileInfo.Name;
        }

        /// <summary>
        /// Joins the configured output folder with the expanded name. A folder of "." is replaced
        /// by the input file's own folder, so the output lands beside the input.
        /// </summary>
        public string getPathSalida(string p, SignConfig sign)
        {
            string folderOut = sign.genericConfig.PathCarpetaSalida;
            if (folderOut == null) return null;
            if (folderOut == ".")
            {
                folderOut = System.IO.Directory.GetParent(p).FullName;
            }


            string filename = calculateExpression(getFilename(p));
            if (filename == null) return null;
            return folderOut + System.IO.Path.DirectorySeparatorChar + filename;
        }

        /// <summary>
        /// Adds .p7b for detached CMS and .tsr for detached time stamps, so out.pdf becomes
        /// out.pdf.p7b for CmsDetached; other signature types keep the expanded name.
        /// </summary>
        public string getPathFirma(string p, SignConfig sign)
        {
            string outPath = getPathSalida(p, sign);
            if (outPath == null) return null;
            if (sign.signatureType ==  SignatureType.CmsDetached)
            {
                outPath += ".p7b";
            }
            else if (sign.signatureType == SignatureType.TimeStampDetached)
            {
                outPath += ".tsr";
            }

            return outPath;
        }

        /// <summary>
        /// Overrides the %N value with a caller-given name, cleaned the same way as a certificate
        /// name.
        /// </summary>
        internal void SetName(string name)
        {
            this.NameSign = Utils.makeValidName(name);
        }

        #region ICloneable Members

        /// <summary>
        /// The backing fields are assigned after the constructor's DEFAULT setup, so the copy keeps
        /// this instance's mode and template, including a custom one.
        /// </summary>
        internal ModoDeSalida Clone()
        {
            return new ModoDeSalida() { _expression = this._expression, _iModeExpression =_iModeExpression, dateSign = this.dateSign, dateTrans = this.dateTrans, idSign = this.idSign, idTrans = this.idTrans, NameSign=this.NameSign,SubjectSign=this.SubjectSign, timeSign = this.timeSign, timeTrans =  this.timeTrans, timeTransAlt = this.timeTransAlt, type = this.type };
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion
    }



}
