/*
 * Checks whether a URI string can be opened, and opens it.
 */
namespace OnTheGo.Services
{
    public interface INetworkService
    {
        bool CanOpenUri(string uri);

        void OpenUri(string uri);
    }
}
