// Stand-in for the Plugin.Media photo plugin: only the members the app calls.
// The device's camera and gallery are a picture file on this machine, named by the environment variable SPA_PHOTO_FILE
// (read at each call); unset, empty or a missing file is a cancelled pick (null). PhotoSize is accepted but not applied.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new FileMedia();
    }

    internal class FileMedia : IMedia
    {
        public bool IsPickPhotoSupported => true;
        public bool IsTakePhotoSupported => true;
        public bool IsCameraAvailable => true;

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Task.FromResult(Find());

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(Find());

        private static MediaFile Find()
        {
            var path = Environment.GetEnvironmentVariable("SPA_PHOTO_FILE");
            return !string.IsNullOrEmpty(path) && File.Exists(path) ? new MediaFile(Path.GetFullPath(path)) : null;
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        bool IsPickPhotoSupported { get; }
        bool IsTakePhotoSupported { get; }
        bool IsCameraAvailable { get; }
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }

    public enum PhotoSize
    {
        Small,
        Medium,
        Large,
        Full
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
    }

    public class StoreCameraMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);
    }
}
