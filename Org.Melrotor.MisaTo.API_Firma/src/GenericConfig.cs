/*
 * Holds general output settings: the output mode, the folder for produced files, the path of the
 * signing log, whether logging is on, and a version string. Paths are kept in compressed form and
 * expanded on every read through a cached CustomPath, falling back to fixed defaults when empty.
 * Clone copies through the public properties and clones the output mode. SetDefaultValues and Fix
 * fill in defaults after creation or loading.
 */
using System;
using Org.Melrotor.MisaTo.MelrotorCrypto;
using Org.Melrotor.MisaTo.MelrotorCrypto.Configuration;

namespace Org.Melrotor.MisaTo.API_Firma
{
    [CustomSerializable]
    public class GenericConfig : ICloneable
    {
        [CustomSerializable]
        public ModoDeSalida modoDeSalida;
        [CustomSerializable]
        string pathCarpetaSalida;
        /// <summary>
        /// Cached parser for pathCarpetaSalida; it is built on the first read and re-parsed on
        /// every later read, so it follows each set.
        /// </summary>
        CustomPath exprSalida;
        [CustomSerializable]
        public bool enableLogFirma;
        [CustomSerializable]
        string pathRegistroSalida;
        CustomPath exprRegistroSalida;
        [CustomSerializable]
        public string xsVersion;

        private const string defaultPathCarpetaSalida = "MD:MisaTo";
        private const string defaultPathRegistroSalida = "MD:MisaTo.csv";
        
        public string PathCarpetaSalida
        {
            // An empty stored value yields the default folder but is not written back, so the
            // field stays empty until it is set.
            get
            {
                if (Utils.isEmpty(pathCarpetaSalida))
                {
                    exprSalida = CustomPath.FromCustomString(GenericConfig.defaultPathCarpetaSalida);
                }
                else if (exprSalida == null)
                {
                    exprSalida = CustomPath.FromCustomString(pathCarpetaSalida);
                }
                else
                {
                    exprSalida.setFromCustomString(pathCarpetaSalida);
                }
                return exprSalida.GetAbsolutePath();
            }
            set
            {
                string p = value;
                if (Utils.isEmpty(p))
                {
                    p = CustomPath.FromCustomString(GenericConfig.defaultPathCarpetaSalida);
                }


                // Only the compressed form is kept; reads expand it again through GetAbsolutePath.
                pathCarpetaSalida = CustomPath.CalculateCompressedPath(p);
            }
        }
        public string PathRegistroSalida
        {
            get
            {
                if (Utils.isEmpty(pathRegistroSalida))
                {
                    exprRegistroSalida = CustomPath.FromCustomString(GenericConfig.defaultPathRegistroSalida);
                }
                else if (exprRegistroSalida == null)
                {
                    exprRegistroSalida = CustomPath.FromCustomString(pathRegistroSalida);
                }
                else
                {
                    exprRegistroSalida.setFromCustomString(pathRegistroSalida);
                }

                return exprRegistroSalida.GetAbsolutePath();
            }
            set
            {
                // Empty input stores the compressed default rather than an empty string.
                if (Utils.isEmpty(value))
                {
                    pathRegistroSalida = CustomPath.CalculateCompressedPath(GenericConfig.defaultPathRegistroSalida);
                    return;
                }
                pathRegistroSalida = CustomPath.CalculateCompressedPath(value);
            }
        }

        public GenericConfig()
        {
            modoDeSalida = new ModoDeSalida();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public GenericConfig Clone()
        {
            return Clone(false);
        }

        /// <summary>
        /// Paths go through getter and setter, so the copy stores the compressed form of the
        /// expanded path and builds its own CustomPath cache on first read. The output mode is
        /// cloned rather than shared.
        /// </summary>
        public GenericConfig Clone(bool recursive)
        {
            return new GenericConfig() { enableLogFirma = this.enableLogFirma, modoDeSalida = this.modoDeSalida.Clone(), PathCarpetaSalida = this.PathCarpetaSalida, PathRegistroSalida = this.PathRegistroSalida, xsVersion= this.xsVersion };
        }

        /// <summary>
        /// Resets to PKCS7 output with the DEFAULT name template, the default folder and log paths,
        /// and logging on; xsVersion is left unchanged.
        /// </summary>
        internal void SetDefaultValues()
        {
            modoDeSalida = new ModoDeSalida(true);
            PathCarpetaSalida = CustomPath.FromCustomString(defaultPathCarpetaSalida);
            PathRegistroSalida = CustomPath.FromCustomString(defaultPathRegistroSalida);
            this.enableLogFirma = true;
        }

        /// <summary>
        /// Fills gaps after loading: a null output mode becomes a default-initialized one, and
        /// default paths are assigned when the folder path reads back as null.
        /// </summary>
        internal void Fix()
        {
            if (modoDeSalida == null)
            {
                modoDeSalida = new ModoDeSalida(true);
            }
            if (this.PathCarpetaSalida == null)
            {
                if (this.PathCarpetaSalida == null)
                {
                    this.PathCarpetaSalida = CustomPath.FromCustomString(defaultPathCarpetaSalida);
                }
                if (this.PathRegistroSalida == null)
                {
                    this.PathRegistroSalida = CustomPath.FromCustomString(defaultPathRegistroSalida);
                }
            }
        }
    }
}
