/*
 * Holds template category and subcategory ids, with the negative ones grouped apart from the
 * positive ones.
 */
namespace OnTheGo.Constants
{
    public class TemplateId
    {
        public const int MyTemplatesCategoryId = -10000;
        public const int CustomTemplatesSubCategoryId = -10001;
        public const int SavedTemplatesSubCategoryId = -10002;

        public const int OpportunityTemplatesCategoryId = 1025;
        public const int ProductTemplatesCategoryId = 1009;

        public const int MlmTemplateCategoryId = 1082;
    }
}
