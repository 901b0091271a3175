/*
 * Adapts the signing module to the host's plugin contract. The host gets an instance from
 * getInstance, calls initializePlugin with its form, and then asks for the work panel, menu and
 * launcher buttons. Those all come from one MainControl, which is built lazily on first use and
 * shared statically across instances. Host settings arrive through setProperty as named values,
 * most of them stored in static fields of Principal. getProperty hands back delegates for actions
 * the host calls, such as config upgrade, migration and the extra timestamp button. Button artwork
 * starts from embedded resources chosen by culture and can be swapped for image files once the
 * main path is known.
 */
using Org.Melrotor.MisaTo.PluginBase;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using System.Reflection;
using System.Threading;
using Org.Melrotor.MisaTo.MelrotorCrypto;
using Org.Melrotor.MisaTo.PKCS11_proxy;
using Org.Melrotor.MisaTo.PluginBase.Delegates;

namespace Org.Melrotor.MisaTo.Firma
{
    public class PluginConnect : PluginBase.PluginConnect
    {
        /// <summary>
        /// Callback supplied by the host through "updateLabel". Being static, it is one value
        /// shared by every instance and stays null until set.
        /// </summary>
        public static Proc<string, string> funcionLabel = null;

        /// <summary>
        /// Static, so every PluginConnect returned by getInstance shares one MainControl.
        /// </summary>
        static MainControl singleForm;
        Form reference;

        private MainControl getForm()
        {
            // The form is built with whatever reference holds at the first call. If
            // initializePlugin has not run yet, the form receives null.
            if (singleForm == null)
            {
                singleForm = new MainControl(reference);
            }
            return singleForm;
        }

        public static PluginBase.PluginConnect getInstance()
        {
            return new PluginConnect();
        }

        MyButton mbutSign;
        MyButton mbutTs;

        /// <summary>
        /// reference must be a Form, or the cast throws. The ResourceManager is created only while
        /// Principal.resmgr is still null, so an existing one is kept.
        /// </summary>
        public override void initializePlugin(Control reference)
        {
            this.reference = (Form)reference;
            if (Principal.resmgr == null)
            {
                Principal.resmgr = new ResourceManager("Org.Melrotor.MisaTo.Firma.Resources.info", Assembly.GetExecutingAssembly());
            }
        }

        public override Control getMainForm(Form f)
        {
            MainControl m = getForm();
            return m.panelWork;
        }

        public override PluginBase.PluginConnect.ButtonInfo getButton()
        {
            PluginBase.PluginConnect.ButtonInfo boton = new PluginBase.PluginConnect.ButtonInfo();
            MyButton b = new MyButton();
            // Cultures whose language is "es" get the Spanish artwork and all others get the
            // English set. The second and third images are the same.
            if (Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName.Equals("es"))
            {
                b.BackgroundImage = Properties.Resources.firmar3;
                b.BackgroundImage2 = Properties.Resources.firmar2;
                b.BackgroundImage3 = Properties.Resources.firmar2;
                b.BackgroundImage4 = Properties.Resources.firmar1;
            }
            else
            {
                b.BackgroundImage = Properties.Resources.sign3;
                b.BackgroundImage2 = Properties.Resources.sign2;
                b.BackgroundImage3 = Properties.Resources.sign2;
                b.BackgroundImage4 = Properties.Resources.sign1;
            }
            // Kept so tryLoadButton can later replace these images with files from the main path.
            mbutSign = b;
            boton.button = b;
            boton.button.Size = new System.Drawing.Size(199, 50);
            boton.button.Text = getPluginName();
            // Compare with the 1.25 given to the timestamp button in getExtraButtons.
            boton.priority = 1;
            return boton;
        }
        public override Control getMenu()
        {
            MainControl m = getForm();
            return m.menuStrip1;
        }
        public override string getTitle()
        {
            return Lang.getString("SIGN");
        }
        public override string getPluginName()
        {
            return "sign";
        }
        private delegate void migrateV1del(string property, object data);

