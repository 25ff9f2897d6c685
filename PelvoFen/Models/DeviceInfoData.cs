/*
 * Per-device session state: the signed-in user, current and home work centers, time study
 * employees, version, language, login and update times, and recent time study ids.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PelvoFen.Models
{
    public class DeviceInfoData
    {
        public Employee User { get; set; }
        public WorkCenter WorkCenter { get; set; }
        public WorkCenter HomeWorkCenter { get; set; }
        public ObservableCollection<Employee> TimeStudyEmployees { get; set; } = new ObservableCollection<Employee>();
        public string Version { get; set; }
        /// <summary>
        /// Defaults to "English" until set.
        /// </summary>
        public string LanguagePreference { get; set; } = "English";
        public System.DateTime? LastLogin { get; set; }
        public System.DateTime? LastUpdated { get; set; }
        public List<int> LastTimeStudies { get; set; }
    }
}
