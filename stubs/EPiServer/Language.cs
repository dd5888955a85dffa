// Stand-in for the CMS host's language files (EPiServer.Core.LanguageManager): reads every XML file
// in the application's lang folder, in the host's plain form <languages><language id="en">...</language></languages>.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Web;
using System.Xml;
using EPiServer.PlugIn;

namespace EPiServer.Core
{
    public class LanguageManager
    {
        private static LanguageManager _instance;
        private readonly List<XmlDocument> _documents = new List<XmlDocument>();

        private LanguageManager(string folder)
        {
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder, "*.xml"))
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(file);
                    _documents.Add(document);
                }
            }
        }

        public static LanguageManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LanguageManager(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lang"));
                }
                return _instance;
            }
        }

        /// <summary>
        /// Translates a key such as "/episerver.webparts/verbs/close" into the text of the current
        /// UI language, else of the first language that has it. A key "#name" is read under the
        /// LanguagePath of the plug-in that the current page belongs to.
        /// </summary>
        public string Translate(string key)
        {
            string path = key.StartsWith("#") ? PlugInLanguagePath() + "/" + key.Substring(1) : key;
            string language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            foreach (string filter in new string[] { "[@id='" + language + "']", string.Empty })
            {
                foreach (XmlDocument document in _documents)
                {
                    XmlNode node = document.SelectSingleNode("/languages/language" + filter + path);
                    if (node != null)
                    {
                        return node.InnerText;
                    }
                }
            }
            return string.Format("[Missing text '{0}']", path);
        }

        /// <summary>
        /// The LanguagePath of a GuiPlugIn on the page's class or, failing that, on a class in the
        /// same namespace, so that the pages a plug-in opens share its texts.
        /// </summary>
        private static string PlugInLanguagePath()
        {
            Type type = HttpContext.Current != null && HttpContext.Current.Handler != null ? HttpContext.Current.Handler.GetType() : null;
            for (; type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (Type candidate in Candidates(type))
                {
                    GuiPlugInAttribute plugIn = (GuiPlugInAttribute)Attribute.GetCustomAttribute(candidate, typeof(GuiPlugInAttribute));
                    if (plugIn != null)
                    {
                        return plugIn.LanguagePath;
                    }
                }
            }
            return string.Empty;
        }

        private static IEnumerable<Type> Candidates(Type type)
        {
            yield return type;
            foreach (Type other in type.Assembly.GetTypes())
            {
                if (other.Namespace == type.Namespace && other != type)
                {
                    yield return other;
                }
            }
        }
    }
}
