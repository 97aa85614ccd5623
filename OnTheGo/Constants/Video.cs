/*
 * Holds video limits and settings as constants.
 */
namespace OnTheGo.Constants
{
    public class Video
    {
        public const int ThumbnailCacheDays = 30;
        public const string FileExtension = ".mp4";
        public const int ThumbnailSnapshotSecond = 3;
        public const int MaxVideoCount = 25;
        /// <summary>
        /// 495 × 1024 × 1024 gives 519,045,120 bytes, and the L suffix makes the product a long.
        /// </summary>
        public const long MaxVideoSize = 495L * 1024 * 1024;
    }
}
