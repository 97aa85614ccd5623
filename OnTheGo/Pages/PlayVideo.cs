/*
 * Callback signature that receives the IVideoCellItem to play.
 */
namespace OnTheGo.Pages
{
    public delegate void PlayVideo( Models.IVideoCellItem video);
}
