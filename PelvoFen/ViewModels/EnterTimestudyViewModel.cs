/*
 * Holds the state of a time-study entry form. BindPage loads a request and splits its existing
 * media into photo and video lists, the two capture methods append new camera captures to those
 * lists, and CreateTimestudy merges them back into the request and sends it. The request, both
 * media lists and the start time are shared through properties that raise change notifications.
 * BindPage must run before capture or submit, because those methods read Request, PhotoSourceList
 * and VideoSourceList, which start out null. Errors are shown through the message service and
 * turned into a false result instead of being thrown.
 */
using PelvoFen.Api.ViewModels;
using PelvoFen.Api.Requests;
using PelvoFen.Api.Responses;
using PelvoFen.Helpers;
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Timers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelvoFen.Api;
using System.Threading.Tasks;
using Xamarin.Essentials;
using System.IO;

namespace PelvoFen.ViewModels
{
    public class EnterTimestudyViewModel : BaseViewModel
    {
        #region Variables
        /// <summary>
        /// Set by BindPage from server time for display; CreateTimestudy fetches its own time and
        /// does not read this value.
        /// </summary>
        private DateTime _startDateTime;
        private CreateTimeStudyRequest _request;
        private List<WorkCenter> _workcenters;
        private string _currentWorkcenter;
        /// <summary>
        /// Filled from Request.Media by BindPage and extended by camera captures; only entries that
        /// carry PhotoData bytes are merged back on submit.
        /// </summary>
        private List<CreateTimeStudyMediaRequest> _photoSourceList;
        private List<CreateTimeStudyMediaRequest> _videoSourceList;
        private Timer _timer;
        /// <summary>
        /// Static, so one helper instance is shared by every instance of this view model.
        /// </summary>
        private static TimeZoneHelper TimeZoneHelper = new TimeZoneHelper();
        #endregion
        #region Properties
        public DateTime StartDateTime { get => _startDateTime; set { _startDateTime = value; OnPropertyChanged(nameof(StartDateTime)); } }
        public CreateTimeStudyRequest Request { get => _request; set { _request = value; OnPropertyChanged(nameof(Request)); } }
        public List<WorkCenter> Workcenters { get => _workcenters; set { _workcenters = value; OnPropertyChanged(nameof(Workcenters)); } }
        public string CurrentWorkcenter { get => _currentWorkcenter; set { _currentWorkcenter = value; OnPropertyChanged(nameof(CurrentWorkcenter)); } }
        public List<CreateTimeStudyMediaRequest> PhotoSourceList { get => _photoSourceList; set { _photoSourceList = value; OnPropertyChanged(nameof(PhotoSourceList)); } }
        public List<CreateTimeStudyMediaRequest> VideoSourceList { get => _videoSourceList; set { _videoSourceList = value; OnPropertyChanged(nameof(VideoSourceList)); } }
        public Timer Timer { get => _timer; set { _timer = value; OnPropertyChanged(nameof(Timer)); } }
        #endregion

        public EnterTimestudyViewModel()
        {
        }


        #region Methods

        /// <summary>
        /// Writes the backing field directly, so no change notification is raised for Workcenters.
        /// </summary>
        public async void GetWorkcenters()
        {
            try
            {
                _workcenters = App.WorkCenters;
            }
            catch (Exception e)
            {
                await _messageService.ShowAsync(e.Message);
            }
        }

        /// <summary>
        /// Being async void, callers cannot await it; the properties are assigned only after the
        /// server time call returns, so bindings update later.
        /// </summary>
        public async void BindPage(CreateTimeStudyRequest request)
        {
            try
            {
                StartDateTime = await TimeZoneHelper.GetServerTimeInTimeZone();
                Request = request;
                // The extension match is exact and case-sensitive: "jpg" goes to photos, "3gp" and
                // "mp4" go to videos, and anything else, "JPG" included, lands in neither list.
                PhotoSourceList = request.Media.Where(x => x.FileExtension == "jpg").ToList();
                VideoSourceList = request.Media.Where(x => x.FileExtension == "3gp" || x.FileExtension == "mp4").ToList();
            }
            catch (Exception e)
            {
                await _messageService.ShowAsync(e.Message);
                return;
            }
        }

