/*
 * Declares VideoState, with four status values, and VideoType, which separates FUSION videos from
 * USER videos.
 */
namespace OnTheGo.Models
{
    public enum VideoState
    {
        NEW,
        UPLOADED,
        PENDING,
        ERROR
    }

    public enum VideoType
    {
        FUSION,
        USER
    }
}
