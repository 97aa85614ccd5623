namespace BribeRa.Mobile.WebServices.Models
{
    /// <summary>
    /// A request that writes its own JSON body.
    /// </summary>
    public interface IJsonWebServiceContent
    {
        string ToJsonContent();
    }
}
