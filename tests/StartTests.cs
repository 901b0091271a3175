using System.Collections.Generic;
using System.IO;
using System.Xml;
using Org.Melrotor.MisaTo.MelrotorCrypto;
using Org.Melrotor.MisaTo.MelrotorCrypto.Configuration;
using Org.Melrotor.MisaTo.PKCS11_proxy;
using Xunit;

namespace Org.Melrotor.MisaTo.Tests
{
    public class StartTests
    {
        private static string Read(string globalXml, string field)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(globalXml);
            return doc.SelectSingleNode("/settings/gconfig/" + field).InnerText;
        }

        [Fact]
        public void SilentRunWritesConfigurationAndKeepsTheIdentifier()
        {
            ProgramRun run = new ProgramRun();
            Assert.Equal(1, run.Run("silent"));
            string id = Read(run.GlobalXml, "uniqueID");
            Assert.Matches("^[0-9a-f-]{36}$", id);
            Assert.Equal("auto", Read(run.GlobalXml, "language"));

            Assert.Equal(1, run.Run("silent"));
            Assert.Equal(id, Read(run.GlobalXml, "uniqueID"));
        }

        [Fact]
        public void LanguageArgumentIsSaved()
        {
            ProgramRun run = new ProgramRun();
            Assert.Equal(1, run.Run("silent fr"));
            Assert.Equal("fr", Read(run.GlobalXml, "language"));
            Assert.Equal(1, run.Run("english silent"));
            Assert.Equal("en", Read(run.GlobalXml, "language"));
        }

        [Fact]
        public void PortableModeKeepsTheConfigurationBesideTheProgram()
        {
            // A copy of the program with the marker, so bin/ itself stays as built.
            ProgramRun run = new ProgramRun();
            string copy = Path.Combine(run.Home, "app");
            Directory.CreateDirectory(copy);
            foreach (string file in Directory.GetFiles(ProgramRun.Bin))
                File.Copy(file, Path.Combine(copy, Path.GetFileName(file)));
            File.WriteAllText(Path.Combine(copy, "portable"), "");
            Assert.Equal(1, run.RunIn(copy, "silent"));
            Assert.True(File.Exists(Path.Combine(copy, "global.xml")));
            Assert.False(File.Exists(run.GlobalXml));
        }

        [Fact]
        public void FrenchTextsComeFromTheCatalog()
        {
            Utils.setupCulture("fr", true);
            Assert.Equal("SIGNER", Lang.getString("SIGN"));
            Assert.Equal("No such text", Lang.getString("No such text"));
            Utils.setupCulture("en", true);
            Assert.Equal("SIGN", Lang.getString("SIGN"));
        }

        [Fact]
        public void CustomPathsAreStoredRelativeToTheDocuments()
        {
            string documents = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            string absolute = Path.Combine(documents, "MisaTo", "out");
            Assert.Equal("MD:MisaTo" + Path.DirectorySeparatorChar + "out", CustomPath.CalculateCompressedPath(absolute));
            Assert.Equal(absolute, CustomPath.FromCustomString("MD:MisaTo\\out").GetAbsolutePath());
            Assert.Equal("/elsewhere/out", CustomPath.CalculateCompressedPath("/elsewhere/out"));
        }

        [Fact]
        public void SmartCardModulesThatFailToLoadAreSkipped()
        {
            PKCS11Control control = new PKCS11Control();
            control.LoadConfigModules(new List<string>() { "/no/such/module.so", "/usr/lib/softhsm/libsofthsm2.so" });
            Assert.Single(control.modules);
            control.resetModules();
            Assert.Empty(control.modules);
        }
    }
}
