/*
 * Builds a WinForms options dialog whose controls the constructor fills from Principal.signConfig
 * and Principal.firmaConfiguration. Save writes each control back to those objects before calling
 * Principal.Save. The two halves share the control fields and must agree on order. Radio arrays
 * map to enum values by fixed index, the position list's index feeds PdfConfig.getSigPos, and the
 * mode radios' index is cast to modeExpressionValues. A setting added to one half needs its
 * counterpart in the other, or it is shown but never saved.
 */
using System.Windows.Forms;
using Org.Melrotor.MisaTo.API_Firma;
using Org.Melrotor.MisaTo.MelrotorCrypto;

namespace Org.Melrotor.MisaTo.Firma
{
    /// <summary>
    /// The sign plugin's options: the signatures' profiles and timestamps, the PDF signatures,
    /// the checks on the certificates and the output, saved in firma.xml.
    /// </summary>
    public class AdvancedOptions : OptionsDialog
    {
        /// <summary>
        /// Each entry's index is what Save passes to getSigPos and what the stored Position is
        /// selected by, so the order must not change; the text goes through Lang.getString.
        /// </summary>
        private static readonly string[] positions = { "Down Left position", "Down Foot position", "Down Right position", "Up Left position", "Up Head position", "Up Right position" };
        /// <summary>
        /// An entry's index is its modeExpressionValues number. The last entry is the custom mode,
        /// whose expression field Save reads.
        /// </summary>
        private static readonly string[] modes = { "Default Mode", "Direct Mode", "Authenticated Mode", "Folder Mode", "Custom Mode   (consult manual)" };

        /// <summary>
        /// Indexes 0, 1 and 2 stand for BES, C and XL, in both the constructor and Save.
        /// </summary>
        private readonly RadioButton[] cades = new RadioButton[3];
        private readonly CheckBox useTS, cancelIfBadTimeStamp;
        private readonly CheckBox pdfSign, pdfTimestamp, showStamp;
        private readonly RadioButton[] pades = new RadioButton[3];
        private readonly RadioButton lastPage;
        private readonly ComboBox position = new ComboBox();
        private readonly TextBox reason, location, image, password;
        private readonly CheckBox expired, revoked, purpose, noRevocation, onlineChecks, checkOnStart;
        private readonly NumericUpDown timeCache = new NumericUpDown();
        private readonly RadioButton[] mode = new RadioButton[modes.Length];
        private readonly TextBox expression, logPath;
        private readonly CheckBox enableLog;

        public AdvancedOptions() : base("Advanced options")
        {
            SignConfig sc = Principal.signConfig;
            FirmaConfiguration fc = Principal.firmaConfiguration;

            FlowLayoutPanel group = Group(body, "CAdES profiles");
            // BES is checked for every cmstype other than C and XL, so any other stored type shows
            // as BES and is saved as CAdES_BES.
            cades[0] = Radio(group, "Basic Electronic Signatures. \n( Profile -BES; e.g. CMS / CAdES-BES )", sc.cmstype != CMSType.CAdES_C && sc.cmstype != CMSType.CAdES_XL);
            cades[1] = Radio(group, "Electronic Signatures with certificate and revocation refs. \n( Profile -C; e.g. CAdES-C )", sc.cmstype == CMSType.CAdES_C);
            cades[2] = Radio(group, "Electronic Signatures with certificate and revocation values.\n( Profile -XL; e.g. CAdES-XL )", sc.cmstype == CMSType.CAdES_XL);
            useTS = Check(group, "Add TimeStamp to Electronic Signatures.", sc.timeStampConfig.useTS);
            cancelIfBadTimeStamp = Check(group, "Cancel signature process if required TimeStamp is not available.", sc.timeStampConfig.cancelIfBadTimeStamp);

            group = Group(body, "PDF Options");
            pdfSign = Check(group, "Auto-detect PDF and perform embeded PDF Signatures.", fc.usePDF_Sign_ByDefault);
            pdfTimestamp = Check(group, "Auto-detect PDF and perform embedded PDF TimeStamps.", fc.usePDF_TS_ByDefault);
            FlowLayoutPanel profiles = Group(group, "PAdES profiles");
            // When Type is none of the three, no radio is checked and Save stores PADES.
            pades[0] = Radio(profiles, "Basic PDF Signature. (PAdES-CMS / PAdES-BES)", sc.pdfConfig.Type == PdfConfig.PAdESType.PADES);
            pades[1] = Radio(profiles, "PDF Embedded Signatures in PAdES-BES mode.", sc.pdfConfig.Type == PdfConfig.PAdESType.CADES);
            pades[2] = Radio(profiles, "PDF Signatures with certificate and revocation values. ( PAdES-XL )", sc.pdfConfig.Type == PdfConfig.PAdESType.LTV);
            showStamp = Check(group, "PDF Visible Signature", sc.pdfConfig.showStampSign);
            FlowLayoutPanel page = Group(group, "Select Document Page for visible stamp");
            // The first-page radio needs no field: Save stores FIRST whenever lastPage is
            // unchecked.
            Radio(page, "First Page of PDF", sc.pdfConfig.Page != PdfConfig.sigPage.Position.LAST);
            lastPage = Radio(page, "Last Page of PDF", sc.pdfConfig.Page == PdfConfig.sigPage.Position.LAST);
            position.Name = "Position";
            position.DropDownStyle = ComboBoxStyle.DropDownList;
            position.Width = 300;
            foreach (string p in positions)
                position.Items.Add(Lang.getString(p));
            // The placement drawn by hand (ADVANCED) is kept until another position is chosen.
            if ((int)sc.pdfConfig.Position < positions.Length)
                position.SelectedIndex = (int)sc.pdfConfig.Position;
            group.Controls.Add(position);
            reason = Field(group, "Insert PDF Reason :", sc.pdfConfig.reason);
            location = Field(group, "Insert Localization/Region for PDF :", sc.pdfConfig.location);
            image = Field(group, "Image for background of PDF visible Stamp:", sc.pdfConfig.imagePath);
            password = Field(group, "Default password for opening protected PDF files:", sc.pdfConfig.pass4PDF);
            // The default PDF password is masked while typed.
            password.UseSystemPasswordChar = true;

            group = Group(body, "Set up the restrictions and requirements for the electronic certificates:");
            expired = Check(group, "Only use Not Expired certificates", sc.certConfig.cancelIfCertExpired);
            revoked = Check(group, "Only use Not Revoked certificates", sc.certConfig.cancelIfCertRevoked);
            purpose = Check(group, "Only use Certificates with Digital Signature purpose", sc.certConfig.cancelIfBadPurpose);
            noRevocation = Check(group, "Selected cert has not revocation source available. Revoked status can not be stablished.", sc.certConfig.cancelIfNoRevocation);
            onlineChecks = Check(group, "Check Online Revocation Status for selected Certificates", fc.onlineChecksOnCertSel);
            checkOnStart = Check(group, "Check Online Status of the certificate when MisaTo starts", fc.checkOnStart);
            Note(group, "Set the validity period for the revocation cache: ");
            timeCache.Name = "timeCache";
            // Maximum is set before Value because NumericUpDown throws when Value falls outside
            // the Minimum to Maximum range. A stored timeCache above 99999 or below 0 throws here.
            timeCache.Maximum = 99999;
            timeCache.Value = fc.timeCache;
            group.Controls.Add(timeCache);

            group = Group(body, "Output Options");
            FlowLayoutPanel modeGroup = Group(group, "Output Mode");
            for (int i = 0; i < modes.Length; i++)
                mode[i] = Radio(modeGroup, modes[i], (int)sc.genericConfig.modoDeSalida.modeExpression == i);
            // The field always shows the stored CUSTOM expression, whatever the current mode.
            expression = Field(modeGroup, null, sc.genericConfig.modoDeSalida.getExpression(ModoDeSalida.modeExpressionValues.CUSTOM));
            expression.Name = "expression";
            enableLog = Check(group, "Enable Signatures Log into configured file path", sc.genericConfig.enableLogFirma);
            logPath = Field(group, "Signatures Log Path configuration :", sc.genericConfig.PathRegistroSalida);
        }

