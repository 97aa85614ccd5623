/*
 * Saves and reads a username and password pair, can delete both or just the password, and checks
 * whether credentials exist.
 */
namespace OnTheGo.Services
{
    public interface ICredentialsService
    {
        string Username { get; }
        string Password { get; }
        void SaveCredentials(string userName, string password);
        void DeleteCredentials();
        void DeletePassword();
        bool DoCredentialsExist();
    }
}