        /// <summary>
        /// Maps a property name to a delegate the host calls later. "beforeShow" and "isLocked"
        /// create the shared form if needed, and unknown names give null.
        /// </summary>
        public override Object getProperty(string propertyName)
        {
            switch (propertyName)
            {
                case "migrateV1":
                    return new migrateV1del(migrateV1);
                case "upgradeConfig":
                    return new Proc(upgradeConfig);
                case "beforeShow":
                    MainControl f1 = getForm();
                    return new Proc<string>(f1.beforeShow);
                case "isLocked":
                    MainControl f2 = getForm();
                    return new PluginBase.Delegates.Func<bool>(f2.isLocked);
                case "getExtraButtons":
                    return new PluginBase.Delegates.Func<List<ButtonInfo>>(getExtraButtons);
                case "getAltTitle":
                    return new PluginBase.Delegates.Func<string, string>(getAltTitle);


            }
            return null;
        }

        /// <summary>
        /// Returns the localized title for the two launcher names this plugin knows. Any other name
        /// gives null.
        /// </summary>
        public String getAltTitle(string plugname)
        {
            if (plugname == "sign")
            {
                return Lang.getString("SIGN");
            }
            if (plugname == "timestamp")
            {
                return Lang.getString("TIMESTAMP");
            }
            return null;
        }

        public List<ButtonInfo> getExtraButtons()
        {
            PluginBase.PluginConnect.ButtonInfo boton = new PluginBase.PluginConnect.ButtonInfo();
            MyButton b = new MyButton();
            if (Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName.Equals("es"))
            {
                b.BackgroundImage = Properties.Resources.sello3;
                b.BackgroundImage2 = Properties.Resources.sello2;
                b.BackgroundImage3 = Properties.Resources.sello2;
                b.BackgroundImage4 = Properties.Resources.sello1;
            }
            else
            {
                b.BackgroundImage = Properties.Resources.stamp3;
                b.BackgroundImage2 = Properties.Resources.stamp2;
                b.BackgroundImage3 = Properties.Resources.stamp2;
                b.BackgroundImage4 = Properties.Resources.stamp1;
            }
            mbutTs = b;
            boton.button = b;
            boton.button.Size = new System.Drawing.Size(199, 50);
            boton.button.Text = "timestamp";
            boton.priority = 1.25;
            // This is the name getAltTitle recognizes for the TIMESTAMP title.
            boton.pluginName = "timestamp";
            return new List<ButtonInfo>() { boton };
        }

        /// <summary>
        /// Stores host-supplied values by name and ignores unknown names. Apart from "setDirConfig"
        /// and "setLang", a value of the wrong type makes the cast throw.
        /// </summary>
        public override void setProperty(string propertyName, Object value)
        {
            switch (propertyName)
            {
                case "setPKCS11":
                    Principal.pkcs11Control = (PKCS11Control)value;
                    Principal.UpPkcs11();
                    return;
                case "updateLabel":
                    funcionLabel = (Proc<string, string>)value;
                    return;
                case "setGlobalStores":
                    Principal.globalCertStores = (GlobalCertStores)value;
                    return;
                case "setDirConfig":
                    // Non-string values, including null, are dropped and the previous setting is
                    // kept.
                    if (value is string)
                    {
                        Principal.setDirConfig = (string)value;
                    }
                    return;
                case "setVersion":
                    Principal.xsVersion = (string)value;
                    return;
                case "setLang":
                    // Any exception, whether from a wrong value type or from Lang.setLang, is
                    // swallowed here.
                    try
                    {
                        Lang.setLang((Language)value);
                    } catch { }
                    return;
                case "setMainPath":
                    Principal.mainPath = (string)value;
                    // This only replaces artwork on buttons that already exist. If setMainPath
                    // arrives before getButton and getExtraButtons, the embedded images remain.
                    tryLoadButton();
                    return;
                case "setGlobalConfigPath":
                    Principal.globalConfigPath = (string)value;
                    return;
            }
        }

