using System;
using System.Collections.Generic;
using track.infrastructure.logging;

namespace track.application.Logic
{
    public class Globals
    {
        private static readonly string _AppName = "time.track";
        private static string _AppNameBranding = _AppName;

        /// <summary>
        /// Caso exista branding, ir buscar o nome da app ao ficheiro branding
        /// Caso contrário, devolve o valor por default
        /// </summary>
        /// <param name="brandConfig"></param>
        /// <param name="brandAppName"></param>
        /// <returns></returns>
        public static string GetApplicationName(bool brandConfig, string brandAppName)
        {
            string appName = _AppName;
            try
            {
                if (brandConfig)
                {
                    _AppNameBranding = brandAppName;
                    appName = _AppNameBranding;
                }
            }
            catch (Exception)
            {
            }
            return appName;
        }

        /// <summary>
        /// Recebe uma string e procura palavras chave substituindo-as por outras
        /// </summary>
        /// <param name="pString"></param>
        public static string ReplaceStrings(string pString)
        {
            try
            {
                if (_AppNameBranding.Length > 0)
                {
                    pString = pString.Replace(_AppName, _AppNameBranding);
                    pString = pString.Replace(_AppName.ToLower(), _AppNameBranding);
                }
            }
            catch (Exception)
            {
            }
            return pString;
        }

        /// <summary>
        /// Devolve o dicionario para traduzir as aplicações
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetItensToTranslateOnResources()
        {
            Dictionary<string, string> values = new();
            try
            {
                values.Add(_AppName, _AppNameBranding);
                values.Add(_AppName.ToLower(), _AppNameBranding);
            }
            catch (Exception)
            {
            }
            return values;
        }

        /// <summary>
        /// Desencriptar uma string
        /// </summary>
        /// <param name="pString"></param>
        public static string Decode(string pString, string path)
        {
            string sRetorno = pString;
            try
            {
                sRetorno = EncryptDecryptFiles.Decode(pString, path);
            }
            catch (Exception e)
            {
                AppLog.Log.Error("Decode", e);
            }
            return sRetorno;
        }

        /// <summary>
        /// Encriptar uma string
        /// </summary>
        /// <param name="pString"></param>
        public static string Encode(string pString, string path)
        {
            string sRetorno = pString;
            try
            {
                sRetorno = EncryptDecryptFiles.Encode(pString, path);
            }
            catch (Exception)
            {
            }
            return sRetorno;
        }
    }
}
