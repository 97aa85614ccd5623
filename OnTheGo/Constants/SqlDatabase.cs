/*
 * Holds a schema version number and the local database's table names as string constants.
 */
namespace OnTheGo.Constants
{
    public class SqlDatabase
    {
        /// <summary>
        /// A single integer version number for the local database schema.
        /// </summary>
        public const int DatabaseVersion = 2;
        public const string TableDataHash = "DataHash";
        public const string TableRecipientGroup = "RecipientGroup";
        public const string TableRecipientContact = "RecipientContact";
        public const string TableTemplateCategory = "TemplateCategory";
        public const string TableTemplateSubCategory = "TemplateSubCategory";
        public const string TableTemplate = "Template";
        public const string TableUserVideos = "UserVideo";
        public const string TableFusionProVideos = "FusionProVideo";
        public const string TableVideoEmail = "VideoEmail";
    }
}
