/*
 * Getters for one video's id, title, thumbnail URL, creation date, URL, delete permission and
 * orientation.
 */
namespace OnTheGo.Models
{
    public interface IVideoCellItem
    {
        int GetId();

        string GetTitle();

        string GetThumbnailUrl();

        string GetDateCreated();

        string GetUrl();

        bool CanDelete();

        bool IsLandscape();
    }
}
