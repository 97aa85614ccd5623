/*
 * Callback signature that receives a SelectedVideo and the Operation to apply to it.
 */
using OnTheGo.Models;

namespace OnTheGo.Pages
{
    public delegate void EditVideo(SelectedVideo video, Operation type);
}