        /// <summary>
        /// Returns true whenever capture is supported, even if the user cancels and photo comes
        /// back null; it returns false only when there is no camera or an exception occurs.
        /// </summary>
        public async Task<bool> AddPhotoPressed()
        {
            try
            {
                if (MediaPicker.IsCaptureSupported)
                {
                    FileResult photo = await MediaPicker.CapturePhotoAsync(new MediaPickerOptions { Title = "Take Photo" });

                    if (photo != null)
                    {
                        Stream stream = await photo.OpenReadAsync();
                        byte[] photoData;

                        // Copying the whole stream into memory gives PhotoData the full image
                        // bytes; the file path is also kept as both ImageSource and Url.
                        using (var streamReader = new MemoryStream())
                        {
                            stream.CopyTo(streamReader);
                            photoData = streamReader.ToArray();
                        }

                        PhotoSourceList.Add(new CreateTimeStudyMediaRequest
                        {
                            ImageSource = photo.FullPath,
                            Url = photo.FullPath,
                            PhotoData = photoData
                        });
                    }

                    return true;
                }
                else
                {
                    await _messageService.ShowAsync("No camera available");
                    return false;
                }
            }
            catch (Exception e)
            {
                await _messageService.ShowAsync(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Capture is started on the main thread through Device.InvokeOnMainThreadAsync. The
        /// finally block runs on every exit path, so a collection happens both before and after
        /// each attempt.
        /// </summary>
        public async Task<bool> AddVideoPressed()
        {
            GC.Collect();
            try
            {
                if (MediaPicker.IsCaptureSupported)
                {
                    FileResult photo = await Device.InvokeOnMainThreadAsync(async () =>
                    {
                        return await MediaPicker.CaptureVideoAsync(new MediaPickerOptions { Title = "Take Video" });
                    });

                    if (photo != null)
                    {
                        Stream stream = await photo.OpenReadAsync();
                        byte[] photoData;

                        using (MemoryStream streamReader = new MemoryStream())
                        {
                            stream.CopyTo(streamReader);
                            photoData = streamReader.ToArray();
                        }

                        // VideoData is filled instead of PhotoData, which is the field that the
                        // submit filter checks for entries in VideoSourceList.
                        VideoSourceList.Add(new CreateTimeStudyMediaRequest
                        {
                            ImageSource = photo.FullPath,
                            Url = photo.FullPath,
                            VideoData = photoData
                        });
                    }

                    return true;
                }
                else
                {
                    await _messageService.ShowAsync("No camera available");
                    return false;
                }
            }
            catch (Exception e)
            {
                await _messageService.ShowAsync(e.Message);
                return false;
            }
            finally
            {
                GC.Collect();
            }
        }

        /// <summary>
        /// Builds and sends the request. The result is false when the time is zero, when there is
        /// no media, when the API returns a non-OK status, or when an exception occurs. IsRunning
        /// is cleared on each of those paths.
        /// </summary>
        public async Task<bool> CreateTimestudy(int statusId, int workcenterId)
        {
            try
            {
                // For example, Hours 1, Minutes 2, Seconds 3 gives 3600 + 120 + 3 = 3723 seconds.
                int totalSeconds = (Request.Hours * 3600) + (Request.Minutes * 60) + Request.Seconds;
                DateTime localTime = await TimeZoneHelper.GetServerTimeInTimeZone();
                if (totalSeconds == 0)
                {
                    IsRunning = false;
                    await _messageService.ShowAsync($"Time of work cannot be 0");
                    return false;
                }else
                {
                    IsRunning = true;
                }
                Request.SecondsOfWork = totalSeconds;
                Request.WorkcenterId = workcenterId;
                Request.StatusId = statusId;
                // The start time is derived backwards from now; with 3723 seconds it is one hour,
                // two minutes and three seconds before localTime.
                Request.StartDateTime = localTime.AddSeconds(totalSeconds * -1);
                // Entries with no bytes are left out of the merge. Contains prevents the same
                // entry from being added twice, for example one that BindPage copied out of
                // Request.Media.
                IEnumerable<CreateTimeStudyMediaRequest> cameraPhotos = PhotoSourceList.Where(x => x.PhotoData != null && x.PhotoData.Length != 0);
                IEnumerable<CreateTimeStudyMediaRequest> cameraVideos = VideoSourceList.Where(x => x.VideoData != null && x.VideoData.Length != 0);

                foreach (var photo in cameraPhotos)
                {
                    if (!Request.Media.Contains(photo))
                        Request.Media.Add(photo);
                }
                foreach (var video in cameraVideos)
                {
                    if (!Request.Media.Contains(video))
                        Request.Media.Add(video);
                }
                // The count covers everything in Request.Media, including media that came with the
                // request, not only new captures.
                if (Request.Media.Count == 0)
                {
                    IsRunning = false;
                   await _messageService.ShowAsync($"Must add at least one photo or video");
                    return false; 
                }
                // Only status 2 stamps EndDateTime, and it uses the same instant that the start
                // time was derived from.
                if (statusId == 2)
                {
                    Request.EndDateTime = localTime;
                }
                // On failure Request.Media keeps the captures already added; a retry from the
                // same view model skips those already present.
                StatusResponse<GetTimeStudyResponse> message = await ApiClient.Dispatch(Request);
                if (message.StatusCode != HttpStatusCode.OK)
                {
                    IsRunning = false;
                    await _messageService.ShowAsync($"An error occurred when saving - {message.Message}");
                    return false;
                }
                await _messageService.ShowAsync($"Successfully entered");
                return true;
            }
            catch (Exception e)
            {
                IsRunning = false;
                await _messageService.ShowAsync(e.Message);
                return false;
            }
        }
        #endregion
    }
}