        protected override void Save()
        {
            SignConfig sc = Principal.signConfig;
            FirmaConfiguration fc = Principal.firmaConfiguration;
            // XL is tested before C; with neither checked, the type is CAdES_BES.
            sc.cmstype = cades[2].Checked ? CMSType.CAdES_XL : cades[1].Checked ? CMSType.CAdES_C : CMSType.CAdES_BES;
            sc.timeStampConfig.useTS = useTS.Checked;
            sc.timeStampConfig.cancelIfBadTimeStamp = cancelIfBadTimeStamp.Checked;
            fc.usePDF_Sign_ByDefault = pdfSign.Checked;
            fc.usePDF_TS_ByDefault = pdfTimestamp.Checked;
            sc.pdfConfig.Type = pades[2].Checked ? PdfConfig.PAdESType.LTV : pades[1].Checked ? PdfConfig.PAdESType.CADES : PdfConfig.PAdESType.PADES;
            sc.pdfConfig.showStampSign = showStamp.Checked;
            sc.pdfConfig.Page = lastPage.Checked ? PdfConfig.sigPage.Position.LAST : PdfConfig.sigPage.Position.FIRST;
            // With SelectedIndex -1 the stored Position is not touched; any index from 0 to 5 goes
            // through getSigPos.
            if (position.SelectedIndex >= 0)
                sc.pdfConfig.Position = PdfConfig.getSigPos(position.SelectedIndex);
            sc.pdfConfig.reason = reason.Text;
            sc.pdfConfig.location = location.Text;
            sc.pdfConfig.imagePath = image.Text;
            sc.pdfConfig.pass4PDF = password.Text;
            sc.certConfig.cancelIfCertExpired = expired.Checked;
            sc.certConfig.cancelIfCertRevoked = revoked.Checked;
            sc.certConfig.cancelIfBadPurpose = purpose.Checked;
            sc.certConfig.cancelIfNoRevocation = noRevocation.Checked;
            fc.onlineChecksOnCertSel = onlineChecks.Checked;
            fc.checkOnStart = checkOnStart.Checked;
            fc.timeCache = (int)timeCache.Value;
            // The checked radio's index is cast straight to modeExpressionValues; for example,
            // Folder Mode at index 3 becomes value 3. With none checked, the stored mode stays.
            for (int i = 0; i < modes.Length; i++)
                if (mode[i].Checked)
                    sc.genericConfig.modoDeSalida.modeExpression = (ModoDeSalida.modeExpressionValues)i;
            // The expression is saved only when Custom Mode is checked; otherwise the stored one
            // keeps its value.
            if (mode[modes.Length - 1].Checked)
                sc.genericConfig.modoDeSalida.expression = expression.Text;
            sc.genericConfig.enableLogFirma = enableLog.Checked;
            sc.genericConfig.PathRegistroSalida = logPath.Text;
            // Principal.Save runs after every field is assigned, so it sees the full set of
            // changes.
            Principal.Save();
        }
    }
}
