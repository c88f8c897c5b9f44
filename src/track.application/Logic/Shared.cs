/*
 * Looks up localized resource strings and applies text substitutions to them from one static
 * dictionary shared across the application. Whatever Translate holds at call time applies to every
 * later call.
 */
using System;
using System.Collections.Generic;
using track.resources.Resources.Localization;

namespace track.application.Logic
{
    public class Shared
    {
        private static Dictionary<string, string> _Translate = new();

        /// <summary>
        /// Setting this replaces the whole map. A null map makes the replacement loops throw, and
        /// those calls then return their text unchanged.
        /// </summary>
        public static Dictionary<string, string> Translate
        {
            // Getting
            get
            {
                return _Translate;
            }
            // Setting
            set
            {
                _Translate = value;
            }
        }

        public static string ReplaceStrings(string pText)
        {
            string Acento = pText;
            try
            {
                Acento ??= pText;

                // Each replacement runs on the previous result in dictionary order, so a value
                // containing a later key is replaced again. A null pText comes back as null.
                foreach (KeyValuePair<string, string> item in _Translate)
                {
                    Acento = Acento.Replace(item.Key, item.Value);
                }
            }
            catch (Exception)
            {
            }
            return Acento;
        }

        /// <summary>
        /// Busca uma string a uma cultura
        /// </summary>
        /// <param name="pId"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public static string Rm_GetString(string pId, string culture = "")
        {
            string Acento = pId;
            try
            {
                // The match is case-sensitive, and null or any other code falls to default. In
                // that case the id itself goes through the replacement loop.
                switch (culture)
                {
                    case "":
                        // An empty culture uses the ResourceManager's current UI culture.
                        Acento = Resx.ResourceManager.GetString(pId);
                        break;
                    case "PT":
                        Acento = Resx.ResourceManager.GetString(pId, System.Globalization.CultureInfo.GetCultureInfo("pt-PT"));
                        break;
                    case "EN":
                        Acento = Resx.ResourceManager.GetString(pId, System.Globalization.CultureInfo.GetCultureInfo("en-GB"));
                        break;
                    case "FR":
                        Acento = Resx.ResourceManager.GetString(pId, System.Globalization.CultureInfo.GetCultureInfo("fr-FR"));
                        break;
                    case "ES":
                        Acento = Resx.ResourceManager.GetString(pId, System.Globalization.CultureInfo.GetCultureInfo("es-ES"));
                        break;
                    default:
                        break;
                }

                // A missing resource returns null, so the id is used as the text. For example, an
                // unknown "X" with "EN" gives "X".
                Acento ??= pId;

                foreach (KeyValuePair<string, string> item in _Translate)
                {
                    Acento = Acento.Replace(item.Key, item.Value);
                }
            }
            catch (Exception)
            {
            }
            return Acento;
        }
    }
}
