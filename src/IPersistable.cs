using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EPiServer.DataAbstraction;
using EPiServer.BaseLibrary;
using EPiServer.WebParts;

using EPiServer.PlugIn;
using EPiServer.Implementation.Serialization;
using log4net;

/// <summary>
/// Lets a factory assign the Guid when an item is first saved.
/// </summary>
public interface IPersistable
{
    void SetId(object id);
}
