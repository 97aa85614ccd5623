/*
 * Callback signature that receives a VideoEmailDraft; VideoEmailDraftCell calls it from its remove
 * controls.
 */
using OnTheGo.Models;

namespace OnTheGo.Pages
{
    public delegate void RemoveDraft(VideoEmailDraft draft);
}
