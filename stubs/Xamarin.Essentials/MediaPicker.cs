// Stand-in for Xamarin.Essentials (MediaPicker, MediaPickerOptions, FileResult): the camera returns the next file
// the device was given (DeviceHost.EnqueueFile), copied as a new capture file, or null (cancelled) when none is queued.
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials.StandIn;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Options for a capture.
    /// </summary>
    public class MediaPickerOptions
    {
        /// <summary>
        /// The title shown while capturing.
        /// </summary>
        public string Title { get; set; }
    }

    /// <summary>
    /// A file the device produced.
    /// </summary>
    public class FileResult
    {
        /// <summary>
        /// Describes the file at the given path; the content type follows the file's extension.
        /// </summary>
        public FileResult(string fullPath)
        {
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
            ContentType = ContentTypeOf(fullPath);
        }

        /// <summary>
        /// The full path of the file.
        /// </summary>
        public string FullPath { get; }

        /// <summary>
        /// The file's name without its folder.
        /// </summary>
        public string FileName { get; }

        /// <summary>
        /// The MIME type, e.g. image/jpeg.
        /// </summary>
        public string ContentType { get; }

        /// <summary>
        /// Opens the file for reading.
        /// </summary>
        public Task<Stream> OpenReadAsync()
        {
            return Task.FromResult<Stream>(File.OpenRead(FullPath));
        }

        private static string ContentTypeOf(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".jpg":
                case ".jpeg":
                    return "image/jpeg";
                case ".png":
                    return "image/png";
                case ".gif":
                    return "image/gif";
                case ".mp4":
                    return "video/mp4";
                case ".mov":
                    return "video/quicktime";
                default:
                    return "application/octet-stream";
            }
        }
    }

    /// <summary>
    /// Takes photos and videos with the device camera.
    /// </summary>
    public static class MediaPicker
    {
        /// <summary>
        /// Whether the device can capture: always true here.
        /// </summary>
        public static bool IsCaptureSupported
        {
            get { return true; }
        }

        /// <summary>
        /// Returns the next file given to the device as a new photo, or null when none was given.
        /// </summary>
        public static Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null)
        {
            return Task.FromResult(Capture("photo"));
        }

        /// <summary>
        /// Returns the next file given to the device as a new video, or null when none was given.
        /// </summary>
        public static Task<FileResult> CaptureVideoAsync(MediaPickerOptions options = null)
        {
            return Task.FromResult(Capture("video"));
        }

        private static FileResult Capture(string kind)
        {
            if (!DeviceHost.TryTakeFile(out string source))
            {
                DeviceHost.ReportActivity($"Camera: no {kind} given, cancelled");
                return null;
            }

            // The app deletes a capture after uploading it, so it gets a copy, as a real camera writes a new file.
            string folder = Path.Combine(Path.GetTempPath(), "PelvoFen-captures");
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, Guid.NewGuid().ToString("N") + Path.GetExtension(source));
            File.Copy(source, path);
            DeviceHost.ReportActivity($"Camera: {kind} taken from {source}");
            return new FileResult(path);
        }
    }
}
