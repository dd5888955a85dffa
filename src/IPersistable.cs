using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EPiServer.BaseLibrary;
using EPiServer.WebParts;

using EPiServer.PlugIn;
using EPiServer.Implementation.Serialization;
using log4net;

/// <summary>
/// Lets a factory assign the Guid when an item is first saved.
/// An object that can set its database id throught this method.
/// </summary>
public interface IPersistable
{
    /// <summary>
    /// Receives the id assigned when the object is stored.
    /// </summary>
    void SetId(object id);
}
