/*
 * Callback signature that receives only the integer id of a draft.
 */
namespace OnTheGo.Pages
{
    public delegate void LoadDraft(int id);
}
