namespace EPiServer.WebParts.WebControls
{
    /// <summary>
    /// Connection contract that PageWebPartBase consumes: a provider part hands over the id of the
    /// page to show.
    /// </summary>
    public interface IPageList
    {
        /// <summary>
        /// The id of the provider's current page.
        /// </summary>
        int CurrentPageId { get; }
    }
}
