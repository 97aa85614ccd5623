/*
 * Callback signature that takes a video's integer id and its title.
 */
namespace OnTheGo.Pages
{
    public delegate void DeleteUserVideo(int id, string title);
}
