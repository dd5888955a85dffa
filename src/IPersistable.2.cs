/// <summary>
/// An object that can set its database id throught this method.
/// </summary>
public interface IPersistable
{
    /// <summary>
    /// Receives the id assigned when the object is stored.
    /// </summary>
    void SetId(object id);
}
