/*
 * Lists the four actions an EditVideo callback can request for a video.
 */
namespace OnTheGo.Pages
{
    public enum Operation { EditTitle, Remove, Delete, ShowError }
}
