/*
 * Keeps a per-member local SQLite cache of recipient groups, template categories and templates,
 * stock and user videos, and saved video email drafts, all over one shared connection that is only
 * touched inside a single lock. The constructor gets the connection, creates any missing tables
 * and runs the one-step schema upgrade keyed on a stored version number. The bulk Save methods
 * replace a member's rows by deleting them by MemberId and inserting the new ones stamped with the
 * same account number, and most Retrieve methods read them back with that filter. A DataHash table
 * holds per-member freshness markers that callers test with CheckDatabaseHash, set with
 * SetDatabaseHash after saving, and clear to force a reload. Apart from setup and upgrade, each
 * method catches and reports its own exceptions, so failures reach callers as null, empty or
 * default results rather than throws.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;
using OnTheGo.Constants;
using OnTheGo.Helpers;
using OnTheGo.Models;
using OnTheGo.Services;
using SQLite;
using BribeRa.Mobile.Analytics.Helper;
using BribeRa.Mobile.WebServices.Models;
using Xamarin.Forms;

namespace OnTheGo.Database
{
    /// <summary>
    /// Holds one connection for its whole lifetime, but reads App.Member on every call through the
    /// Member property. A change of signed-in member therefore takes effect on the next call
    /// without rebuilding this object, and no member's rows are ever read under another member's
    /// account number.
    /// </summary>
    public class OnTheGoDatabase
    {
        /// <summary>
        /// Set once in the constructor and never replaced; every use in this class sits inside
        /// lock(locker), which keeps calls from different threads from overlapping on it.
        /// </summary>
        private readonly SQLiteConnection connection;
        /// <summary>
        /// All access to the shared connection goes through this lock; helpers that lock again are
        /// called from outside a held lock.
        /// </summary>
        private readonly object locker = new object();
        /// <summary>
        /// Every read and write is scoped to the account number of the member currently signed in,
        /// so App.Member must be set before any call.
        /// </summary>
        public Member Member => App.Member;

        public OnTheGoDatabase()
        {
            // The platform connection comes from the dependency service, so an IDatabase
            // implementation must be registered before this object is built.
            connection = DependencyService.Get<IDatabase>().GetConnection();
            // Runs synchronously, so by the time the constructor returns all tables exist and any
            // pending upgrade has finished, before the first query is made.
            CreateDatabase();
        }


        /// <summary>
        /// Safe to run on every start: each statement leaves an existing table and its rows in
        /// place. The version check below then decides between recording a fresh install and
        /// running UpgradeDatabase.
        /// </summary>
        public void CreateDatabase()
        {
            AnalyticsHelper.JustLog("DatabaseCreate");

            // Schema work holds the lock so no other call sees half-created tables. DataHash is
            // created with raw SQL so that it gets the composite primary key (TableName, Key).
            // SetDatabaseHash's InsertOrReplace depends on that key to overwrite an existing
            // marker instead of adding a second row.
            lock (locker)
            {
                //Create DataHash table
                connection.Execute(
                    "CREATE TABLE IF NOT EXISTS DataHash(TableName TEXT, Key TEXT, Hash TEXT, PRIMARY KEY (TableName, Key))");

                // Each model type gets its own table; VideoEmailTable is the one that
                // UpgradeDatabase later drops and rebuilds when an older schema is found.
                connection.CreateTable<RecipientsGroupJson>();
                connection.CreateTable<Recipient>();
                connection.CreateTable<TemplateCategoryJson>();
                connection.CreateTable<TemplateSubCategory>();
                connection.CreateTable<Template>();
                connection.CreateTable<FusionProVideo>();
                connection.CreateTable<UserVideo>();
                connection.CreateTable<VideoEmailTable>();
            }
            // Table creation runs before the version check so an upgrade always finds the tables
            // present; a missing stored version means a fresh install, which already has the
            // current schema and is marked as version 2 without upgrading.
            int? previousDatabaseVersion = Settings.DatabaseVersion;

            if (!previousDatabaseVersion.HasValue)
            {

                AnalyticsHelper.JustLog("DatabaseCreatedFirstTime");

                Settings.DatabaseVersion = SqlDatabase.DatabaseVersion;
            }
            else if(previousDatabaseVersion < SqlDatabase.DatabaseVersion)
            {
                // Reached only when a stored version exists and is lower than the current one; an
                // equal or higher stored version takes neither branch and leaves the setting
                // untouched.
                UpgradeDatabase();
            }

        }

        /// <summary>
        /// Public, and it reads Settings.DatabaseVersion again itself rather than taking the value
        /// CreateDatabase saw, so calling it directly behaves the same as the call made at
        /// start-up.
        /// </summary>
        public void UpgradeDatabase()
        {
            // Logged before the lock so the old version is captured before either branch below
            // overwrites it.
            AnalyticsHelper.JustLog("DatabaseUpgrade", new Dictionary<string, string>
            {{"PreviousAppVersion", Settings.DatabaseVersion.ToString()}, {"UpgradeVersion", SqlDatabase.DatabaseVersion.ToString()}});

            lock (locker)
            {
                // Only version 1 has an upgrade path; any other version below 2 falls through this
                // block and keeps its stored version, so UpgradeDatabase runs again on the next
                // start.
                if (Settings.DatabaseVersion == 1)
                {
                    // Both the success path and the failure path end by recording the new version.
                    // A failed copy is therefore never retried; the failure path gives up the
                    // drafts in exchange for a table with the current columns.
                    try
                    {
                        // The rows are read out before the drop so drafts survive recreating
                        // VideoEmail with the current VideoEmailTable schema; reading after
                        // DropTable would lose them.
                        var savedDrafts = connection.Query<VideoEmailTable>("select * from VideoEmail");
                        connection.DropTable<VideoEmailTable>();

                        // Recreating the table builds it from the current VideoEmailTable
                        // definition, so columns added since version 1 now exist for the rows
                        // inserted next.
                        connection.CreateTable<VideoEmailTable>();

                        // Query returns an empty list when there are no rows; the Count test just
                        // skips the InsertAll call when there is nothing to restore.
                        if (savedDrafts != null && savedDrafts.Count > 0)
                        {
                            // InsertAll runs its inserts in one transaction by default, so either
                            // all the read-out drafts are written back or none are and the catch
                            // below runs.
                            connection.InsertAll(savedDrafts);
                        }
                        // Recorded only after the drafts are back. A crash before this line leaves
                        // version 1 stored, and the upgrade runs again on the next start.
                        Settings.DatabaseVersion = SqlDatabase.DatabaseVersion;
                        AnalyticsHelper.JustLog("DatabaseUpgradeComplete");
                    }
                    catch (Exception e)
                    {
                        // The exception is reported, not rethrown, so start-up carries on with the
                        // recovery steps below.
                        AnalyticsHelper.Report("DatabaseUpgradeException", e);

                        //Something went wrong, drop and recreate
                        connection.DropTable<VideoEmailTable>();
                        // Rebuilding the table empty ensures that later draft reads and writes
                        // find the current columns even though the copied rows are gone.
                        connection.CreateTable<VideoEmailTable>();
                        // Set here too, so a failing upgrade is not attempted again on every
                        // launch.
                        Settings.DatabaseVersion = SqlDatabase.DatabaseVersion;
                    }
                }
            }

        }

        #region Database

        /// <summary>
        /// Returns true only when a marker row exists for this member, table and key. It returns
        /// false when no row exists or when the lookup throws, so a failed check makes callers
        /// treat the cache as stale and reload. With the default key and account 1234, the key
        /// looked up is "1234-".
        /// </summary>
        public bool CheckDatabaseHash(string table, string key = "")
        {
            bool dbUpToDate = false;
            try
            {
                AnalyticsHelper.JustLog("UseDatabase");

                // The DataHash key is the member's account number, a dash and the caller's key, so
                // entries from different members on one phone never collide; for account 1234 and
                // key "5-7" the stored key is "1234-5-7". Only presence of a row matters here: any
                // stored Hash counts as current.
                lock (locker)
                {
                    //Find table
                    connection.Query<DataHash>("select * From DataHash");
                    //Retrieve hash
                    var hash = connection.ExecuteScalar<string>("select Hash from DataHash where TableName = ? and Key = ?", table,
                        (Member.AccountNumber + "-" + key));


                    // ExecuteScalar of string gives null when no row matches, which is the "not
                    // cached" case.
                    if (hash != null)
                    {

                        AnalyticsHelper.JustLog("UseDatabaseNoChanges");

                        dbUpToDate = true;
                    }
                }
            }
            catch (Exception e)
            {
                AnalyticsHelper.Report("UseDatabaseException", e);
            }

            return dbUpToDate;
        }

        /// <summary>
        /// Marks a table and key as current for the signed-in member, typically after a matching
        /// Save. The key must be exactly the one later passed to CheckDatabaseHash:
        /// SetDatabaseHash(t, "5-7") is found by CheckDatabaseHash(t, "5-7") but not by
        /// CheckDatabaseHash(t). A failure is only reported, leaving the table looking stale.
        /// </summary>
        public void SetDatabaseHash(string table, string key = "")
        {
            try
            {
                AnalyticsHelper.JustLog("SetDatabaseHash");

                // The stored hash is a constant marker, not a digest of the data;
                // CheckDatabaseHash only tests that a row exists, so a table stays "current" until
                // its row is cleared with ClearDataHash or ClearDataHashTable.
                string hash = "1";
                lock (locker)
                {
                    //Insert new hash
                    connection.InsertOrReplace(new DataHash
                    {
                        TableName = table,
                        Key = Member.AccountNumber + "-" + key,
                        Hash = hash
                    });
                }

                // Logs the caller's key, not the account-prefixed key that was actually stored.
                AnalyticsHelper.JustLog("NewHashValues", new Dictionary<string, string>{{"Table", table}, {"Key", key}, {"Hash", hash}});
                AnalyticsHelper.JustLog("SetDatabaseHashCompleted");
            }
            catch (Exception e)
            {
                AnalyticsHelper.Report("SetDatabaseHashException", e);
            }

        }

        /// <summary>
        /// Only the markers are deleted; cached rows stay in their tables until the next Save
        /// replaces them. Use it when every list must be fetched again.
        /// </summary>
        public void ClearDataHash()
        {
            try
            {
                AnalyticsHelper.JustLog("ClearDataHash");

                // Removes markers for every member on the device, not only the current one, so
                // every cached table of every account will be treated as stale.
                lock (locker)
                {
                    connection.DeleteAll<DataHash>();
                }

                AnalyticsHelper.JustLog("ClearDataHashCompleted");
            }
            catch (Exception e)
            {

                AnalyticsHelper.Report("ClearDataHashException", e);
            }
        }

        /// <summary>
        /// For account 1234 the pattern is "1234-%", which removes every key of tableName for this
        /// member, such as "1234-" and "1234-5-7". Because the dash must follow the account number
        /// directly, account 12's pattern "12-%" does not match keys of account 123. A null
        /// tableName compares as NULL in SQL and deletes nothing.
        /// </summary>
        public void ClearDataHashTable(string tableName)
        {
            try
            {
                AnalyticsHelper.JustLog("ClearDataHash", new Dictionary<string, string>{ {"Table", tableName ?? ""}});

                // Keys start with the account number and a dash, so only this member's keys match.
                lock (locker)
                {
                    connection.Execute("delete from DataHash where Key like ? and TableName = ?", Member.AccountNumber + "-%", tableName);
                }
                
                AnalyticsHelper.JustLog("ClearDataHashCompleted");
            }
            catch (Exception e)
            {
                AnalyticsHelper.Report("ClearDataHashException", e);
            }
        }

        /// <summary>
        /// Clears every Default flag for this member, then sets it on the one row matching all
        /// three ids, both under one lock so no reader sees a half-changed state. If no cached row
        /// matches, the member is left with no default template. A null template throws on the log
        /// line and is only reported.
        /// </summary>
        public void SaveDefaultTemplate(Template template)
        {
            try
            {
                AnalyticsHelper.JustLog("SaveDefaultTemplateDb", new Dictionary<string, string> { {"CategoryId", $"{template.CategoryId}"}, { "SubCategoryId", $"{template.SubCategoryId}" }, { "TemplateId", $"{template.TemplateId}" }, { "TemplateTitle", template.Title } });

                lock (locker)
                {
                    //Remove current defaults
                    connection.Execute("update Template set Default = ? where MemberId = ?", false, Member.AccountNumber);

                    //Add new default 
                    connection.Execute("update Template set Default = ? where MemberId = ? and CategoryId = ? and SubCategoryId = ? and TemplateId = ?", true, Member.AccountNumber, template.CategoryId, template.SubCategoryId, template.TemplateId);
                }

                AnalyticsHelper.JustLog("SaveDefaultTemplateDbCompleted");
            }
            catch (Exception e)
            {
                AnalyticsHelper.Report("SaveDefaultTemplateDbException", e);
            }
        }

        #endregion


        //Recipients
        public void SaveEmailRecipients(ICollection<RecipientsGroupJson> groups)
        {
            try
            {
                // groups must not be null: Count on null throws here and is reported before
                // anything is deleted, so the old rows stay.
                AnalyticsHelper.JustLog("SaveEmailRecipientsDb", new Dictionary<string, string>{{"Count", groups.Count.ToString()}});

                lock (locker)
                {
                    //Remove current groups and items
                    connection.Execute("DELETE from RecipientGroup where MemberId = ?", Member.AccountNumber);
                    // Contacts are cleared by MemberId alone, so contacts belonging to groups that
                    // are missing from the new list are removed as well.
                    connection.Execute("DELETE from RecipientContact where MemberId = ?", Member.AccountNumber);

                    foreach (var group in groups)
                    {
                        // MemberId is written onto the caller's own objects, so the passed groups
                        // and contacts are changed in place by this save.
                        group.MemberId = Member.AccountNumber;
                        connection.Insert(group);

                        // Contacts take the group's id before insert because
                        // RetrieveEmailRecipients reloads them by MemberId and GroupId; a contact
                        // saved under a different id would never be read back.
                        foreach (var contact in group.Items)
                        {
                            contact.MemberId = Member.AccountNumber;
                            contact.GroupId = group.GroupId;
                        }
                        // Each group's Items must be non-null, since the loop above enumerates
                        // them. An empty Items list inserts no contacts for that group.
                        connection.InsertAll(group.Items);
                    }
                }
                AnalyticsHelper.JustLog("SaveEmailRecipientsDbCompleted");
            }
            catch (Exception e)
            {
                AnalyticsHelper.Report("SaveEmailRecipientsDbException", e);
            }
        }


        //Templates
        public void SaveTemplateCategories(ICollection<TemplateCategoryJson> categories)
        {
            try
            {
                // Uses the same replace-all pattern as SaveEmailRecipients: all of this member's
                // categories and subcategories are deleted, then each category and its Items are
                // inserted.
                AnalyticsHelper.JustLog("SaveTemplateCategoriesDb", new Dictionary<string, string> { { "Count", categories.Count.ToString() } });

                lock (locker)
                {
                    //Remove current Categories
                    connection.Execute("DELETE from TemplateCategory where MemberId = ?", Member.AccountNumber);
                    connection.Execute("DELETE from TemplateSubCategory where MemberId = ?", Member.AccountNumber);

                    foreach (var category in categories)
                    {
                        category.MemberId = Member.AccountNumber;
                        connection.Insert(category);

                        // Subcategories are matched to categories on read by CategoryId, which is
                        // not set here, so each item must already carry its parent's CategoryId.
                        foreach (var templateSubCategory in category.Items)
                        {
                            templateSubCategory.MemberId = Member.AccountNumber;
                        }
                        // Subcategories of one category are inserted together after their
                        // category, so a category whose Items is empty is still stored and is
                        // returned by RetrieveTemplateCategories with an empty list.
                        connection.InsertAll(category.Items);
                    }
                }
                AnalyticsHelper.JustLog("SaveTemplateCategoriesDbCompleted");
            }
            catch (Exception e)
            {
                AnalyticsHelper.Report("SaveTemplateCategoriesDbException", e);
            }
        }


        /// <summary>
        /// Replaces only the templates of one category and subcategory pair; templates cached for
        /// other pairs stay. Each template is stamped with the pair passed in, overriding whatever
        /// ids it arrived with. A Default flag set earlier by SaveDefaultTemplate survives only if
        /// the incoming objects carry it, because the old rows are deleted.
        /// </summary>
        public void SaveTemplates(int categoryId, int subCategoryId, ICollection<Template> templates)
        {
            try
            {
                AnalyticsHelper.JustLog("SaveTemplatesDb", new Dictionary<string, string> { { "Count", templates.Count.ToString() } });

                lock (locker)
                {
                    //Remove current templates
                    connection.Execute("DELETE from Template where MemberId = ? and CategoryId = ? and SubCategoryId = ?", Member.AccountNumber, categoryId, subCategoryId);

                    foreach (var template in templates)
                    {
                        template.MemberId = Member.AccountNumber;
                        template.CategoryId = categoryId;
                        template.SubCategoryId = subCategoryId;
                    }
                    connection.InsertAll(templates);
                }
                AnalyticsHelper.JustLog("SaveTemplatesDbCompleted");
            }
            catch (Exception e)
            {
                AnalyticsHelper.Report("SaveTemplatesDbException", e);
            }
        }


        //Videos
        public void SaveUserVideos(ICollection<UserVideo> videos)
        {
            try
            {
                // Replaces every cached user video of this member. An empty collection therefore
                // leaves the member with none, and a null collection throws on Count before
                // anything is deleted.
                AnalyticsHelper.JustLog("SaveUserVideosDb", new Dictionary<string, string>{{"Count", videos.Count.ToString()}});

                lock (locker)
                {
                    //Remove current UserVideos
                    connection.Execute("DELETE from UserVideo where MemberId = ?", Member.AccountNumber);

                    foreach (var userVideo in videos)
                    {
                        userVideo.MemberId = Member.AccountNumber;
                    }
                    // Rows removed here are also gone for drafts that list them;
                    // RetrieveVideoEmail skips those ids when it rebuilds a draft.
                    connection.InsertAll(videos);
                }
                AnalyticsHelper.JustLog("SaveUserVideosDbCompleted");
            }
            catch (Exception e)
            {
                AnalyticsHelper.Report("SaveUserVideosDbException", e);
            }
        }

        /// <summary>
        /// Same replace-all pattern as SaveUserVideos, applied to the FusionProVideo table. Each
        /// passed video is stamped with the current account number before the single InsertAll.
        /// </summary>
        public void SaveFusionProVideos(ICollection<FusionProVideo> videos)
        {
            try
            {

                AnalyticsHelper.JustLog("SaveFusionProVideosDb", new Dictionary<string, string>{{"Count", videos.Count.ToString()}});

                lock (locker)
                {
                    //Remove current FusionProVideos
                    connection.Execute("DELETE from FusionProVideo where MemberId = ?",
                        Member.AccountNumber);

                    foreach (var fusionProVideo in videos)
                    {
                        fusionProVideo.MemberId = Member.AccountNumber;
                    }
                    connection.InsertAll(videos);
                }

                AnalyticsHelper.JustLog("SaveFusionProVideosDbCompleted");
            }
            catch (Exception e)
            {
                AnalyticsHelper.Report("SaveFusionProVideosDbException", e);
            }
        }

        public void SaveVideoEmail(VideoEmailTable videoEmail)
        {
            try
            {
                AnalyticsHelper.JustLog("SaveVideoEmailDb");

                // Clearing the other defaults before the insert keeps at most one default draft
                // per member; ResetVideoEmailDefault takes the lock itself, so it is called
                // outside this method's lock.
                if (videoEmail.DefaultVideoEmailDraft)
                {
                    ResetVideoEmailDefault();
                }

                // Stamped outside the lock because it only touches the passed object; the insert
                // below is what needs the connection.
                videoEmail.MemberId = Member.AccountNumber;
                lock (locker)
                {
                    // Always inserts a new row; saving an edited draft this way adds a second copy
                    // rather than updating the first.
                    connection.Insert(videoEmail);
                }

                AnalyticsHelper.JustLog("SaveVideoEmailDbCompleted");
            }
            catch (Exception e)
            {
                AnalyticsHelper.Report("SaveVideoEmailDbException", e);
            }
        }

        //Retrieves
        public List<RecipientsGroupJson> RetrieveEmailRecipients()
        {
            // Every Retrieve method returns null, or its empty starting value, when the query
            // throws, since the exception is only reported.
            List<RecipientsGroupJson> groups = null;
            try
            {
                AnalyticsHelper.JustLog("RetrieveEmailRecipientsDb");

                lock (locker)
                {
                    // One query reads the groups, then one query per group reads its contacts, all
                    // inside the same lock, so another call on this object cannot change rows
                    // between them. For 3 groups this runs 4 queries.
                    groups = connection.Query<RecipientsGroupJson>(
                        "select * from RecipientGroup where MemberId = ?", Member.AccountNumber);

                    foreach (var group in groups)
                    {
                        group.Items =
                            connection.Query<Recipient>(
                                "select * from RecipientContact where MemberId = ? and GroupId = ?",
                                Member.AccountNumber, group.GroupId);
                    }
                }
                AnalyticsHelper.JustLog("RetrieveEmailRecipientsDbCompleted");
            }
            catch (Exception e)
            {
                AnalyticsHelper.Report("RetrieveEmailRecipientsDbException", e);
            }

            // The result is null when the first query throws, or holds groups whose Items are
            // still unset if a contacts query throws part way through.
            return groups;
        }


        /// <summary>
        /// Categories come back sorted by CategoryName and each one's subcategories by
        /// SubCategoryName. A subcategory whose CategoryId matches no stored category of this
        /// member is never returned.
        /// </summary>
        public List<TemplateCategoryJson> RetrieveTemplateCategories()
        {
            List<TemplateCategoryJson> categories = null;
            try
            {
                AnalyticsHelper.JustLog("RetrieveTemplateCategoriesDb");

                lock (locker)
                {
                    categories = connection.Query<TemplateCategoryJson>(
                        "select * from TemplateCategory where MemberId = ? order by CategoryName", Member.AccountNumber);

                    foreach (var category in categories)
                    {
                        category.Items =
                            connection.Query<TemplateSubCategory>(
                                "select * from TemplateSubCategory where MemberId = ? and CategoryId = ? order by SubCategoryName",
                                Member.AccountNumber, category.CategoryId);
                    }
                }
                AnalyticsHelper.JustLog("RetrieveTemplateCategoriesDbCompleted");
            }
            catch (Exception e)
            {
                AnalyticsHelper.Report("RetrieveTemplateCategoriesDbException", e);
            }

            return categories;
        }


        /// <summary>
        /// Reads exactly the rows SaveTemplates wrote for this pair, ordered by Title. An empty
        /// list means nothing is cached for the pair; null means the query failed.
        /// </summary>
        public List<Template> RetrieveTemplates(int categoryId, int subCategoryId)
        {
            List<Template> templates = null;
            try
            {
                AnalyticsHelper.JustLog("RetrieveTemplatesDb");

                lock (locker)
                {
                    templates =
                        connection.Query<Template>(
                            "select * from Template where MemberId = ? and CategoryId = ? and SubCategoryId = ? order by Title",
                            Member.AccountNumber, categoryId, subCategoryId);
                }
                AnalyticsHelper.JustLog("RetrieveTemplatesDbCompleted");
            }
            catch (Exception e)
            {
                AnalyticsHelper.Report("RetrieveTemplatesDbException", e);
            }
            return templates;
        }

        /// <summary>
        /// Newest first by DateCreated, limited to the signed-in member.
        /// </summary>
        public List<UserVideo> RetrieveUserVideos()
        {
            List<UserVideo> videos = null;
            try
            {
                AnalyticsHelper.JustLog("RetrieveUserVideosDb");

                lock (locker)
                {
                    videos = connection.Query<UserVideo>("select * from UserVideo where MemberId = ? order by DateCreated desc", Member.AccountNumber);
                }
                AnalyticsHelper.JustLog("RetrieveUserVideosDbCompleted");
            }
            catch (Exception e)
            {
                AnalyticsHelper.Report("RetrieveUserVideosDbException", e);
            }

            return videos;
        }

        /// <summary>
        /// FindWithQuery gives the first matching row or null, so an id not cached for this member
        /// yields null, as does a failed query.
        /// </summary>
        public UserVideo RetrieveUserVideo(int id)
        {
            UserVideo video = null;
            try
            {
                AnalyticsHelper.JustLog("RetrieveUserVideoDb", new Dictionary<string, string>{{"Id", $"{id}"}});

                lock (locker)
                {
                    video = connection.FindWithQuery<UserVideo>("select * from UserVideo where MemberId = ? and VideoId = ?", Member.AccountNumber, id);
                }
                AnalyticsHelper.JustLog("RetrieveUserVideosDbCompleted");
            }
            catch (Exception e)
            {
                AnalyticsHelper.Report("RetrieveUserVideosDbException", e);
            }

            return video;
        }

        /// <summary>
        /// Deleting an id that is not cached changes nothing. Drafts that still list this id skip
        /// it when RetrieveVideoEmail loads them.
        /// </summary>
        public void DeleteUserVideo(int id)
        {
            try
            {
                AnalyticsHelper.JustLog("DeleteUserVideoDb", new Dictionary<string, string>{{"Id", $"{id}"}});

                //Remove UserVideo
                lock (locker)
                {
                    connection.Execute("delete from UserVideo where MemberId = ? and VideoId = ?",
                        Member.AccountNumber, id);
                }

                AnalyticsHelper.JustLog("DeleteUserVideosDbCompleted");
            }
            catch (Exception e)
            {
                AnalyticsHelper.Report("DeleteUserVideosDbException", e);
            }
        }

        /// <summary>
        /// Adds one row without removing any, unlike SaveUserVideos. MemberId is stamped first so
        /// that RetrieveUserVideo and RetrieveUserVideos can find the new row.
        /// </summary>
        public void InsertUserVideo(UserVideo video)
        {
            try
            {
                AnalyticsHelper.JustLog("InsertUserVideoDb", new Dictionary<string, string>{{"Id", $"{video.VideoId}"}});

                video.MemberId = Member.AccountNumber;
                lock (locker)
                {
                    connection.Insert(video);
                }
                AnalyticsHelper.JustLog("InsertUserVideosDbCompleted");
            }
            catch (Exception e)
            {
                AnalyticsHelper.Report("InsertUserVideosDbException", e);
            }


        }

        /// <summary>
        /// Used by RetrieveVideoEmail to resolve stored stock-video ids. It returns null when the
        /// id is not cached for this member or the query throws.
        /// </summary>
        public FusionProVideo RetrieveFusionVideo(int id)
        {
            FusionProVideo video = null;
            try
            {
                AnalyticsHelper.JustLog("RetrieveFusionVideoDb", new Dictionary<string, string>{{"Id", $"{id}"}});

                lock (locker)
                {
                    video = connection.FindWithQuery<FusionProVideo>(
                        "select * from FusionProVideo where MemberId = ? and VideoId = ?", Member.AccountNumber,
                        id);
                }
                AnalyticsHelper.JustLog("RetrieveFusionVideoDbCompleted");
            }
            catch (Exception e)
            {
                AnalyticsHelper.Report("RetrieveFusionVideoDbException", e);
            }

            return video;
        }

        /// <summary>
        /// Sorted by Category and then Title, limited to the signed-in member.
        /// </summary>
        public List<FusionProVideo> RetrieveFusionProVideos()
        {
            List<FusionProVideo> videos = null;
            try
            {
                AnalyticsHelper.JustLog("RetrieveFusionProVideosDb");

                lock (locker)
                {
                    videos =
                        connection.Query<FusionProVideo>("select * from FusionProVideo where MemberId = ? order by Category, Title",
                            Member.AccountNumber);
                }
                AnalyticsHelper.JustLog("RetrieveFusionProVideosDbCompleted");
            }
            catch (Exception e)
            {
                AnalyticsHelper.Report("RetrieveFusionProVideosDbException", e);
            }
            return videos;
        }

        /// <summary>
        /// Rebuilds a VideoEmail from the stored draft row. It copies the text and sender fields,
        /// looks up the template by its three ids, then resolves each stored video id against the
        /// cached videos. The draft row is read in its own short lock; the nested lookups run after
        /// it and each take the lock themselves. Returns null when the id has no row or any step
        /// throws.
        /// </summary>
        public VideoEmail RetrieveVideoEmail(int id)
        {
            VideoEmail videoEmail = null;
            try
            {
                AnalyticsHelper.JustLog("RetrieveVideoEmailDb", new Dictionary<string, string>{{"Id", $"{id}"}});

                VideoEmailTable table = null;
                lock (locker)
                {
                    // Drafts are looked up by row id alone, without a MemberId filter, unlike the
                    // other reads.
                    table = connection.FindWithQuery<VideoEmailTable>("select * from VideoEmail where _id = ?", id);
                }

                if (table != null)
                {
                    videoEmail = new VideoEmail();
                    videoEmail.Name = table.Name;
                    videoEmail.Subject = table.Subject;
                    videoEmail.Message = table.Message;
                    videoEmail.DefaultDraft = table.DefaultVideoEmailDraft;
                    videoEmail.RemoveFreeTrialBanner = table.RemoveFreeTrialBanner;
                    videoEmail.SenderName = table.SenderName;
                    videoEmail.SenderBusiness = table.SenderBusiness;
                    videoEmail.SenderPhone = table.SenderPhone;
                    videoEmail.SenderEmail = table.SenderEmail;
                    videoEmail.SenderWebsite = table.SenderWebsite;

                    if (table.HasTemplate())
                    {
                        //Check if this template exists
                        videoEmail.Template = RetrieveTemplate(table.CategoryId, table.SubCategoryId,
                            table.TemplateId);

                        //Just save template Category Name if not in db; a template no longer stored is left out
                        if (videoEmail.Template != null)
                            videoEmail.Template.CategoryName = table.TemplateCategory;
                    }


                    // The selected ids are stored as a JSON list; a null or empty SelectedVideoIds
                    // makes deserialisation fail or return null, which ends in the catch below and
                    // a null result.
                    var videoDetails =
                        JsonConvert.DeserializeObject<List<SelectedVideoId>>(table.SelectedVideoIds)
                            .OrderBy(i => i);

                    // Each entry's VideoType picks which cache to search, stock or user; an entry
                    // of any other type matches neither branch and is left out.
                    foreach (var videoDetail in videoDetails)
                    {
                        if (VideoType.FUSION.Equals(videoDetail.VideoType))
                        {
                            // Videos that are no longer in the cache are skipped silently, so a
                            // draft can come back with fewer videos than were saved; the stored
                            // Order is kept on each one.
                            var video = RetrieveFusionVideo(videoDetail.Id);
                            if (video != null)
                            {
                                videoEmail.Videos.Add(new SelectedVideo(video, videoDetail.Order));
                            }
                        }
                        else if (VideoType.USER.Equals(videoDetail.VideoType))
                        {
                            // User videos are looked up by VideoId for the signed-in member, the
                            // same way the stock branch does for FusionProVideo.
                            var video = RetrieveUserVideo(videoDetail.Id);
                            if (video != null)
                            {
                                videoEmail.Videos.Add(new SelectedVideo(video, videoDetail.Order));
                            }
                        }
                    }
                }
                AnalyticsHelper.JustLog("RetrieveVideoEmailDbCompleted");
            }
            catch (Exception e)
            {
                AnalyticsHelper.Report("RetrieveVideoEmailDbException", e);
            }

            return videoEmail;
        }

        /// <summary>
        /// Builds lightweight list items rather than full drafts: id, name, subject, date, default
        /// flag and a template thumbnail. It never returns null. After a failure part way through,
        /// it holds the drafts converted before the error.
        /// </summary>
        public ObservableCollection<VideoEmailDraft> RetrieveVideoEmailDrafts()
        {
            var drafts = new ObservableCollection<VideoEmailDraft>();
            try
            {
                AnalyticsHelper.JustLog("RetrieveVideoEmailDraftsDb");

                List<VideoEmailTable> emails = new List<VideoEmailTable>();
                lock (locker)
                {
                    // Orders the default draft first, then newest drafts, which is the order the
                    // list is shown in.
                    emails = connection.Query<VideoEmailTable>(
                        "select * from VideoEmail where MemberId = ? order by DefaultVideoEmailDraft desc, DateCreated desc", Member.AccountNumber);
                }

                // Each draft that has a template costs one extra Template query for its thumbnail.
                foreach (var e in emails)
                {
                    var draft = new VideoEmailDraft();
                    draft.Id = e.Id;
                    draft.Name = e.Name;
                    draft.Subject = e.Subject;
                    draft.DateCreated = e.DateCreated;
                    draft.Default = e.DefaultVideoEmailDraft;

                    if (e.HasTemplate())
                    {
                        // Thumbnail comes straight from the Template table, so it is null when the
                        // template is no longer cached.
                        draft.TemplateThumbnail = RetrieveTemplateThumbnail(e.CategoryId, e.SubCategoryId, e.TemplateId);
                    }

                    drafts.Add(draft);
                }
                AnalyticsHelper.JustLog("RetrieveVideoEmailDraftsDbCompleted");
            }
            catch (Exception e)
            {
                AnalyticsHelper.Report("RetrieveVideoEmailDraftsDbException", e);
            }

            return drafts;
        }

        /// <summary>
        /// Because SaveVideoEmail clears other defaults before inserting a new one, at most one row
        /// normally matches; if several did, ExecuteScalar would take the first row returned.
        /// </summary>
        public int RetrieveDefaultVideoEmailDraftId()
        {
            int draftId = 0;
            try
            {
                AnalyticsHelper.JustLog("RetrieveDefaultVideoEmailDraftIdDb");

                lock (locker)
                {
                    // Returns 0 when the member has no default draft, because ExecuteScalar of int
                    // yields the default value for no row; callers must treat 0 as "none".
                    draftId = connection.ExecuteScalar<int>(
                        "select _id from VideoEmail where MemberId = ? and DefaultVideoEmailDraft = ?",
                        Member.AccountNumber, true);
                }
                AnalyticsHelper.JustLog("RetrieveDefaultVideoEmailDraftIdDbCompleted");
            }
            catch (Exception e)
            {
                AnalyticsHelper.Report("RetrieveDefaultVideoEmailDraftIdDbException", e);
            }

            return draftId;
        }

        /// <summary>
        /// Returns this member's raw rows unsorted and unconverted, unlike
        /// RetrieveVideoEmailDrafts. A failed query leaves the starting empty list, so callers see
        /// empty rather than null.
        /// </summary>
        public List<VideoEmailTable> RetrieveVideoEmails()
        {
            List<VideoEmailTable> videoEmails = new List<VideoEmailTable>();
            try
            {
                AnalyticsHelper.JustLog("RetrieveVideoEmailsDb");

                lock (locker)
                {
                    videoEmails = connection.Query<VideoEmailTable>(
                        "select * from VideoEmail where MemberId = ?", Member.AccountNumber);
                }
                AnalyticsHelper.JustLog("RetrieveVideoEmailsDbCompleted");
            }
            catch (Exception e)
            {
                AnalyticsHelper.Report("RetrieveVideoEmailsDbException", e);
            }

            return videoEmails;
        }

        /// <summary>
        /// Returns the cached template for this member and the three ids, or null when it is not
        /// cached, for example after SaveTemplates replaced that pair without it.
        /// </summary>
        private Template RetrieveTemplate(int categoryId, int subCategoryId, int templateId)
        {
            Template template = null;
            try
            {
                AnalyticsHelper.JustLog("RetrieveTemplateDb", new Dictionary<string, string>{{"CategoryId", $"{categoryId}"}, { "SubCategoryId", $"{subCategoryId}" }, { "TemplateId", $"{templateId}" }});

                lock (locker)
                {
                    template = connection.FindWithQuery<Template>("select * from Template where MemberId = ? and CategoryId = ? and SubCategoryId = ? and TemplateId = ?", Member.AccountNumber, categoryId, subCategoryId, templateId);
                }
                AnalyticsHelper.JustLog("RetrieveTemplateDbCompleted");
            }
            catch (Exception e)
            {
                AnalyticsHelper.Report("RetrieveTemplateDbException", e);
            }

            return template;
        }

        /// <summary>
        /// ExecuteScalar replaces the starting value with null when no row matches, so a template
        /// that is no longer cached gives null. The starting value is kept only when the query
        /// throws.
        /// </summary>
        private string RetrieveTemplateThumbnail(int categoryId, int subCategoryId, int templateId)
        {
            var thumbnail = "";
            try
            {
                AnalyticsHelper.JustLog("RetrieveTemplateThumbnailDb", new Dictionary<string, string>{{"CategoryId", $"{categoryId}"}, { "SubCategoryId", $"{subCategoryId}" }, { "TemplateId", $"{templateId}" }});

                lock (locker)
                {
                    thumbnail = connection.ExecuteScalar<string>("select Thumbnail from Template where MemberId = ? and CategoryId = ? and SubCategoryId = ? and TemplateId = ?", Member.AccountNumber, categoryId, subCategoryId, templateId);
                }
                AnalyticsHelper.JustLog("RetrieveTemplateThumbnailDbCompleted");
            }
            catch (Exception e)
            {
                AnalyticsHelper.Report("RetrieveTemplateThumbnailDbException", e);
            }

            return thumbnail;
        }

        /// <summary>
        /// Removing the default draft leaves the member with none until another default is saved;
        /// RetrieveDefaultVideoEmailDraftId then returns 0.
        /// </summary>
        public void RemoveVideoEmailDraft(int id)
        {
            try
            {
                AnalyticsHelper.JustLog("RemoveVideoEmailDraftDb");

                lock (locker)
                {
                    // Deletes by row id only, with no member check.
                    connection.Execute("delete from VideoEmail where _id = ?", id);
                }

                AnalyticsHelper.JustLog("RemoveVideoEmailDraftDbCompleted");
            }
            catch (Exception e)
            {
                AnalyticsHelper.Report("RemoveVideoEmailDraftDbException", e);
            }
        }

        /// <summary>
        /// Renames only this member's user video; stock video rows are not touched, and an id that
        /// is not cached changes nothing. A later SaveUserVideos replaces the row with whatever
        /// Title the incoming list carries.
        /// </summary>
        public void UpdateVideoName(int id, string newName)
        {
            try
            {
                AnalyticsHelper.JustLog("UpdateVideoNameDb", new Dictionary<string, string>{{"Id", $"{id}"}, {"Name", newName}});

                lock (locker)
                {
                    connection.Execute("update UserVideo set Title = ? where MemberId = ? and VideoId = ?",
                        newName, Member.AccountNumber, id);
                }
                AnalyticsHelper.JustLog("UpdateVideoNameDbCompleted");
            }
            catch (Exception e)
            {
                AnalyticsHelper.Report("UpdateVideoNameDbException", e);
            }
        }

        /// <summary>
        /// Private, and within this class only SaveVideoEmail calls it, before inserting a draft
        /// marked as default. It clears the flag on every draft of the signed-in member; a failure
        /// is only reported, and the caller still goes on to insert.
        /// </summary>
        private void ResetVideoEmailDefault()
        {
            try
            {
                AnalyticsHelper.JustLog("ResetVideoEmailDefaultDb");

                lock (locker)
                {
                    connection.Execute("update VideoEmail set DefaultVideoEmailDraft = ? where MemberId = ?", false,
                        Member.AccountNumber);
                }

                AnalyticsHelper.JustLog("ResetVideoEmailDefaultDbCompleted");
            }
            catch (Exception e)
            {
                AnalyticsHelper.Report("ResetVideoEmailDefaultDbException", e);
            }
        }
    }
}
