/*
 * Copies the legacy application settings into a SignConfig and a FirmaConfiguration, one field at
 * a time. Two flags are turned into a CMS signature type, and stored values are converted into the
 * newer PDF and output types. fc.infoCert and the sub-configurations of sc must already exist,
 * which for fc means building it with default initialization. The stored TSA list is then
 * deserialized, and only user-defined servers are kept, together with the one marked as chosen.
 */
using Org.Melrotor.MisaTo.API_Firma;
using System.Collections.Generic;
namespace Org.Melrotor.MisaTo.Firma
{
	public class MigrateConfig
	{
		public static void migrate(SignConfig sc, FirmaConfiguration fc)
		{
			Properties.Settings @default = Properties.Settings.Default;
			fc.onlineChecksOnCertSel = @default.activeChecks;
			sc.certConfig.cancelIfCertExpired = @default.cancExpCert;
			sc.certConfig.cancelIfNoRevocation = @default.cancNoRev;
			sc.timeStampConfig.cancelIfBadTimeStamp = @default.cancNoTime;
			sc.certConfig.cancelIfCertRevoked = @default.cancRevCert;
			fc.infoCert.certType = @default.certType;
			fc.checkOnStart = @default.checkOnStart;
			sc.pdfConfig.csizeConf = @default.csizeConf;
			// extendedSignature takes precedence over onlyReferencesSignature. If neither is set,
			// the type is CAdES_BES.
			CMSType cmstype;
			if (@default.extendedSignature)
			{
				cmstype = CMSType.CAdES_XL;
			}
			else if (@default.onlyReferencesSignature)
			{
				cmstype = CMSType.CAdES_C;
			}
			else
			{
				cmstype = CMSType.CAdES_BES;
			}
			sc.cmstype = cmstype;
			fc.infoCert.hCert = @default.hashCert;
			sc.pdfConfig.location = @default.locatPDF;
			sc.genericConfig.PathRegistroSalida = @default.logSignPath;
			// The stored flag turns logging off, so it is inverted here.
			sc.genericConfig.enableLogFirma = !@default.noSignLog;
			// The stored integer is cast straight to the enum. The expression is copied only for
			// CUSTOM.
			sc.genericConfig.modoDeSalida.modeExpression = (ModoDeSalida.modeExpressionValues)@default.modeExpression;
			if (sc.genericConfig.modoDeSalida.modeExpression == ModoDeSalida.modeExpressionValues.CUSTOM)
			{
				sc.genericConfig.modoDeSalida.expression = @default.expression;
			}
			sc.pdfConfig.reason = @default.motivPDF;
			fc.usePDF_Sign_ByDefault = @default.nativPDF;
			fc.infoCert.nSerie = @default.nSerie;
			sc.pdfConfig.onlyImage = @default.onlyImage4PDF;
			sc.genericConfig.PathCarpetaSalida = @default.outputFolder;
			sc.pdfConfig.pass4PDF = @default.passPDF;
			sc.pdfConfig.imagePath = @default.PDF_imagePath;
			sc.pdfConfig.Page = PdfConfig.sigPage.getPosition(@default.PDF_pagePosition);
			sc.pdfConfig.pageSpecific = @default.PDF_pageSpecific;
			sc.pdfConfig.rel_h = @default.PDF_relh;
			sc.pdfConfig.rel_w = @default.PDF_relw;
			sc.pdfConfig.rel_x = @default.PDF_relx;
			sc.pdfConfig.rel_y = @default.PDF_rely;
			sc.pdfConfig.pageH = @default.PDF_sizeh;
			sc.pdfConfig.pageW = @default.PDF_sizew;
			fc.infoCert.pKeySt = @default.pKId;
			sc.pdfConfig.Position = PdfConfig.getSigPos(@default.selPosition);
			sc.pdfConfig.showStampSign = @default.showSign;
			fc.infoCert.sName = @default.sName;
			fc.lastDirectorySelectFiles = @default.startFolder;
			// Goes through the timeCache setter, so a negative stored value becomes 5 and one
			// above 99999 is capped.
			fc.timeCache = @default.timeCacheR;
			sc.certConfig.cancelIfBadPurpose = @default.useOnlyDSPurpose;
			sc.timeStampConfig.useTS = @default.useTimeStamp;
			TSAServerData elegido = null;
			List<TSAServerData> list = new List<TSAServerData>();
			// Any failure while migrating servers is swallowed. The group is still built from the
			// servers added before the error, which may be none.
			try
			{
				Principal.MigrateTimeStamp();
				List<Org.Melrotor.MisaTo.Firma.Migration.TSAServerData> source = Org.Melrotor.MisaTo.Firma.Migration.TSAServerData.MyDeSerialize(@default.tsaValues);
				foreach (Org.Melrotor.MisaTo.Firma.Migration.TSAServerData migrado in source)
				{
					if (!migrado.DeSistema)
					{
						TSAServerData tsaserverData = migrado.ToNormalTSAServerData();
						list.Add(tsaserverData);
						// If several servers are marked as chosen, the last one wins.
						if (migrado.ElElegido)
						{
							elegido = tsaserverData;
						}
					}
				}
			}
			catch
			{
			}
			// Replaces whatever group fc held before. The chosen server is set only if one was
			// found.
			fc.TSAServers = new TSAServerData.GrupoServidores(list);
			if (elegido != null)
			{
				fc.TSAServers.setStablishedTSA(elegido);
			}
		}
	}
}
