// Stand-in for Xamarin.CommunityToolkit (CameraView, MediaCapturedEventArgs, CameraCaptureMode): the shutter takes
// the next file given to the device (Xamarin.Essentials.StandIn.DeviceHost), or fails when none is queued.
using System;
using System.IO;
using Xamarin.Essentials.StandIn;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// What the camera captures.
    /// </summary>
    public enum CameraCaptureMode
    {
        Photo
    }

    /// <summary>
    /// A captured photo.
    /// </summary>
    public class MediaCapturedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments for the photo at the path with its bytes.
        /// </summary>
        public MediaCapturedEventArgs(string path, byte[] imageData)
        {
            Path = path;
            ImageData = imageData;
        }

        /// <summary>
        /// The photo's file path.
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// The photo's bytes.
        /// </summary>
        public byte[] ImageData { get; }
    }

    /// <summary>
    /// A live camera view that takes photos.
    /// </summary>
    public class CameraView : View
    {
        /// <summary>
        /// What Shutter captures.
        /// </summary>
        public CameraCaptureMode CaptureMode { get; set; }

        /// <summary>
        /// Raised with the photo after Shutter.
        /// </summary>
        public event EventHandler<MediaCapturedEventArgs> MediaCaptured;

        /// <summary>
        /// Raised with a message when Shutter has nothing to capture.
        /// </summary>
        public event EventHandler<string> MediaCaptureFailed;

        /// <summary>
        /// Raised with true when the view is placed on a page (the camera is ready), false when it is removed.
        /// </summary>
        public event EventHandler<bool> OnAvailable;

        /// <summary>
        /// Takes a photo: the next file given to the device, else reports the failure.
        /// </summary>
        public void Shutter()
        {
            if (DeviceHost.TryTakeFile(out string path))
            {
                byte[] data = File.ReadAllBytes(path);
                DeviceHost.ReportActivity("Camera: photo taken from " + path);
                MediaCaptured?.Invoke(this, new MediaCapturedEventArgs(path, data));
            }
            else
            {
                DeviceHost.ReportActivity("Camera: no photo given, capture failed");
                MediaCaptureFailed?.Invoke(this, "No photo was given to the camera.");
            }
        }

        /// <summary>
        /// Reports the camera as available while the view has a parent.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            OnAvailable?.Invoke(this, Parent != null);
        }
    }
}
