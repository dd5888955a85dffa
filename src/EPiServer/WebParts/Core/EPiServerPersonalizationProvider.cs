using System;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web;
using System.Data.SqlTypes;

namespace EPiServer.WebParts.Core
{
    /// <summary>
    /// A personalization provider that works on a per page basis, i.e. one dataset per page the web part manager exists
    /// on as well as for the user. Note that it will uses the same dataset as the default <c>SqlPersonalizationProvider</c>
    /// when the web part manager is located on a non-EPiServer page.
    /// </summary>
    public class EPiServerPersonalizationProvider : SqlPersonalizationProvider
    {
        /// <summary>
        /// Saves the provided dataBlob in the correct personalization dataset.
        /// </summary>
        /// <param name="webPartManager">The Web Part manager used to call method.</param>
        /// <param name="path">An opaque, provider-specific string that represents the save path of the personalization state. This class uses EPiServerContentReferences cast to string values.</param>
        /// <param name="userName">The user whose home portal state data for the specified path is written to the data is a shared blob. If userName is null or an empty string (""), the data is a shared blob.</param>
        /// <param name="dataBlob">An array of bytes that represents the data blob to write. If dataBlob is null, the existing data is deleted for the page, for the given user, or for all users.</param>
        protected override void SavePersonalizationBlob(WebPartManager webPartManager, string path, string userName, byte[] dataBlob)
        {
            base.SavePersonalizationBlob(webPartManager, ReformatPath(webPartManager, path), userName, dataBlob);
        }

        /// <summary>
        /// Loads the requested data blobs from the correct personalization dataset.
        /// </summary>
        /// <param name="webPartManager">The web part manager to load data for.</param>
        /// <param name="path">The default provider-specific save path.</param>
        /// <param name="userName">The name of a specific user whose data is to be loaded, or null to load only shared data.</param>
        /// <param name="sharedDataBlob">An out parameter in which the shared blob should be returned.</param>
        /// <param name="userDataBlob">An out parameter in which the user blob should be returned.</param>
        protected override void LoadPersonalizationBlobs(WebPartManager webPartManager, string path, string userName, ref byte[] sharedDataBlob, ref byte[] userDataBlob)
        {
            base.LoadPersonalizationBlobs(webPartManager, ReformatPath(webPartManager, path), userName, ref sharedDataBlob, ref userDataBlob);
        }

        /// <summary>
        /// Resets the personalization state for the provided scope.
        /// </summary>
        /// <param name="webPartManager">The web part manager to reset the state for.</param>
        /// <param name="path">The default provider-specific save path.</param>
        /// <param name="userName">The name of a specific user whose data is to be reset, or null to reset all users' personalization state, including the shared state.</param>
        protected override void ResetPersonalizationBlob(WebPartManager webPartManager, string path, string userName)
        {
            base.ResetPersonalizationBlob(webPartManager, ReformatPath(webPartManager, path), userName);
        }

        /// <summary>
        /// Adds an Episerver reference id to the path.
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        protected virtual string ReformatPath(WebPartManager manager, string path)
        {
            // Pages are identified by the "id" query string; without it the path gets an empty
            // suffix and the dataset is shared with every page lacking an id.
            string episerverId = manager.Page.Request.QueryString["id"];
            if(episerverId != null)
            {
                // Only text before the first "_" is kept, so every version of a page shares
                // personalization; for example "42_7" becomes "42". An underscore at position 0
                // leaves the id unchanged.
                int versionSeperatorIndex = episerverId.IndexOf("_");
                episerverId = versionSeperatorIndex > 0 ? episerverId.Substring(0, versionSeperatorIndex) : episerverId;
            }
            // The same reformat must be applied on load, save and reset, or data would be written
            // and read under different keys.
            return path + "|" + episerverId;
        }
    }
}
