// Stand-in for Plugin.Media (Xam.Plugin.Media): the phone's video gallery and camera.
// Here the gallery is the folder named by ONTHEGO_MEDIA_DIR; its newest video (.mp4 .mov .m4v)
// is what the user picks, and also what the camera "records". The app gets a copy in
// ONTHEGO_DATA_DIR/Media (it deletes that copy after uploading; the gallery original stays).
// With no gallery folder, or no video in it, the user has nothing to pick: the result is null.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum VideoQuality
    {
        Low
    }

    public class StoreVideoOptions
    {
        public VideoQuality Quality { get; set; }

        /// <summary>True: the recording is also put into the gallery folder (the album).</summary>
        public bool SaveToAlbum { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        /// <summary>Full path of the app's copy of the video.</summary>
        public string Path { get; }
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static MediaImplementation Current { get; } = new MediaImplementation();
    }

    public class MediaImplementation
    {
        private static readonly string[] VideoExtensions = { ".mp4", ".mov", ".m4v" };

        public bool IsPickVideoSupported => true;

        public bool IsTakeVideoSupported => true;

        public Task<bool> Initialize() => Task.FromResult(true);

        /// <summary>Copies the gallery's newest video into ONTHEGO_DATA_DIR/Media; null when there is none.</summary>
        public Task<MediaFile> PickVideoAsync()
        {
            return Task.Run(() =>
            {
                var source = NewestGalleryVideo();
                if (source == null)
                    return null;
                var copy = UniquePath(MediaFolder(), Path.GetFileName(source));
                File.Copy(source, copy);
                return new MediaFile(copy);
            });
        }

        /// <summary>
        /// "Records" the gallery's newest video as VID_yyyyMMdd_HHmmss_fff.mp4 in ONTHEGO_DATA_DIR/Media,
        /// and also into the gallery when options.SaveToAlbum; null when there is nothing to record.
        /// </summary>
        public Task<MediaFile> TakeVideoAsync(StoreVideoOptions options)
        {
            return Task.Run(() =>
            {
                var source = NewestGalleryVideo();
                if (source == null)
                    return null;
                var name = "VID_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".mp4";
                var recording = UniquePath(MediaFolder(), name);
                File.Copy(source, recording);
                if (options != null && options.SaveToAlbum)
                    File.Copy(recording, UniquePath(GalleryFolder(), Path.GetFileName(recording)));
                return new MediaFile(recording);
            });
        }

        private static string GalleryFolder() => Environment.GetEnvironmentVariable("ONTHEGO_MEDIA_DIR");

        private static string NewestGalleryVideo()
        {
            var gallery = GalleryFolder();
            if (string.IsNullOrEmpty(gallery) || !Directory.Exists(gallery))
                return null;
            return new DirectoryInfo(gallery).GetFiles()
                .Where(f => VideoExtensions.Contains(f.Extension.ToLowerInvariant()))
                .OrderByDescending(f => f.LastWriteTimeUtc)
                .Select(f => f.FullName)
                .FirstOrDefault();
        }

        /// <summary>ONTHEGO_DATA_DIR/Media (LocalApplicationData/OnTheGo/Media when unset), created here.</summary>
        private static string MediaFolder()
        {
            var dataDir = Environment.GetEnvironmentVariable("ONTHEGO_DATA_DIR");
            if (string.IsNullOrEmpty(dataDir))
                dataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "OnTheGo");
            var folder = Path.Combine(dataDir, "Media");
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>folder/name, or folder/name_1.ext, name_2.ext ... when that file already exists.</summary>
        private static string UniquePath(string folder, string name)
        {
            var path = Path.Combine(folder, name);
            for (var i = 1; File.Exists(path); i++)
                path = Path.Combine(folder, Path.GetFileNameWithoutExtension(name) + "_" + i + Path.GetExtension(name));
            return path;
        }
    }
}
