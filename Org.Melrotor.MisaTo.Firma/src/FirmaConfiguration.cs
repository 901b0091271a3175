/*
 * Holds signing-tool settings whose fields are marked CustomSerializable, with properties that
 * clamp the cache time and never hand out a null server group. The parameterless constructor
 * leaves every field at its default. Passing true first creates an empty infoCert and then applies
 * the defaults, including the system TSA list. Clone copies the value fields and clones infoCert
 * and the server group, so the copy can be changed without touching the original.
 */
using Org.Melrotor.MisaTo.API_Firma;
using Org.Melrotor.MisaTo.API_Firma.Crypto;
using Org.Melrotor.MisaTo.MelrotorCrypto;
using Org.Melrotor.MisaTo.MelrotorCrypto.Configuration;
using System;
using System.Collections.Generic;
namespace Org.Melrotor.MisaTo.Firma
{
	[CustomSerializable]
	public class FirmaConfiguration : ICloneable
	{
		public bool usePDF_Sign_ByDefault
		{
			get
			{
				return this.usePDFByDefault;
			}
			set
			{
				this.usePDFByDefault = value;
			}
		}

		public int timeCache
		{
			get
			{
				return this._timeCache;
			}
			set
			{
				// Out-of-range values are replaced, not rejected: -3 becomes 5, 120000 becomes
				// 99999, and 0 is kept.
				if (value < 0)
				{
					this._timeCache = 5;
					return;
				}
				if (value > 99999)
				{
					this._timeCache = 99999;
					return;
				}
				this._timeCache = value;
			}
		}

		public TSAServerData.GrupoServidores TSAServers
		{
			get
			{
				// Created on first read, so callers get an empty group instead of null.
				if (this._TSAServers == null)
				{
					this._TSAServers = new TSAServerData.GrupoServidores(new List<TSAServerData>());
				}
				return this._TSAServers;
			}
			set
			{
				this._TSAServers = value;
			}
		}

		public FirmaConfiguration()
		{
		}

		public FirmaConfiguration(bool doDefaultInitialization) : this()
		{
			if (doDefaultInitialization)
			{
				// infoCert must exist before MigrateConfig writes into its fields, so this runs
				// before the defaults are set.
				this.Initializate();
				this.SetDefaultValues();
			}
		}

		private void SetDefaultValues()
		{
			this.checkOnStart = false;
			this.onlineChecksOnCertSel = true;
			this.usePDF_Sign_ByDefault = true;
			this.usePDF_TS_ByDefault = false;
			this.timeCache = 5;
			this.TSAServers = new TSAServerData.GrupoServidores(SystemTSA.listaSystemTSA);
		}

		public void Fix()
		{
			if (this.TSAServers == null)
			{
				this._TSAServers = new TSAServerData.GrupoServidores(SystemTSA.listaSystemTSA);
				return;
			}
			// The group repairs itself through its own Fix.
			this._TSAServers.Fix();
		}

		private void Initializate()
		{
			this.infoCert = new StoreManager.preloadInfo(null, null, null, null, 0);
		}

		public FirmaConfiguration Clone()
		{
			FirmaConfiguration firmaConfiguration = new FirmaConfiguration();
			if (this.infoCert != null)
			{
				firmaConfiguration.infoCert = this.infoCert.Clone();
			}
			else
			{
				firmaConfiguration.infoCert = null;
			}
			firmaConfiguration.checkOnStart = this.checkOnStart;
			firmaConfiguration.onlineChecksOnCertSel = this.onlineChecksOnCertSel;
			firmaConfiguration.usePDF_Sign_ByDefault = this.usePDF_Sign_ByDefault;
			firmaConfiguration.usePDF_TS_ByDefault = this.usePDF_TS_ByDefault;
			firmaConfiguration.lastDirectorySelectFiles = this.lastDirectorySelectFiles;
			// Copied through the field, so the value is not clamped again.
			firmaConfiguration._timeCache = this._timeCache;
			// A null group stays null in the copy, and its getter then builds an empty one.
			if (this._TSAServers != null)
			{
				firmaConfiguration._TSAServers = this._TSAServers.Clone();
			}
			return firmaConfiguration;
		}

		object ICloneable.Clone()
		{
			return this.Clone();
		}

		[CustomSerializable]
		private bool usePDFByDefault;

		[CustomSerializable]
		public bool usePDF_TS_ByDefault;

		[CustomSerializable]
		public bool onlineChecksOnCertSel;

		[CustomSerializable]
		public bool checkOnStart;

		[CustomSerializable]
		private int _timeCache;

		[CustomSerializable]
		public string lastDirectorySelectFiles;

		[CustomSerializable]
		public StoreManager.preloadInfo infoCert;

		[CustomSerializable]
		private TSAServerData.GrupoServidores _TSAServers;
	}
}
