/*
 * Keeps app state on the device as JSON text files in the app data directory: one file for the
 * device settings and one per time study, named by study id and work center. Time studies are
 * written and deleted one at a time and read back in bulk for a work center through a file name
 * pattern. ReadOfflineAppVariables creates the settings file with defaults whenever it cannot read
 * it.
 */
using PelvoFen.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using PelvoFen.Api.Requests;
using System.IO;

namespace PelvoFen.Helpers
{
    public class OffLineStorageHelper
    {
        private string AppVariablesFileName { get; } = "AppVariables.txt";
        /// <summary>
        /// The prefix of every time study file. TimeStudyFile and TimeStudyFiles must build names
        /// the same way, or bulk reads will not find single writes.
        /// </summary>
        private string TimeStudyFileName = "TimeStudy";
        private string TimeStudyDetailFileName = "TimeStudyDetail";

        public OffLineStorageHelper()
        {
        }
        //Write
        public void WriteOfflineFile(string fileName, string contents)
        {
            // There is no error handling here, unlike the typed overloads, so IO exceptions reach
            // the caller.
            File.WriteAllText(Path.Combine(FileSystem.AppDataDirectory, fileName), contents);
        }

        public OfflineFileResult WriteOfflineFile(EditTimestudyRequest timeStudy)
        {

            string jsonData = JsonConvert.SerializeObject(timeStudy);
            // The work center comes from the current device settings. A study written under one
            // work center is found by these id-based methods only while that work center is still
            // set.
            string fileName = TimeStudyFile(timeStudy.Id, App.DeviceInfoData.WorkCenter.Id);
            string path = Path.Combine(FileSystem.AppDataDirectory, fileName);
            try
            {
                File.WriteAllText(path, jsonData);
                return new OfflineFileResult() { IsSuccess = true };
            }
            catch (Exception Error)
            {
                return new OfflineFileResult() { IsSuccess = false, Message = Error.ToString() };
            }
        }

        public OfflineFileResult WriteOfflineFile(DeviceInfoData appVariables)
        {
            string jsonData = JsonConvert.SerializeObject(appVariables);
            string fileName = AppVariablesFileName;
            string path = Path.Combine(FileSystem.AppDataDirectory, fileName);
            try
            {
                File.WriteAllText(path, jsonData);
                return new OfflineFileResult() { IsSuccess = true };
            }
            catch (Exception Error)
            {
                return new OfflineFileResult() { IsSuccess = false, Message = Error.ToString() };
            }
        }

        //Read
        public string ReadOffLineFile(string fileName)
        {
            string fileResult = "";
            fileResult = File.ReadAllText(Path.Combine(FileSystem.AppDataDirectory, fileName));
            return fileResult;
        }

        public async Task<DeviceInfoData> ReadOfflineAppVariables()
        {
            string fileResult = "";
            try //Try to open existing AppVariables file
            {
                fileResult = await File.ReadAllTextAsync(Path.Combine(FileSystem.AppDataDirectory, AppVariablesFileName));
                return JsonConvert.DeserializeObject<DeviceInfoData>(fileResult);

            }
            catch
            {
                //Write empty AppVariable file if app is opened for the first time
                DeviceInfoData deviceInfo = new DeviceInfoData();
                // Any read or parse failure lands here, not only a missing file, so an unreadable
                // settings file is replaced by defaults.
                WriteOfflineFile(deviceInfo);
                return deviceInfo;
            }
        }

        public List<EditTimestudyRequest> ReadOfflineFiles(int workCenterId)
        {
            List<EditTimestudyRequest> timeStudys = new List<EditTimestudyRequest>();
            string fileNames = TimeStudyFiles(workCenterId);
            // Example: work center 5 gives the pattern TimeStudy.*.5.txt, which matches
            // TimeStudy.42.5.txt. GetFiles returns full paths, and Path.Combine keeps a rooted
            // second argument as it is, so ReadOffLineFile still resolves them.
            List<string> files = Directory.GetFiles(FileSystem.AppDataDirectory, fileNames).ToList();
            foreach (string file in files)
            {
                // A file that cannot be read or parsed is skipped, and the remaining files still
                // load.
                try
                {
                    string fileResult = ReadOffLineFile(file);
                    timeStudys.Add(JsonConvert.DeserializeObject<EditTimestudyRequest>(fileResult));
                }
                catch (Exception) { } //Ignore non optimize json files
            }

            return timeStudys;
        }

        public List<string> ReadFiles()
        {
            return Directory.GetFiles(FileSystem.AppDataDirectory).ToList();
        }

        //Delete
        public void DeleteFile(string fileName)
        {
            // File.Delete does not throw when the file is absent, so deleting twice does no harm.
            File.Delete(Path.Combine(FileSystem.AppDataDirectory, fileName));
        }

        public void DeleteFile(EditTimestudyRequest timeStudy)
        {
            string fileName = TimeStudyFile(timeStudy.Id, App.DeviceInfoData.WorkCenter.Id);
            string deleteFile = Path.Combine(FileSystem.AppDataDirectory, fileName);
            File.Delete(deleteFile);
        }

        public void DeleteFile(int id, int workCenterId)
        {
            File.Delete(Path.Combine(FileSystem.AppDataDirectory, TimeStudyFile(id, workCenterId)));
        }

        public void DeleteAllFiles()
        {
            // Removes every file in the app data directory, including the settings file.
            List<string> files = Directory.GetFiles(FileSystem.AppDataDirectory).ToList();
            foreach (string file in files)
            {
                File.Delete(file);
            }
        }

        private string TimeStudyFile(int id, int workCenterId)
        {
            // Example: id 42 at work center 5 gives TimeStudy.42.5.txt.
            return string.Format("{0}.{1}.{2}.txt", TimeStudyFileName, id, workCenterId);
        }

        private string TimeStudyFiles(int workCenterId)
        {
            return string.Format("{0}.*.{1}.txt", TimeStudyFileName, workCenterId);
        }

    }


}
