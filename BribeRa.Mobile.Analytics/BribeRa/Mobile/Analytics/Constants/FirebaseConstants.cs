namespace BribeRa.Mobile.Analytics.Constants
{
    public static class FirebaseConstants
    {
        /// <summary>
        /// user properties used in the project
        /// </summary>
        public const string UsernameUserProperty = "UserName";
        /// <summary>
        /// Used as both the values key read in Identify and the user property name sent to the
        /// service.
        /// </summary>
        public const string MobileOsUserProperty = "MobileOs";
    }
}
