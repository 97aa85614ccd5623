/*
 * Holds a message key string used for member info updates.
 */
namespace OnTheGo.Constants
{
    public class Messages
    {
        public const string MessageMemberInfoUpdated = "MemberInfoUpdated";
    }
}
