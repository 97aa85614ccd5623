using System;

namespace OnTheGo.Constants
{
    /// <summary>
    /// Constants related to our web services
    /// </summary>
    public static class WebServices
    {
        #region Endpoints

        /// <summary>
        /// Production endpoint
        /// </summary>
        public const string Prod = "https://api-v3.service.example";

        /// <summary>
        /// Cert endpoint
        /// </summary>
        public const string Cert = "https://cert-api-v3.service.example";

        /// <summary>
        /// Production endpoint for version 4 APIs
        /// Version 4 endpoints do not use any path like /v3
        /// </summary>
        public const string ProdV4 = "https://api.service.example";

        /// <summary>
        /// Cert endpoint for version 4 APIs.
        /// Version 4 endpoints do not use any path like /v4
        /// </summary>
        public const string CertV4 = "https://api.service-cert.example";

        #endregion

        /// <summary>
        /// Base mobile URL. 
        /// </summary>
        public const string Host = Prod;

        /// <summary>
        /// Mobile URL for API version 4 resources
        /// </summary>
        public const string HostV4 = ProdV4;

        /// <summary>
        /// Endpoint to retrieve security token
        /// Pass AccountNumber, Password and Timeout as the body
        /// </summary>
        public const string PostLogin = HostV4 + "/auth-token";

        /// <summary>
        /// Constant client should use to name the form parameters sent for the account number
        /// </summary>
        public const string PostLoginAccountNumberParam = "accountNumber";

        /// <summary>
        /// Constant client should use to name the form parameters sent for the password
        /// </summary>
        public const string PostLoginPasswordParam = "password";

        /// <summary>
        /// Constant client should use to name the form parameters sent for timeout
        /// </summary>
        public const string PostLoginTimeoutParam = "timeout";

        /// <summary>
        /// {0} is the auth token. Version 4 paths hang directly off HostV4 with no version segment.
        /// </summary>
        public const string GetUserViaAuthToken = HostV4 + "/auth-token/{0}";
        /// <summary>
        /// Version 4 account resource, built on HostV4 like PostLogin.
        /// </summary>
        public const string Account = HostV4 + "/account";
        /// <summary>
        /// Version 4 user resource. Because Host and HostV4 are consts, switching to the Cert hosts
        /// changes every derived URL at compile time.
        /// </summary>
        public const string User = HostV4 + "/user";

        /// <summary>
        /// Endpoint to reset a password for a given account name.
        /// Address must be appended with The AccountName as uid in a query string
        /// </summary>
        public const string ResetPassword = @"https://ssl.company.example/secure/app/login/_pwd.asp";

        /// <summary>
        /// The url parameter for the resetpassword endpoint
        /// </summary>
        public const string ResetPasswordParameter = "uid";

        /// <summary>
        /// Endpoint to get all current Categories
        /// </summary>
        public const string TemplateCategories = Prod + "/video-email/categories?includes=subcategories&limit=250";

        /// <summary>
        /// Endpoint to get templates for the user. Replace {0} with the categoryId and {1} with the subcategoryId
        /// </summary>
        public const string TemplateList = Prod + "/video-email/templates?filters[category_id]={0}&filters[subcategory_id]={1}&limit=250";

        /// <summary>
        /// We need this endpoiint to resolve the multiple category ids issue.
        /// Endpoint to get templates for the user. Replace {0} with the categoryId
        /// </summary>
        public const string TemplatesByCategoryId = Prod + "/video-email/templates?filters[category_id]={0}&limit=250";

        /// <summary>
        /// Endpoint to get the custom templates for the user. Replace {0} with the userId
        /// </summary>
        public const string CustomTemplateList = Prod + "/user/{0}/video-email/templates/custom?limit=250";

        /// <summary>
        /// Endpoint to get the saved templates for the user. Replace {0} with the userId
        /// </summary>
        public const string SavedTemplatelist = Prod + "/user/{0}/video-email/templates/saved?limit=250";

        /// <summary>
        /// Endpoint to get the thumbnail for templates if the path given is not a full url.
        /// </summary>
        public const string ThumbnailUrl = "http://cdn.company.example{0}";

        /// <summary>
        /// Endpoint to get the thumbnail for user uploaded videos if the path given is not a full url
        /// </summary>
        public const string UserVideoThumbnailUrl = "http://cdn.company.example{0}";

        /// <summary>
        /// Base Url for legacy videos. Paths are not consistent, but can be appended to this for a complete URL.
        /// </summary>
        public const string LegacyVideoUrl = "http://users.cf.company.example/";

