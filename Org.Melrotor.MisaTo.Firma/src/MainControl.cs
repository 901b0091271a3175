/*
 * Builds the plugin's screen and Options menu, and signs or timestamps the listed files. The files
 * are FileData objects in an ArrayList bound to the grid. While the running flag is set, list
 * edits and a second start are refused. StartAction prepares a SignConfig with the certificate,
 * TSA and callbacks, then hands it to TratamientoBack, which runs ProcessAll and then Finished.
 * The worker thread reports each file's state through NotifyStatus, which moves the grid update
 * onto the screen's thread. PIN and PDF password prompts are also invoked on the screen's thread,
 * and the worker waits for the answer.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Org.Melrotor.MisaTo.API_Firma;
using Org.Melrotor.MisaTo.API_Firma.Crypto;
using Org.Melrotor.MisaTo.MelrotorCrypto;
using Org.Melrotor.MisaTo.MelrotorCrypto.Revocation;

namespace Org.Melrotor.MisaTo.Firma
{
    /// <summary>
    /// The plugin's screen (panelWork) and menu (menuStrip1), shown by the host: the list of
    /// files and the action, Sign or Timestamp, that beforeShow chooses.
    /// </summary>
    public class MainControl : Form
    {
        public Panel panelWork = new Panel();
        public MenuStrip menuStrip1 = new MenuStrip();
        internal DataGridViewWithBars grid = new DataGridViewWithBars();
        internal Button btAction = new Button();
        internal Label lbCert = new Label();
        private ToolStripMenuItem miTsaChoice;
        private readonly Form owner;
        private readonly Utils utils = new Utils();
        /// <summary>
        /// The grid's data source. It is changed only through Rebind and only while no run is
        /// going.
        /// </summary>
        private ArrayList files = new ArrayList();
        /// <summary>
        /// Set by StartAction and cleared in Finished. isLocked reports it to the host.
        /// </summary>
        private bool running;
        private bool timestampMode;
        /// <summary>
        /// Limits the automatic certificate prompt in beforeShow to once for this control.
        /// </summary>
        private bool checkedOnStart;
        /// <summary>
        /// The PKCS11Control whose askPin has already been wrapped, so a new wrapper is added only
        /// when the control object changes, not on every run.
        /// </summary>
        private PKCS11_proxy.PKCS11Control pinControl;

        public MainControl(Form reference)
        {
            owner = reference;
            utils.main = this;

            Button btAdd = MakeButton("        select files", delegate { SelectFiles(); });
            Button btRemove = MakeButton("       remove item", delegate { RemoveSelected(); });
            // Empties the whole file list, not just the grid's selection, unless a run is going.
            Button btClear = MakeButton("      clear selection", delegate { if (!running) { files.Clear(); Rebind(); } });
            Button btOutput = MakeButton("       output folder", delegate { SelectOutputFolder(); });
            btAction.Text = "Sign";
            btAction.Width = 160;
            btAction.Height = 32;
            btAction.Font = new Font(btAction.Font, FontStyle.Bold);
            btAction.Click += delegate { StartAction(); };

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.AutoSize = true;
            buttons.Controls.AddRange(new Control[] { btAdd, btRemove, btClear, btOutput, btAction });

            lbCert.Dock = DockStyle.Top;
            lbCert.Height = 24;
            Button btCert = MakeButton("Select a certificate to sign", delegate { ChooseCertificate(); });
            btCert.Dock = DockStyle.Top;

            grid.Dock = DockStyle.Fill;
            grid.AutoGenerateColumns = false;
            grid.AllowUserToAddRows = false;
            grid.ReadOnly = true;
            grid.RowHeadersVisible = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // AutoGenerateColumns is off, so only these three columns show, each bound to the
            // FileData property named in DataPropertyName.
            grid.Columns.Add(new DataGridViewTextBoxColumn() { HeaderText = "File name", DataPropertyName = "Nombre", Width = 300 });
            grid.Columns.Add(new DataGridViewTextBoxColumn() { HeaderText = "Status", DataPropertyName = "Estado", AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill });
            grid.Columns.Add(new DataGridViewImageColumn() { HeaderText = "Result", DataPropertyName = "Resultado", Width = 60 });

            panelWork.Controls.Add(grid);
            panelWork.Controls.Add(lbCert);
            panelWork.Controls.Add(btCert);
            panelWork.Controls.Add(buttons);

            ToolStripMenuItem options = new ToolStripMenuItem("Options");
            options.DropDownItems.Add(new ToolStripMenuItem("Timestamp server list", null, delegate { EditTSAList(); }));
            options.DropDownItems.Add(new ToolStripMenuItem("Advanced options", null, delegate
            {
                using (AdvancedOptions dialog = new AdvancedOptions())
                    dialog.ShowDialog(owner);
            }));
            miTsaChoice = new ToolStripMenuItem("Select a TimeStamp Server (TSA):");
            options.DropDownItems.Add(miTsaChoice);
            // The TSA submenu is rebuilt each time Options opens, so it shows list edits and the
            // current check mark.
            options.DropDown.Opening += delegate { FillTsaChoice(); };
            menuStrip1.Items.Add(options);

            Controls.Add(panelWork);
            Controls.Add(menuStrip1);
            Lang.changeFormLang(this);
        }

        private static Button MakeButton(string text, EventHandler click)
        {
            Button b = new Button();
            b.Text = text;
            b.AutoSize = true;
            b.Height = 32;
            b.Click += click;
            return b;
        }

        /// <summary>
        /// Called by the host before it shows the screen: "sign" or "timestamp".
        /// </summary>
        public void beforeShow(string pluginName)
        {
            // Any name other than "timestamp" selects signing.
            timestampMode = pluginName == "timestamp";
            btAction.Text = Lang.getString(timestampMode ? "Timestamp" : "Sign");
            UpdateCertLabel();
            // Asks for a certificate only when the configuration wants a check on start, none is
            // chosen yet, and this control has not asked before.
            if (!checkedOnStart && Principal.firmaConfiguration != null && Principal.firmaConfiguration.checkOnStart && Principal.manageCert == null)
            {
                checkedOnStart = true;
                ChooseCertificate();
            }
        }

        public bool isLocked()
        {
            return running;
        }

        private void UpdateCertLabel()
        {
            lbCert.Text = Principal.manageCert == null ? "" : Lang.getString("Signature") + ": " + utils.getCertName();
            // The host callback gets the mode title and the certificate name, or null when no
            // certificate is chosen.
            if (PluginConnect.funcionLabel != null)
                PluginConnect.funcionLabel(Lang.getString(timestampMode ? "TIMESTAMP" : "SIGN"), Principal.manageCert == null ? null : utils.getCertName());
        }

        private void Rebind()
        {
            // An ArrayList raises no change events, and assigning the same list again would not
            // rebind, so clearing first makes the grid re-read the list.
            grid.DataSource = null;
            grid.DataSource = files;
        }

        internal void AddFiles(string[] paths)
        {
            foreach (string path in paths)
            {
                if (FileData.Exists(files, path))
                    continue;
                FileData fd = new FileData();
                fd.IO.fileIn = path;
                fd.IO.inputFolder = Path.GetDirectoryName(path);
                fd.IO.name = Path.GetFileName(path);
                fd.Nombre = fd.IO.name;
                fd.parent_grid = grid;
                fd.change_status(status.None);
                files.Add(fd);
            }
            // Rebinds once after the whole batch, not once for each file.
            Rebind();
        }

        private void SelectFiles()
        {
            if (running)
                return;
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Multiselect = true;
                dialog.Title = Lang.getString("Select one or more files to sign");
                if (!Utils.isEmpty(Principal.firmaConfiguration.lastDirectorySelectFiles))
                    dialog.InitialDirectory = Principal.firmaConfiguration.lastDirectorySelectFiles;
                if (dialog.ShowDialog(owner) != DialogResult.OK)
                    return;
                // Only the first file's folder is stored; the files picked in one dialog share
                // that folder.
                Principal.firmaConfiguration.lastDirectorySelectFiles = Path.GetDirectoryName(dialog.FileNames[0]);
                Principal.Save();
                AddFiles(dialog.FileNames);
            }
        }

        private void RemoveSelected()
        {
            if (running)
                return;
            // Rows are matched to list entries through DataBoundItem. The grid does not see the
            // removals until Rebind.
            foreach (DataGridViewRow row in grid.SelectedRows)
                files.Remove(row.DataBoundItem);
            Rebind();
        }

        private void SelectOutputFolder()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = Principal.signConfig.genericConfig.PathCarpetaSalida;
                if (dialog.ShowDialog(owner) != DialogResult.OK)
                    return;
                Principal.signConfig.genericConfig.PathCarpetaSalida = dialog.SelectedPath;
                Principal.Save();
            }
        }

        private void ChooseCertificate()
        {
            // A null result leaves the previous certificate in place, and the label is refreshed
            // either way.
            ManageCert chosen = utils.preLoadCert(Principal.firmaConfiguration, owner, Principal.firmaConfiguration.onlineChecksOnCertSel);
            if (chosen != null)
            {
                Principal.manageCert = chosen;
                Principal.Save();
            }
            UpdateCertLabel();
        }

        private void EditTSAList()
        {
            using (ListaTSA lista = new ListaTSA(Principal.firmaConfiguration.TSAServers))
            {
                if (lista.ShowDialog(owner) != DialogResult.OK)
                    return;
                TSAServerData.GrupoServidores old = Principal.firmaConfiguration.TSAServers;
                TSAServerData.GrupoServidores updated = new TSAServerData.GrupoServidores(new System.Collections.Generic.List<TSAServerData>(lista.getConfiguredList().Values));
                // The chosen server is copied from the old group before Fix runs on the new one.
                updated.setStablishedTSA(old.getStablishedTSA());
                updated.Fix();
                Principal.firmaConfiguration.TSAServers = updated;
                Principal.Save();
            }
        }

        private void FillTsaChoice()
        {
            miTsaChoice.DropDownItems.Clear();
            TSAServerData.GrupoServidores group = Principal.firmaConfiguration.TSAServers;
            TSAServerData chosen = group.getStablishedTSA();
            foreach (TSAServerData tsa in group.getListaServidores(true).Values)
            {
                // A per-iteration copy, so each menu item's delegate captures its own server
                // rather than the shared loop variable.
                TSAServerData target = tsa;
                ToolStripMenuItem item = new ToolStripMenuItem(tsa.Nombre, null, delegate { group.setStablishedTSA(target); Principal.Save(); });
                // Servers are matched by uniq rather than by reference.
                item.Checked = chosen != null && chosen.uniq == tsa.uniq;
                miTsaChoice.DropDownItems.Add(item);
            }
        }

        /// <summary>
        /// Signs or timestamps every file of the list in the background. Signing first needs a
        /// certificate that passes the checks certConfig asks for.
        /// </summary>
        private void StartAction()
        {
            if (running || files.Count == 0)
                return;
            // The run works on the result of Clone. The certificate, TSA and callbacks below are
            // set there.
            SignConfig sc = Principal.signConfig.Clone();
            if (!timestampMode)
            {
                // When no certificate is chosen yet, the user is asked once; if there is still
                // none, the run does not start.
                if (Principal.manageCert == null)
                    ChooseCertificate();
                if (Principal.manageCert == null)
                    return;
                StoreManager store = new StoreManager(Principal.pkcs11Control);
                store.mgr = Principal.manageCert;
                store.extraStore = Principal.globalCertStores;
                store.LogReg = new LogReg(PluginConnect.Log);
                CertWait wait = new CertWait(Lang.getString("Checking revocation"), Properties.Resources.comprobandoelestadodelfiche);
                // Hides the wait window before the check shows a message, so the window does not
                // cover it.
                store.beforeMessage = delegate { wait.Hide(); };
                wait.Show(owner);
                StoreManager.SelResult checkResult = utils.SelCertificate(store, true, owner, sc, Principal.firmaConfiguration);
                wait.Close();
                // Any result other than selectionok, whether a failed check or a cancel, stops the
                // run.
                if (checkResult != StoreManager.SelResult.selectionok)
                    return;
                sc.certConfig.mgr = Principal.manageCert;
            }
            // The TSA settings are copied in both modes, but only when a server is chosen.
            TSAServerData tsa = Principal.firmaConfiguration.TSAServers.getStablishedTSA();
            if (tsa != null)
            {
                sc.timeStampConfig.tsaURL = tsa.URL;
                sc.timeStampConfig.tsaUser = tsa.user;
                sc.timeStampConfig.tsaPassword = tsa.password;
                sc.timeStampConfig.nonce = tsa.nonce;
                sc.timeStampConfig.certReq = tsa.certReq;
                sc.timeStampConfig.policy = tsa.policy;
            }
            if (Principal.pkcs11Control != null && Principal.pkcs11Control != pinControl)
            {
                // The PIN is asked on the screen's thread while the files are signed in the
                // background.
                pinControl = Principal.pkcs11Control;
                PKCS11_proxy.PKCS11Control.PinRequest ask = pinControl.askPin;
                // This wrapper runs on the worker thread. Invoke blocks it until the user answers
                // on the screen's thread. An out parameter cannot be used inside an anonymous
                // method, so the answer passes through the local variable given.
                pinControl.askPin = delegate(string token, out string pin)
                {
                    string given = null;
                    bool ok = false;
                    panelWork.Invoke(new MethodInvoker(delegate { ok = ask(token, out given); }));
                    pin = given;
                    return ok;
                };
            }
            sc.LogReg = new LogReg(PluginConnect.Log);
            sc.notifyStatus = NotifyStatus;
            sc.pdfConfig.ask4PassDel = AskPassword;
            // In timestamp mode there is no certificate, so null is passed.
            sc.genericConfig.modoDeSalida.initializeTrans(timestampMode ? null : Principal.manageCert.GetCertificate());
            // Every row is reset to None before the run starts.
            foreach (FileData fd in files)
                fd.change_status(status.None);
            running = true;
            new TratamientoBack(ProcessAll, Finished, sc).Start();
        }

        private void NotifyStatus(string path, API_Firma.Crypto.status st, string errorDetail)
        {
            // Finds the file by exact match on fileIn; the last match wins. A path not in the list
            // is ignored.
            int index = -1;
            for (int i = 0; i < files.Count; i++)
                if (((FileData)files[i]).IO.fileIn == path)
                    index = i;
            if (index < 0)
                return;
            FileData fd = (FileData)files[index];
            // FINISHED becomes Ok, ERROR becomes Error, SIGNING becomes Signing, PROCESSING
            // becomes Processing, and any other state becomes None.
            status mapped = st == API_Firma.Crypto.status.FINISHED ? status.Ok : st == API_Firma.Crypto.status.ERROR ? status.Error
                : st == API_Firma.Crypto.status.SIGNING ? status.Signing : st == API_Firma.Crypto.status.PROCESSING ? status.Processing : status.None;
            // BeginInvoke does not wait, so the worker goes on while the screen's thread updates
            // the row.
            panelWork.BeginInvoke(new MethodInvoker(delegate { fd.change_status(mapped, errorDetail); }));
        }

        private bool AskPassword(out string pass, string filename)
        {
            string answer = null;
            bool ok = false;
            // Invoke blocks the worker until the password dialog on the screen's thread closes.
            panelWork.Invoke(new MethodInvoker(delegate { ok = PKCS11_proxy.PKCS11Control.AskSecret(owner, filename, Lang.getString("Please. Type the password of PDF file:\n"), out answer); }));
            pass = answer;
            return ok;
        }

        private object ProcessAll(object param)
        {
            SignConfig sc = (SignConfig)param;
            // Iterates over a copy of the list taken when the run starts.
            foreach (FileData fd in (ArrayList)files.Clone())
            {
                ResultDetailed result;
                try
                {
                    result = ProcessFile(sc, fd);
                }
                catch (Exception e)
                {
                    sc.LogReg.Log(e);
                    result = new ResultDetailed(ResultDetailed.Result.FAIL, e.Message);
                    NotifyStatus(fd.IO.fileIn, API_Firma.Crypto.status.ERROR, e.Message);
                }
                if (sc.genericConfig.enableLogFirma)
                    WriteSignLog(sc, fd, result);
            }
            return null;
        }

        /// <summary>
        /// A PDF gets a PDF signature (or document timestamp) when the configuration says so;
        /// any other file a detached .p7b (or .tsr).
        /// </summary>
        private ResultDetailed ProcessFile(SignConfig sc, FileData fd)
        {
            // The extension test ignores case, so "A.PDF" counts as a PDF.
            bool pdf = fd.IO.fileIn.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase);
            FirmaConfiguration fc = Principal.firmaConfiguration;
            ModoDeSalida modo = sc.genericConfig.modoDeSalida;
            modo.initializeSign(timestampMode ? null : Principal.manageCert.GetCertificate());
            DataToSign data = new DataToSign(fd.IO.fileIn);
            if (timestampMode)
            {
                modo.type = ModoDeSalida.SignType.TST;
                // For example, a PDF with usePDF_TS_ByDefault on gets a PDF document timestamp; a
                // .docx, or a PDF with the option off, gets a detached timestamp.
                sc.signatureType = pdf && fc.usePDF_TS_ByDefault ? SignatureType.PDFTimeStamp : SignatureType.TimeStampDetached;
                // fileOut is set before the engine runs, so the log line holds it even when
                // signing fails.
                fd.IO.fileOut = modo.getPathFirma(fd.IO.fileIn, sc);
                if (sc.signatureType == SignatureType.PDFTimeStamp)
                    return new PDFSignatureEngine().DoTimestampToFile(sc, data);
                return new TimeStampEngine().DoSignatureToFile(sc, data);
            }
            bool pdfSignature = pdf && fc.usePDF_Sign_ByDefault;
            modo.type = pdfSignature ? ModoDeSalida.SignType.PDF : ModoDeSalida.SignType.PKCS7;
            sc.signatureType = pdfSignature ? SignatureType.PDFSignature : SignatureType.CmsDetached;
            fd.IO.fileOut = modo.getPathFirma(fd.IO.fileIn, sc);
            if (pdfSignature)
                return new PDFSignatureEngine().DoSignatureToFile(sc, data);
            CMSSignatureEngine cms = new CMSSignatureEngine();
            // The CMS engine is the only one given the PKCS#11 control here.
            cms.SetPKCS11(Principal.pkcs11Control);
            return cms.DoSignatureToFile(sc, data);
        }

        /// <summary>
        /// One line a file: date;operation;file;output;result;signer.
        /// </summary>
        private void WriteSignLog(SignConfig sc, FileData fd, ResultDetailed result)
        {
            try
            {
                string path = sc.genericConfig.PathRegistroSalida;
                // The log's folder is created on each call, before the append.
                CryptoUtils.createRecursiveFolder(Path.GetDirectoryName(path));
                string signer = timestampMode ? "" : Principal.manageCert.GetCertificateBC().SubjectDN.ToString();
                string line = string.Join(";", new string[] { DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), timestampMode ? "timestamp" : "sign",
                    fd.IO.fileIn, fd.IO.fileOut, result.result == ResultDetailed.Result.OK ? "OK" : "ERROR " + result.info, signer });
                // Line breaks, for example in an error message, become spaces, so each file stays
                // on one log line.
                File.AppendAllText(path, line.Replace("\r", " ").Replace("\n", " ") + Environment.NewLine);
            }
            catch (Exception e)
            {
                // A failed log write is only logged and does not change the file's result.
                sc.LogReg.Log(e);
            }
        }

        private void Finished(object result)
        {
            running = false;
            // Repaints the grid once the run ends, after the per-row updates made during the run.
            grid.Refresh();
            Principal.Save();
        }
    }
}
