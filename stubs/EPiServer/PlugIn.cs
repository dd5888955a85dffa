// Stand-in for the CMS host's plug-in attributes (EPiServer.PlugIn): the host reads them to list a
// page in its menus and to find a property type.
using System;

namespace EPiServer.PlugIn
{
    public enum PlugInArea
    {
        AdminMenu,
        ConfigurationMenu
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class GuiPlugInAttribute : Attribute
    {
        private string _displayName;
        private string _description;
        private PlugInArea _area;
        private string _url;
        private string _urlFromUi;
        private string _languagePath;

        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public PlugInArea Area
        {
            get { return _area; }
            set { _area = value; }
        }

        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }

        public string UrlFromUi
        {
            get { return _urlFromUi; }
            set { _urlFromUi = value; }
        }

        /// <summary>
        /// Where the plug-in's "#" language keys live, for example "/admin/webpartadmin".
        /// </summary>
        public string LanguagePath
        {
            get { return _languagePath; }
            set { _languagePath = value; }
        }
    }

    /// <summary>
    /// Marks a property type that the host offers to page types.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PageDefinitionTypePlugInAttribute : Attribute
    {
    }
}
