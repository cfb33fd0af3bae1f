// Stand-in for Xam.Plugin.Media (not served here). The device stand-in hands it the photo file
// that the next camera shot or album pick returns (Device.GivePhoto); with none given, the user
// has cancelled and null comes back. A camera shot is copied to Directory/Name under the app's
// files, as the real camera stores it; a pick returns the given file itself.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Small, Medium, Large, Full, Custom, MaxWidthHeight }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public int MaxWidthHeight { get; set; }
    }

    public class StoreCameraMediaOptions : PickMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public int CompressionQuality { get; set; } = 100;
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

namespace Plugin.Media
{
    public class MediaImplementation
    {
        string nextPhoto;

        /// <summary>What the next TakePhotoAsync or PickPhotoAsync returns (the device's file).</summary>
        public void GivePhoto(string path) => nextPhoto = path;

        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;
        public bool IsPickPhotoSupported => true;

        public Task<bool> Initialize() => Task.FromResult(true);

        string Take()
        {
            var path = nextPhoto;
            nextPhoto = null;
            return path != null && File.Exists(path) ? path : null;
        }

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            var source = Take();
            if (source == null) return Task.FromResult<MediaFile>(null);
            var dir = Path.Combine(Path.GetTempPath(), "telteBex-files", options?.Directory ?? "");
            Directory.CreateDirectory(dir);
            var target = Path.Combine(dir, options?.Name ?? Path.GetFileName(source));
            File.Copy(source, target, true);
            return Task.FromResult(new MediaFile(target));
        }

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            var source = Take();
            return Task.FromResult(source == null ? null : new MediaFile(source));
        }
    }

    public static class CrossMedia
    {
        public static MediaImplementation Current { get; } = new MediaImplementation();
    }
}