        /// <summary>
        /// Loads artwork from mainPath/img/&lt;uiCulture&gt;. For example, mainPath C:\App with
        /// culture es-ES reads C:\App\img\es-ES\sign.png, sign_foc.png and sign_sel.png, and the
        /// timestamp files in the same way.
        /// </summary>
        private void tryLoadButton()
        {
            if (mbutSign == null)
            {
                return;
            }

            try
            {
                string trozo_path = System.IO.Path.Combine(Principal.mainPath, "img", Lang.getLang().uiCulture);

                System.Drawing.Bitmap firm = null;

                // Images are assigned one at a time, so if a later file is missing the earlier
                // ones stay applied and the rest keep their resource images. Any exception is
                // swallowed.
                firm = (System.Drawing.Bitmap)System.Drawing.Image.FromFile(System.IO.Path.Combine(trozo_path, "sign.png"));
                mbutSign.BackgroundImage = firm;

                firm = (System.Drawing.Bitmap)System.Drawing.Image.FromFile(System.IO.Path.Combine(trozo_path, "sign_foc.png"));
                mbutSign.BackgroundImage2 = firm;
                mbutSign.BackgroundImage3 = firm;

                firm = (System.Drawing.Bitmap)System.Drawing.Image.FromFile(System.IO.Path.Combine(trozo_path, "sign_sel.png"));
                mbutSign.BackgroundImage4 = firm;
            }
            catch
            {
                // Ignore
            }

            // The timestamp button is handled in its own try block, so a failure on the sign
            // images does not stop these from loading.
            if (mbutTs == null)
            {
                return;
            }

            try
            {
                string trozo_path = System.IO.Path.Combine(Principal.mainPath, "img", Lang.getLang().uiCulture);

                System.Drawing.Bitmap firm = null;

                firm = (System.Drawing.Bitmap)System.Drawing.Image.FromFile(System.IO.Path.Combine(trozo_path, "timestamp.png"));
                mbutTs.BackgroundImage = firm;

                firm = (System.Drawing.Bitmap)System.Drawing.Image.FromFile(System.IO.Path.Combine(trozo_path, "timestamp_foc.png"));
                mbutTs.BackgroundImage2 = firm;
                mbutTs.BackgroundImage3 = firm;

                firm = (System.Drawing.Bitmap)System.Drawing.Image.FromFile(System.IO.Path.Combine(trozo_path, "timestamp_sel.png"));
                mbutTs.BackgroundImage4 = firm;
            }
            catch
            {
                // Ignore
            }
        }

        /// <summary>
        /// Upgrade pulls settings saved by an earlier application version into the current ones.
        /// The timestamp migration runs only when migrateTSA is set, and Save then persists the
        /// result.
        /// </summary>
        public void upgradeConfig()
        {
            Properties.Settings.Default.Upgrade();
            if (Properties.Settings.Default.migrateTSA)
            {
                Principal.MigrateTimeStamp();
            }

            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Sets one Settings property by name through reflection. A null property means save only,
        /// null data is skipped, and unknown names are ignored. A value of a type the property does
        /// not accept makes SetValue throw.
        /// </summary>
        private static void migrateV1(string property, object data)
        {
            if (property == null)
            {
                // Saves without setting anything, so a run of calls can be persisted with one
                // final call.
                Properties.Settings.Default.Save();
                return;
            }

            try
            {
                if (data == null)
                {
                    return;
                }
            }
            catch { }

            Type oType = Properties.Settings.Default.GetType();
            PropertyInfo oPropertyInfo = oType.GetProperty(property);
            if (oPropertyInfo != null)
            {
                oPropertyInfo.SetValue(Properties.Settings.Default, data, null);
            }
        }
    }
}