        /// <summary>
        /// Pattern for legacy thumbnail paths. Style users had before the API existed
        /// </summary>
        public const string LegacyThumbnail = "http://cdn.of.company.example/members/thumb/{0}.png";

        /// <summary>
        /// Endpoint to get all of the contact groups as well as contacts of a user, replace {0} with userId
        /// </summary>
        public const string Contacts = Prod + "/user/{0}/contacts/groups?includes=contacts&limit=250";

        /// <summary>
        /// Endpoint to upload the modified contacts for a user, replace {0} with userId
        /// </summary>
        public const string ContactsUpload = Prod + "/user/{0}/contacts";

        /// <summary>
        /// Required Parameter Name for the new/edited contacts
        /// </summary>
        public const string ContactsUploadParameter = "contacts";

        /// <summary>
        /// Endpoint to update user profile information. Pass in user parameters to be changed. Replace {0} with userId
        /// </summary>
        public const string UserInfoUpdate = Prod + "/user/{0}";

        /// <summary>
        /// Parameter Name for business
        /// </summary>
        public const string UserInfoCompanyParameter = "company";

        /// <summary>
        /// Pararameter Name for phone number
        /// </summary>
        public const string UserInfoPhoneParameter = "phone_number";

        /// <summary>
        /// Parameter Name for email address
        /// </summary>
        public const string UserInfoEmailParameter = "email_address";

        /// <summary>
        /// Endpoint to get templates for the account. Paths are not consistent, but can be appended to the Legacy Video Url for a complete URL.
        /// </summary>
        public const string FusionProVideos = Prod + "/corporate/files/videos?includes=category&limit=250";

        /// <summary>
        /// Endpoint to get all of the user videos
        /// </summary>
        public const string UserVideos = Prod + "/user/{0}/files/videos?limit=250";

        /// <summary>
        /// Endpoint to edit user videos
        /// </summary>
        public const string EditUserVideo = Prod + "/user/{0}/files/videos/{1}";

        /// <summary>
        /// Form parameter for user videos
        /// </summary>
        public const string EditUserVideoTitleParameter = "name";

        /// <summary>
        /// Endpoint to delete user videos
        /// </summary>
        public const string DeleteUserVideo = Prod + "/user/{0}/files/videos/{1}";

        /// <summary>
        /// Url for uploading videos
        /// </summary>
        public const string VideoUpload = Prod + "/user/{0}/files/videos";

        /// <summary>
        /// URL for Sending Video Emails
        /// </summary>
        public const string SendVideoEmail = Prod + "/user/{0}/video-email/";

        /// <summary>
        /// Required Parameter for list of videos, as Array of Integers
        /// </summary>
        public const string SendVideoEmailVideosParameter = "videos";

        /// <summary>
        /// Required Parameter for id of template
        /// </summary>
        public const string SendVideoEmailTemplateParameter = "template";

        /// <summary>
        /// Required Parameter for list of recipients for email, Array of email addresses
        /// </summary>
        public const string SendVideoEmailRecipientsParameter = "recipients";

        /// <summary>
        /// Required Parameter for list of groups
        /// </summary>
        public const string SendVideoEmailGroupsParameter = "groups";

        /// <summary>
        /// Required Parameter for email subject
        /// </summary>
        public const string SendVideoEmailSubjectParameter = "subject";

        /// <summary>
        /// Required Parameter for the email message body
        /// </summary>
        public const string SendVideoEmailMessageParameter = "message";

        /// <summary>
        /// Required Parameter for the sender(user) of this email, full name is required
        /// </summary>
        public const string SendVideoEmailSenderNameParameter = "name";

        /// <summary>
        /// Required Parameter for the sender(user) of this email, business is required
        /// </summary>
        public const string SendVideoEmailSenderBusinessParameter = "company";

        /// <summary>
        /// Required Parameter for the sender(user) of this email, phone number is required
        /// </summary>
        public const string SendVideoEmailSenderPhoneParameter = "phone_number";

        /// <summary>
        /// Required Parameter for the sender(user) of this email, email is required
        /// </summary>
        public const string SendVideoEmailSenderEmailParameter = "email_address";

        /// <summary>
        /// Optional Parameter for the sender(user) of this email
        /// </summary>
        public const string SendVideoEmailSenderWebsiteParameter = "website";

        /// <summary>
        /// Optional Parameter to show Free Trial Banner on a video email, mainly used by resellers
        /// </summary>
        public const string SendVideoEmailShowFreeTrialBannerParameter = "show_trial_banner";
    }
}
