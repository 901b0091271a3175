/*
 * Signs or timestamps a PDF by adding a signature as an incremental update, with
 * CMSSignatureEngine producing the CMS signature and TimeStampEngine producing the RFC 3161 token.
 * The private DoSignatureToFile opens the input through tryOpenPdf, which tries several passwords
 * in turn, and refuses certified or usage-rights documents. It then lays out an optional visible
 * stamp, reserves a Contents placeholder with PreClose, signs the byte-range stream and writes the
 * encoded result into the placeholder with Close. For the LTV type, AddLtv then reopens the
 * finished output and appends a DSS dictionary with the chain's OCSP and CRL data in a second
 * incremental update. Progress and errors are reported through sign.change_status, and every
 * failure path erases the open outputs before returning FAIL.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Collections;
using System.Collections.Generic;

using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.Melrotor.MisaTo.MelrotorCrypto;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Tsp;
using Org.Melrotor.MisaTo.MelrotorCrypto.Revocation;
using Org.BouncyCastle.Security;
using Org.Melrotor.MisaTo.PKCS11_proxy;

using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Org.Melrotor.MisaTo.API_Firma.Crypto
{
    /// <summary>
    /// Keeps only the PKCS#11 control and the last signed hash between calls; each call otherwise
    /// works on its own reader, stamper and streams.
    /// </summary>
    public class PDFSignatureEngine
    {
        /// <summary>
        /// Copied from the timestamp or CMS engine after a successful operation; it is not cleared
        /// at the start of a call, so a failed call leaves the previous value in place.
        /// </summary>
        public String lastHashCrypted;

        /// <summary>
        /// Adds a document timestamp instead of a signature: no certificate chain is checked or
        /// embedded, and the Contents holds the CMS form of an RFC 3161 token.
        /// </summary>
        public ResultDetailed DoTimestampToFile(SignConfig sign, DataToSign data)
        {
            return DoSignatureToFile(sign, data, true);
        }

        /// <summary>
        /// Adds a certificate-based signature; which kind of CMS is built comes from
        /// sign.pdfConfig.Type, sign.signAlgorithm and sign.cmstype.
        /// </summary>
        public ResultDetailed DoSignatureToFile(SignConfig sign, DataToSign data)
        {
            return DoSignatureToFile(sign, data, false);
        }

        /// <summary>
        /// Shared path for signatures and timestamps, where doTS switches off every step that needs
        /// the signer's certificate. Each failure sets an ERROR status, erases the open outputs and
        /// returns FAIL.
        /// </summary>
        private ResultDetailed DoSignatureToFile(SignConfig sign, DataToSign data, bool doTS)
        {
            try
            {
                if (!doTS)
                {
                    // Chain checks run only for real signatures, because a timestamp embeds no
                    // signer chain.
                    SignatureEngine.CheckChainFlags(sign, true);
                }

                // Only stream-backed input is accepted, because the reader and the password
                // retries in tryOpenPdf work on the stream returned by OpenStream.
                if (!data.IsStream())
                {
                    sign.change_status(data.FileName, Crypto.status.ERROR, "El modo PDF requiere un archivo.");
                    return new ResultDetailed(ResultDetailed.Result.FAIL, "El modo PDF requiere un archivo.");
                }

                PdfConfig conf = sign.pdfConfig;
                // Base size in bytes of the signature buffer; for signatures it is enlarged below
                // for the chain, a timestamp and revocation data before the Contents placeholder
                // is reserved.
                Int32 keySize = conf.csizeConf;

                Stream inputStream = data.OpenStream();
                Stream outputStream = null;
                IOStreams os = data.outStreams;
                // The path depends on the configured output mode and is registered under the key
                // outfile, so Close, EraseAllOpen and AddLtv can later find the same entry.
                String outfile = sign.genericConfig.modoDeSalida.getPathSalida(data.FileName, sign);
                if (outfile == null)
                {
                    throw new IOException(Lang.getString("Problem on file access"));
                }

                os.Add("outfile", outfile);
                iTextSharp.text.pdf.PdfReader reader = null;
                iTextSharp.text.pdf.PdfStamper stp = null;

                sign.change_status(data.FileName, Crypto.status.PROCESSING);

                // FileMode.Create overwrites any existing output file, so from here on each error
                // path removes it again through EraseAllOpen.
                outputStream = data.outStreams.Open("outfile", FileMode.Create);

                string password = null;
                // Fills reader and stamper and hands back the password that finally opened the
                // file, which AddLtv needs to reopen the encrypted output.
                tryOpenPdf(inputStream, outputStream, conf, Path.GetFileName(data.FileName), ref reader, ref stp, ref password);
                iTextSharp.text.pdf.PdfSignatureAppearance stap = stp.SignatureAppearance;

                // A new revision would invalidate a certified document that forbids changes, or
                // one carrying usage rights in its Perms dictionary, so both are refused before
                // anything is signed.
                int cLevel = reader.GetCertificationLevel();

                if (cLevel == PdfSignatureAppearance.CERTIFIED_NO_CHANGES_ALLOWED)
                {
                    sign.change_status(data.FileName, status.ERROR,
                        Lang.getString("Certified PDF. These documents can't be modified."));
                    data.outStreams.EraseAllOpen();
                    return new ResultDetailed(ResultDetailed.Result.FAIL, Lang.getString("Certified PDF. These documents can't be modified."));
                }
                else
                {
                    PdfDictionary p = (PdfDictionary)PdfReader.GetPdfObject(reader.Catalog.Get(PdfName.Perms));
                    if (p != null && p.Get(PdfName.Ur) != null)
                    {
                        sign.change_status(data.FileName, status.ERROR,
                        Lang.getString("PDF with Usage Rights cannot be modified."));
                        data.outStreams.EraseAllOpen();
                        return new ResultDetailed(ResultDetailed.Result.FAIL, Lang.getString("PDF with Usage Rights cannot be modified."));
                    }
                }
                // The same instant feeds the appearance, the signature dictionary's date and the
                // visible date text.
                DateTime newsigndate = DateTime.Now;
                stap.SignDate = newsigndate;
                // The page, rectangle, optional image and text of a visible stamp are computed
                // only here; without showStampSign the signature has no visible rectangle.
                if (conf.showStampSign)
                {
                    string name;
                    if (doTS)
                    {
                        name = string.Empty;
                    }
                    else
                    {
                        // Timestamps have no signer, so their stamp shows no name line.
                        name = CryptoUtils.getSimpleName(sign.certConfig.mgr.GetCertificateBC().SubjectDN.ToString());
                    }
                    int rlen = Utils.isEmpty(conf.reason) ? 0 : conf.reason.Length;
                    int llen = Utils.isEmpty(conf.location) ? 0 : conf.location.Length;
                    bool centrar = false;
                    // A SPECIFIC page past the end is clamped to the last page; FIRST and any
                    // value not matched keep page 1.
                    int pageNumber = 1;
                    switch (conf.Page)
                    {
                        case PdfConfig.sigPage.Position.FIRST:
                            pageNumber = 1;
                            break;
                        case PdfConfig.sigPage.Position.LAST:
                            pageNumber = reader.NumberOfPages;
                            break;
                        case PdfConfig.sigPage.Position.SPECIFIC:
                            pageNumber = conf.pageSpecific;
                            if (pageNumber > reader.NumberOfPages)
                            {
                                pageNumber = reader.NumberOfPages;
                            }
                            break;
                    }

                    // The crop box is turned once per 90 degrees of rotation so its width and
                    // height match the page as displayed; a 270 rotation turns it three times.
                    // Dividing by the rotated page size gives the visible share of the page, which
                    // scales the fixed offsets below.
                    Rectangle vRect = reader.GetCropBox(pageNumber);
                    for (int rot = reader.GetPageRotation(pageNumber); rot > 0; rot -= 90)
                    {
                        vRect = vRect.Rotate();
                    }
                    Rectangle realSize = reader.GetPageSizeWithRotation(pageNumber);
                    float x_factor = vRect.Width / realSize.Width;
                    float y_factor = vRect.Height / realSize.Height;

                    int maxlen =
                        Max(name.Length, 10, rlen, llen);

                    // Defaults in points before scaling are 50 from the left, 30 from the bottom
                    // and 300 by 60. With a 500-wide crop box on a 595-wide page, x_factor is
                    // about 0.84, so SigX becomes 42 and a 200-point width becomes 168.
                    int SigX = (int)(50 * x_factor);
                    int SigY = (int)(30 * y_factor);
                    int SigWidth = (int)(300 * x_factor);
                    int SigHeight = (int)(60 * y_factor);

                    // CENTER spans the visible width minus the left margin on both sides. RIGHT
                    // puts the box 50 scaled points from the right edge, so 500 - 42 - 168 gives
                    // SigX 289 in the example above. UP measures SigY from the top, so an unscaled
                    // 842-high page gives 842 - 30 - 60 = 752.
                    switch (conf.Position)
                    {
                        case PdfConfig.sigPosition.LEFT_DOWN:
                            SigX = (int)(50 * x_factor);
                            SigWidth = (int)(200 * x_factor);
                            break;
                        case PdfConfig.sigPosition.CENTER_DOWN:
                            SigX = (int)(50 * x_factor);
                            SigWidth = (int)vRect.Width - (SigX * 2);
                            centrar = true;
                            break;
                        case PdfConfig.sigPosition.RIGHT_DOWN:
                            SigWidth = (int)(200 * x_factor);
                            SigX = (int)(vRect.Width - (50 * x_factor) - SigWidth);
                            break;
                        case PdfConfig.sigPosition.LEFT_UP:
                            SigX = (int)(50 * x_factor);
                            SigWidth = (int)(200 * x_factor);
                            SigY = (int)vRect.Height - SigY - SigHeight;
                            break;
                        case PdfConfig.sigPosition.CENTER_UP:
                            SigX = (int)(50 * x_factor);
                            SigWidth = (int)vRect.Width - (SigX * 2);
                            SigY = (int)vRect.Height - SigY - SigHeight;
                            centrar = true;
                            break;
                        case PdfConfig.sigPosition.RIGHT_UP:
                            SigWidth = (int)(200 * x_factor);
                            SigX = (int)(vRect.Width - (50 * x_factor) - SigWidth);
                            SigY = (int)vRect.Height - SigY - SigHeight;
                            break;
                        // Relative values are percentages of the visible box, so rel_w 25 on a
                        // 600-wide box gives a width of 150; the scaling factors do not apply
                        // here.
                        case PdfConfig.sigPosition.ADVANCED:
                            SigWidth = (int)Math.Round((vRect.Width) * conf.rel_w / 100);
                            SigHeight = (int)Math.Round((vRect.Height) * conf.rel_h / 100);
                            SigX = (int)Math.Round((vRect.Width) * conf.rel_x / 100);
                            SigY = (int)Math.Round((vRect.Height) * conf.rel_y / 100);
                            break;
                    }

                    // Any failure while loading the image is swallowed, and the signature goes
                    // ahead without it.
                    if (conf.hasImage())
                    {
                        try
                        {
                            iTextSharp.text.Image stamp = iTextSharp.text.Image.GetInstance(conf.imagePath);
                            stap.ImageScale = -1f;
                            stap.Image = stamp;
                        }
                        catch (Exception) {
                        }
                    }

                    // The coordinates so far are relative to the visible area. The crop box's
                    // lower-left corner, taken in unrotated page space for each rotation, is added
                    // as an offset. Rotations other than 0, 90, 180 and 270 leave the offset at
                    // zero. With rotation 0, a crop box starting at 20,30 and SigX 50, the left
                    // edge lands at 70.
                    Rectangle refpos = reader.GetCropBox(pageNumber);
                    Rectangle pagesize = reader.GetPageSize(pageNumber);
                    //Se toma como referencia el MediaBox y se le añade el 
                    //offset del rectángulo visible.
                    Rectangle mbox = new Rectangle(
                        0,
                        0,
                        0,
                        0
                    );
                    switch (reader.GetPageRotation(pageNumber))
                    {
                        case 0:
                            mbox.Left = refpos.Left;
                            mbox.Bottom = refpos.Bottom;
                            break;
                        case 90:
                            mbox.Left = refpos.Bottom;
                            mbox.Bottom = pagesize.Right - refpos.Right;
                            break;
                        case 180:
                            mbox.Left = pagesize.Right - refpos.Right;
                            mbox.Bottom = pagesize.Top - refpos.Top;
                            break;
                        case 270:
                            mbox.Left = pagesize.Top - refpos.Top;
                            mbox.Bottom = refpos.Left;
                            break;
                    }
                    
                    Rectangle position = new Rectangle(
                        mbox.Left + SigX,
                        mbox.Bottom + SigY,
                        mbox.Left + SigWidth + SigX,
                        mbox.Bottom + SigHeight + SigY);
                    // An existing blank signature field with the configured name takes precedence
                    // and keeps its own rectangle; otherwise a new field is created at the
                    // computed position and page.
                    if (conf.namefield != null && IsBlankSignatureField(reader, conf.namefield))
                    {
                        stap.SetVisibleSignature(conf.namefield);
                    }
                    else
                    {
                        stap.SetVisibleSignature(position, pageNumber, null);
                    }

                    // When only the image is wanted, the text layer is set empty so the image
                    // alone forms the appearance.
                    bool onlyImage = conf.hasImage() && conf.onlyImage;
                    if (!onlyImage)
                    {
                        StringBuilder builder = new StringBuilder();
                        if (!Utils.isEmpty(name))
                        {
                            builder.Append(Lang.getString("Digitally signed by") + ": ").Append(name);
                        }
                        if (!Utils.isEmpty(conf.reason))
                        {
                            // In centered layouts, reason and location stay on the same line
                            // separated by spaces; otherwise each starts a new line, and the date
                            // always gets a line of its own.
                            if (centrar)
                            {
                                builder.Append("       ");
                            }
                            else
                            {
                                builder.Append('\n');
                            }
                            builder.Append(Lang.getString("Reason") + ": ").Append(conf.reason);
                        }
                        if (!Utils.isEmpty(conf.location))
                        {
                            if (centrar)
                            {
                                builder.Append("       ");
                            }
                            else
                            {
                                builder.Append('\n');
                            }
                            builder.Append(Lang.getString("Location") + ": ").Append(conf.location);
                        }
                        builder.Append('\n');
                        // The date format follows the thread culture: day first with no offset for
                        // Spanish, and year first with the UTC offset otherwise.
                        if (Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName.Equals("es"))
                        {
                            builder.Append(Lang.getString("Date and Time") + ": ").Append(newsigndate.ToString("dd.MM.yyyy HH:mm:ss"));
                        }
                        else
                        {
                            builder.Append(Lang.getString("Date and Time") + ": ").Append(newsigndate.ToString("yyyy.MM.dd HH:mm:ss zzz"));
                        }
                        stap.Layer2Text = builder.ToString();
                    }
                    else
                    {
                        stap.Layer2Text = "";
                    }
                }

                // Timestamps pass a null chain, so no certificate goes into the appearance's
                // crypto settings.
                Org.BouncyCastle.X509.X509Certificate[] chain = null;
                if (!doTS)
                {
                    chain = sign.certConfig.mgr.GetSimpleChain();
                }

                // Only the chain is given; the signature value is produced outside iText and
                // injected when the stamper is closed.
                stap.SetCrypto(null, chain, null, null);

                if (conf.reason != null)
                {
                    stap.Reason = conf.reason;
                }
                if (conf.location != null)
                {
                    stap.Location = conf.location;
                }
                stap.Acro6Layers = true;
                stap.Render = PdfSignatureAppearance.SignatureRender.Description;

                // The SubFilter decides how the Contents is read. Timestamps get a DocTimeStamp
                // with ETSI.RFC3161. PAdES with SHA1 and the pkcs7sha1 option gets
                // adbe.pkcs7.sha1, and other PAdES signatures get adbe.pkcs7.detached. Every other
                // type, LTV included, gets ETSI.CAdES.detached.
                iTextSharp.text.pdf.PdfSignature dic = null;
                String algorithm = sign.signAlgorithm;
                bool mustUseSHA1 = false;
                if (doTS)
                {
                    dic = new PdfSignature(PdfName.AdobePpkms, new PdfName("ETSI.RFC3161"));
                    dic.Put(PdfName.TYPE, new PdfName("DocTimeStamp"));
                }
                else
                {
                    if (algorithm == "SHA1" && sign.pdfConfig.Type == PdfConfig.PAdESType.PADES)
                    {
                        mustUseSHA1 = sign.pdfConfig.pkcs7sha1;
                    }
                    if (sign.pdfConfig.Type == PdfConfig.PAdESType.PADES)
                    {
                        if (mustUseSHA1)
                        {
                            dic = new PdfSignature(PdfName.AdobePpkms, PdfName.AdbePkcs7Sha1);
                        }
                        else
                        {
                            dic = new PdfSignature(PdfName.AdobePpkms, PdfName.AdbePkcs7Detached);
                        }
                    }
                    else
                    {
                        dic = new PdfSignature(PdfName.AdobePpkms, new PdfName("ETSI.CAdES.detached"));
                    }
                }
                dic.Date = new iTextSharp.text.pdf.PdfDate(stap.SignDate);
                if (doTS)
                {
                    dic.Name = string.Empty;
                }
                else
                {
                    // The dictionary's Name is the CN of the signer certificate, while timestamps
                    // carry an empty name.
                    dic.Name = PdfPkcs7.GetSubjectFields(sign.certConfig.mgr.GetCertificateBC()).GetField("CN");
                }
                if (stap.Reason != null)
                    dic.Reason = stap.Reason;
                if (stap.Location != null)
                    dic.Location = stap.Location;
                // This dictionary is written as the signature object, and its Contents entry
                // becomes the placeholder reserved below.
                stap.CryptoDictionary = dic;

                Byte[] encoded = null;
                Byte[] final = null;

                System.util.NullValueDictionary<PdfName, int> exc = new System.util.NullValueDictionary<PdfName, int>();

                // For signatures the base grows by the chain length plus 200, is doubled when a
                // timestamp token will be embedded, and then gains room for CAdES-XL revocation
                // data and a second chain, or a flat 2000 for CAdES-C. With csizeConf 8000 and a
                // chain length of 3000, a timestamped CAdES-C signature gets (8000 + 3000 + 200) *
                // 2 + 2000 = 24400 bytes. Timestamps keep the base size.
                if (!doTS)
                {
                    keySize += sign.certConfig.mgr.GetChainLength() + 200;

                    if (sign.timeStampConfig.useTS)
                    {
                        keySize *= 2;
                    }

                    if (sign.cmstype == CMSType.CAdES_XL)
                    {
                        keySize += sign.certConfig.mgr.GetTotalRevocationSize() * 2 + 600;
                        keySize += sign.certConfig.mgr.GetChainLength() + 200;
                    }
                    else if (sign.cmstype == CMSType.CAdES_C)
                    {
                        keySize += 2000;
                    }
                }

                //Se duplica, pq se genera una cadena en hexadecimal de longitud 150 cuando el certifcado
                //ocupa 75 bytes. 
                exc[PdfName.Contents] = keySize * 2 + 2;
                // PreClose writes the document with a Contents placeholder of that many characters
                // and fixes the byte range. The hex form needs two digits per byte plus the two
                // string delimiters, so 24400 bytes reserve 48802.
                stap.PreClose(exc);

                // RangeStream yields the document bytes outside the placeholder, which is what the
                // signature covers. In adbe.pkcs7.sha1 mode the SHA1 digest of those bytes is the
                // data to sign; otherwise the stream itself is handed over for a detached
                // signature.
                Stream s = stap.RangeStream;
                DataToSign toHash;
                if (mustUseSHA1)
                {
                    Digest md = SignatureEngine.GetDigestFromData(sign, s, null, DigestAlgorithm.FromName("SHA1"));
                    toHash = new DataToSign(md.getHash());
                }
                else
                {
                    toHash = new DataToSign(s);
                }

                ResultDetailed[] results = new ResultDetailed[1];

                SignConfig auxSC = sign.Clone();

                // The option to attach the digest applies only to detached SubFilters and is
                // forced off in adbe.pkcs7.sha1 mode, where the digest is already the signed
                // content.
                bool attachDigestOnDetached = false;
                if (!mustUseSHA1)
                {
                    attachDigestOnDetached = sign.pdfConfig.attachDigestOnDetached;
                }

                CmsSignedData csd = null;
                if (doTS)
                {
                    TimeStampEngine tse = new TimeStampEngine();
                    // The engine reports its outcome through results[0], and the CMS form of the
                    // returned token is what goes into Contents.
                    TimeStampResponse tsr = tse.DoSignatureToTSR(sign, toHash, out results[0]);
                    if (tsr != null)
                    {
                        CmsSignedData aux = tsr.TimeStampToken.ToCmsSignedData();
                        lastHashCrypted = tse.lastHashCrypted;
                        encoded = aux.GetEncoded();
                    }
                }
                else
                {
                    CMSSignatureEngine cse = new CMSSignatureEngine();
                    // The control set through SetPKCS11 is passed on, and it is null if that was
                    // never called.
                    cse.SetPKCS11(this.pkcs11Control);
                    csd = cse.DoSignatureToCms(sign, toHash, out results[0], attachDigestOnDetached);
                    if ((ResultDetailed.Result)results[0] != ResultDetailed.Result.FAIL)
                    {
                        lastHashCrypted = cse.lastHashCrypted;
                        encoded = csd.GetEncoded();
                    }
                }

                // One check covers both engines, so a failed signature or timestamp leaves the
                // half-written output erased.
                if ((ResultDetailed.Result)results[0] == ResultDetailed.Result.FAIL)
                {
                    sign.change_status(data.FileName, status.ERROR, results[0].info);
                    data.outStreams.EraseAllOpen();
                    return results[0];
                }

                // final is exactly keySize bytes, zero-padded after the encoded signature, so its
                // hex form fills the reserved placeholder exactly; an encoding larger than the
                // buffer cannot fit and the file is abandoned.
                final = new byte[keySize];
                PdfDictionary dic2 = new PdfDictionary();

                if (encoded.Length > keySize)
                {
                    sign.change_status(data.FileName, status.ERROR,
                        Lang.getString("Signature buffer not big enough."));
                    data.outStreams.EraseAllOpen();
                    return new ResultDetailed(ResultDetailed.Result.FAIL,
                        Lang.getString("Signature buffer not big enough."));
                }

                Array.Copy(encoded, 0, final, 0, encoded.Length);

                dic2.Put(PdfName.Contents, new PdfString(final).SetHexWriting(true));

                // Close writes the Contents into the placeholder and finishes the revision; the
                // stream is then closed so that AddLtv can reopen the file.
                stap.Close(dic2);
                Utils.tryClose(outputStream);

                if (!doTS && sign.pdfConfig.Type == PdfConfig.PAdESType.LTV)
                {
                    // The SHA-1 of the padded Contents bytes becomes the key of the VRI entry that
                    // AddLtv adds for this signature.
                    AddLtv(DigestUtilities.CalculateDigest("SHA1", final), sign, data, password, outfile);
                }
                sign.change_status(data.FileName, Crypto.status.FINISHED);
                data.outStreams.Close("outfile");
                data.outStreams.CloseAll();
            }
            catch (SignException e)
            {
                sign.LogReg.Log(e);
                sign.change_status(data.FileName, Crypto.status.ERROR, e.Message);
                data.outStreams.EraseAllOpen();
                return new ResultDetailed(ResultDetailed.Result.FAIL, e.Message);
            }
            catch (PathTooLongException e)
            {
                // PathTooLongException derives from IOException, so it has to be caught ahead of
                // the generic IOException handler below.
                sign.LogReg.Log(e);
                sign.change_status(data.FileName, Crypto.status.ERROR, Lang.getString("Output file name is too long. It can't be opened."));
                data.outStreams.EraseAllOpen();
                return new ResultDetailed(ResultDetailed.Result.FAIL, Lang.getString("Output file name is too long. It can't be opened."));
            }
            catch (BadPasswordException e)
            {
                sign.LogReg.Log(e);
                sign.change_status(data.FileName, Crypto.status.ERROR, Lang.getString("Invalid PDF password."));
                data.outStreams.EraseAllOpen();
                return new ResultDetailed(ResultDetailed.Result.FAIL, Lang.getString("Invalid PDF password."));
            }
            catch (IOException e)
            {
                sign.LogReg.Log(e);
                String final = "";
                // PDF_RECONSTRUCTION is raised by tryOpenPdf when the reader had to rebuild a
                // damaged file; unsupported encryption is recognised by its message text.
                if (e.Message == "PDF_RECONSTRUCTION")
                {
                    final = Lang.getString("PDF requires a rebuilding process.");
                }
                else if (e.Message.Contains("Unknown encryption type"))
                {
                    final = Lang.getString("Unsupported protection algorithm.");
                }
                else
                {
                    final = Lang.getString("Problem on file access");
                }
                sign.change_status(data.FileName, Crypto.status.ERROR, final);
                data.outStreams.EraseAllOpen();
                return new ResultDetailed(ResultDetailed.Result.FAIL, final);
            }
            catch (ArgumentException e)
            {
                sign.LogReg.Log(e);
                // This message arises when a signing stamper is created on a document that was not
                // opened with its owner password.
                if (e.Message.Equals("PdfReader not opened with owner password"))
                {
                    sign.change_status(data.FileName, status.ERROR, Lang.getString("Protected PDF failure."));
                    data.outStreams.EraseAllOpen();
                    return new ResultDetailed(ResultDetailed.Result.FAIL, Lang.getString("Protected PDF failure."));
                }
                else
                {
                    sign.change_status(data.FileName, status.ERROR, e.Message);
                    data.outStreams.EraseAllOpen();
                    return new ResultDetailed(ResultDetailed.Result.FAIL, e.Message);
                }
            }
            catch (System.Security.Cryptography.CryptographicException e)
            {
                sign.LogReg.Log(e);
                sign.change_status(data.FileName, Crypto.status.ERROR, Lang.getString("Failure accessing to digital certificate. If you are using a SmartCard, ensure it's well connected."));
                data.outStreams.EraseAllOpen();
                return new ResultDetailed(ResultDetailed.Result.FAIL, Lang.getString("Failure accessing to digital certificate. If you are using a SmartCard, ensure it's well connected."));
            }
            catch (Exception e)
            {
                sign.LogReg.Log(e);
                // Some password failures surface only as a plain exception with this message; any
                // other error ends as FAIL with no message text.
                if (e.Message.Equals("Bad user Password"))
                {
                    sign.change_status(data.FileName, status.ERROR, Lang.getString("Invalid PDF password."));
                    data.outStreams.EraseAllOpen();
                    return new ResultDetailed(ResultDetailed.Result.FAIL, Lang.getString("Invalid PDF password."));
                }
                else
                {
                    //Other type
                    sign.change_status(data.FileName, status.ERROR);
                    data.outStreams.EraseAllOpen();
                    return new ResultDetailed(ResultDetailed.Result.FAIL);
                }
            }
            // Reached only after every step above succeeded and all outputs were closed.
            return ResultDetailed.Result.OK;
        }

        /// <summary>
        /// Any error while reading the form fields counts as no match, so the caller falls back to
        /// creating a new field.
        /// </summary>
        private bool IsBlankSignatureField(iTextSharp.text.pdf.PdfReader r, string nombre)
        {
            try
            {
                foreach (string k in r.AcroFields.GetBlankSignatureNames())
                {
                    if (k == nombre)
                        return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Tries in order the passed password, no password, the password remembered from a previous
        /// file, the configured password and finally the ask4PassDel callback, rewinding the stream
        /// before retries. On success reader and stp are set and password holds what worked, or
        /// null for an unprotected file; when nothing works the last recorded failure is rethrown.
        /// </summary>
        private void tryOpenPdf(Stream inputStream, Stream outStream, PdfConfig pdfConfig, string filename, 
            ref iTextSharp.text.pdf.PdfReader reader, ref iTextSharp.text.pdf.PdfStamper stp, ref string password)
        {
            Exception originalException = null;

            if (password != null)
            {
                try
                {
                    // Passwords are encoded as ASCII, so any character outside it becomes '?'.
                    reader = new iTextSharp.text.pdf.PdfReader(inputStream, System.Text.Encoding.ASCII.GetBytes(password));
                    // Append mode keeps the original bytes and adds the signature as an
                    // incremental update, so earlier signatures stay valid; '\0' keeps the PDF
                    // version.
                    stp = iTextSharp.text.pdf.PdfStamper.CreateSignature(reader, outStream, '\0', null, true);
                    return;
                }
                catch (Exception e)
                {
                    originalException = e;
                    inputStream.Seek(0, SeekOrigin.Begin);
                }
            }

            try
            {
                // Only a wrong-password ArgumentException or BadPasswordException moves on to the
                // next candidate; any other exception ends the attempts here.
                reader = new iTextSharp.text.pdf.PdfReader(inputStream);
                stp = iTextSharp.text.pdf.PdfStamper.CreateSignature(reader, outStream, '\0', null, true);
                return;
            }
            catch (ArgumentException e)
            {
                originalException = e;
            }
            catch (BadPasswordException e)
            {
                originalException = e;
            }
            catch (Exception e)
            {
                //Con demasiada frecuencia la lanza alguna excepción inesperado, aparte de las previstas.
                //Se trata de recuperar por el método de reestructurar contenidos, pero se mantiene la excepción
                //Por si fuera posible hacer otra cosa con el contenido original que resultara más facil con ella.
                originalException = e;
                try
                {
                    // If the reader exists and had to be rebuilt, the error is replaced by
                    // PDF_RECONSTRUCTION; if the reader was never created, the inner catch keeps
                    // the original exception.
                    if (reader.IsRebuilt())
                        originalException = new IOException("PDF_RECONSTRUCTION");
                }
                catch (Exception)
                {

                }
                throw originalException;
            }

            // prevpass4PDF holds the password supplied for an earlier file, so a batch sharing one
            // password asks for it only once.
            if (!Utils.isEmpty(pdfConfig.prevpass4PDF))
            {
                try
                {
                    inputStream.Seek(0, SeekOrigin.Begin);
                    reader = new iTextSharp.text.pdf.PdfReader(inputStream, System.Text.Encoding.ASCII.GetBytes(pdfConfig.prevpass4PDF));
                    stp = iTextSharp.text.pdf.PdfStamper.CreateSignature(reader, outStream, '\0', null, true);
                    password = pdfConfig.prevpass4PDF;
                    return;
                }
                catch (Exception e)
                {
                    originalException = e;
                }
            }

            inputStream.Seek(0, SeekOrigin.Begin);
            if (!Utils.isEmpty(pdfConfig.pass4PDF))
            {
                try
                {
                    reader = new iTextSharp.text.pdf.PdfReader(inputStream, System.Text.Encoding.ASCII.GetBytes(pdfConfig.pass4PDF));
                    stp = iTextSharp.text.pdf.PdfStamper.CreateSignature(reader, outStream, '\0', null, true);
                    password = pdfConfig.pass4PDF;
                    return;
                }
                catch (Exception e)
                {
                    originalException = e;
                }
            }

            // The callback receives the file name. If it returns false, the last failure is
            // rethrown. A password it supplies is remembered in prevpass4PDF; if that password is
            // wrong, the open fails with its own exception and the user is not asked again.
            if (pdfConfig.ask4PassDel != null)
            {
                string pass = null;
                inputStream.Seek(0, SeekOrigin.Begin);
                if (pdfConfig.ask4PassDel(out pass, filename))
                {
                    reader = new iTextSharp.text.pdf.PdfReader(inputStream, System.Text.Encoding.ASCII.GetBytes(pass));
                    stp = iTextSharp.text.pdf.PdfStamper.CreateSignature(reader, outStream, '\0', null, true);
                    pdfConfig.prevpass4PDF = pass;
                    password = pass;
                    return;
                }
            }

            if (originalException != null)
            {
                throw originalException;
            }

            throw new Exception();
        }

        /// <summary>
        /// Appends a second incremental update that stores the chain's revocation data in the
        /// document security store and adds a VRI entry for the new signature, keyed by the hex
        /// form of hash. It needs the file closed by the first pass and the password that opened
        /// the source, and it aborts with a SignException when any revocation entry is UNKNOWN.
        /// </summary>
        private void AddLtv(byte[] hash, SignConfig sign, DataToSign data, string password, string outfile)
        {
            SignatureEngine.CheckChainFlags(sign, true, true);

            // The closed output entry is replaced by a read-write stream on the same file, so
            // outStreams still tracks it and can close or erase it.
            data.outStreams.Remove("outfile");
            FileStream outstreamReadWrite = new FileStream(outfile, FileMode.Open, FileAccess.ReadWrite);
            data.outStreams.Add("outfile", outstreamReadWrite);

            // Writing starts at the end of the file so the new revision follows the signed bytes,
            // while the reader parses the same file.
            outstreamReadWrite.Seek(outstreamReadWrite.Length, SeekOrigin.Begin);
            Stream wNextSignatureStream = new OverwriteStream(outstreamReadWrite);
            PdfReader r = new PdfReader(new OverreadStream(outstreamReadWrite), password == null ? null : Encoding.ASCII.GetBytes(password));
            // Append mode leaves the first signature's bytes untouched, so that signature stays
            // valid.
            PdfStamper stp = new PdfStamper(r, wNextSignatureStream, '\0', true);

            PdfStamperImp s = (PdfStamperImp)stp.Writer;

            PdfDictionary catalog = stp.Reader.Catalog;
            PdfDictionary extensions = catalog.GetAsDict(new PdfName("Extensions"));
            PdfDictionary esic = extensions == null ? null : extensions.GetAsDict(new PdfName("ESIC"));
            bool addExtension = true;

            if (esic != null)
            {
                // The ESIC extension is only declared when no ESIC extension with a base version
                // above 1.7, or level 5 or higher, is already present.
                if (new PdfName("1.7").CompareTo(esic.GetAsName(new PdfName("BaseVersion"))) < 0)
                {
                    addExtension = false;
                }
                else
                {
                    if (5 - esic.GetAsNumber(new PdfName("ExtensionLevel")).IntValue <= 0)
                    {
                        addExtension = false;
                    }
                }
            }
            else if (extensions == null)
            {
                extensions = new PdfDictionary();
            }

            if (addExtension)
            {
                PdfDictionary adobe = new PdfDictionary();
                adobe.Put(new PdfName("BaseVersion"), new PdfName("1.7"));
                adobe.Put(new PdfName("ExtensionLevel"), new PdfNumber(5));
                extensions.Put(new PdfName("ESIC"), adobe);
                catalog.Put(new PdfName("Extensions"), extensions);
            }

            PdfArray ocsps = null;
            PdfArray crls = null;
            PdfArray certs = null;
            PdfDictionary vrim = null;

            // Existing CRL, OCSP and Certs arrays are taken over and removed, so new references
            // can be appended and the arrays rewritten as fresh indirect objects; missing pieces
            // start empty.
            PdfDictionary dss = catalog.GetAsDict(new PdfName("DSS"));
            if (dss == null)
            {
                dss = new PdfDictionary();
                vrim = new PdfDictionary();
                crls = new PdfArray();
                ocsps = new PdfArray();
            }
            else
            {
                vrim = dss.GetAsDict(new PdfName("VRI"));
                crls = dss.GetAsArray(new PdfName("CRLs"));
                ocsps = dss.GetAsArray(new PdfName("OCSPs"));
                certs = dss.GetAsArray(new PdfName("Certs"));
                dss.Remove(new PdfName("CRLs"));
                dss.Remove(new PdfName("OCSPs"));
                dss.Remove(new PdfName("Certs"));
            }

            if (certs == null)
            {
                certs = new PdfArray();
            }
            if (vrim == null)
            {
                vrim = new PdfDictionary();
            }
            if (crls == null)
            {
                crls = new PdfArray();
            }
            if (ocsps == null)
            {
                ocsps = new PdfArray();
            }

            // cs and os collect only this signature's entries for its VRI, while crls and ocsps
            // grow the document-wide DSS lists.
            PdfArray cs = new PdfArray();
            PdfArray os = new PdfArray();
            PdfArray vrimKey = new PdfArray();
            PdfDictionary vri = new PdfDictionary();
            PdfStream stream = null;
            foreach (CertificateInfo ci in sign.certConfig.mgr.GetChain())
            {
                foreach (RevocationInfo rti in ci.GetAllList())
                {
                    // LTV needs a definite status for every revocation entry, so one UNKNOWN entry
                    // aborts the whole update.
                    if (rti.state == RevocationInfo._status.UNKNOWN)
                    {
                        throw new SignException(Lang.getString("There is no complete revocation info needed for LTV"));
                    }
                    if (rti is OCSPRevocationInfo)
                    {
                        OCSPRevocationInfo ori = (OCSPRevocationInfo)rti;
                        // Each response is stored once as a Flate-compressed stream and referenced
                        // from both the VRI list and the DSS list.
                        stream = new PdfStream(ori.data.GetEncoded());
                        stream.FlateCompress();
                        PdfIndirectReference iref = s.AddToBody(stream, false).IndirectReference;
                        os.Add(iref);
                        ocsps.Add(iref);
                    }
                    else if (rti is CRLRevocationInfo)
                    {
                        CRLRevocationInfo cri = (CRLRevocationInfo)rti;
                        stream = new PdfStream(cri.data.GetEncoded());
                        stream.FlateCompress();
                        PdfIndirectReference iref = s.AddToBody(stream, false).IndirectReference;
                        // CRLs are handled like OCSP responses: one compressed stream, referenced
                        // from both lists.
                        cs.Add(iref);
                        crls.Add(iref);
                    }
                }
            }

            vri.Put(new PdfName("OCSP"), s.AddToBody(os, false).IndirectReference);
            vri.Put(new PdfName("CRL"), s.AddToBody(cs, false).IndirectReference);

            vrim.Put(new PdfName(Utils.ToHex(hash)), s.AddToBody(vri, false).IndirectReference);

            dss.Put(new PdfName("VRI"), s.AddToBody(vrim, false).IndirectReference);
            dss.Put(new PdfName("CRLs"), s.AddToBody(crls, false).IndirectReference);
            dss.Put(new PdfName("OCSPs"), s.AddToBody(ocsps, false).IndirectReference);
            // Certs is written back only when an earlier DSS already held certificates, since this
            // method adds none.
            if (certs.ArrayList.Count > 0)
            {
                dss.Put(new PdfName("Certs"), s.AddToBody(certs, false).IndirectReference);
            }

            catalog.Put(new PdfName("DSS"), s.AddToBody(dss, false).IndirectReference);
            // In append mode the stamper writes only objects marked as used, so the changed
            // catalog must be marked or the new DSS would be unreachable. MarkUsed is not public
            // in PdfStamperImp, so it is invoked through reflection.
            typeof(PdfStamperImp).GetMethod("MarkUsed", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new Type[] { typeof(PdfObject) }, null).Invoke(s, new object[] { catalog });

            // Closing writes the appended objects and a new cross-reference section at the end of
            // the file.
            stp.Close();
        }

        /// <summary>
        /// Expects at least one value; an empty call throws on values[0].
        /// </summary>
        private int Max(params int[] values)
        {
            int i;
            int max = values[0];
            // Each value is compared with the running maximum, so (4, 10, 0, 7) gives 10.
            for (i = 1; i < values.Length; i++)
            {
                max = Math.Max(values[i], max);
            }
            return max;
        }

        /// <summary>
        /// Handed to CMSSignatureEngine on each signature; it stays null until SetPKCS11 is called.
        /// </summary>
        private PKCS11Control pkcs11Control;

        internal void SetPKCS11(PKCS11Control pkcs11Control)
        {
            this.pkcs11Control = pkcs11Control;
        }
    }
}
