/*
 * Lets the user pick a work center for an employee and reports the pick through OnFormClosed. The
 * work center list and GlobalEmployee are static, so every instance shares them. The constructor
 * reloads the employee's current work center only when the cached list is empty or its count
 * differs from App.WorkCenters. Save raises the callback and closes the page; Cancel closes it
 * without raising the callback.
 */
using PelvoFen.Helpers;
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    public partial class WorkCenterPicker : ContentPage
    {
        static AttendanceHelper AttendanceHelper = new AttendanceHelper();
        static TimeRecordHelper TimeRecordHelper = new TimeRecordHelper();
        public static List<WorkCenter> WorkCenters { get; set; } = new List<WorkCenter>();
        public static AttendanceInfo GlobalEmployee { get; set; } = new AttendanceInfo();
        public delegate void FormClosed(object sender, FormClosedEventArgs e);
        public FormClosed OnFormClosed;
        public WorkCenter TappedWorkCenter { get; set; } = null;


        public WorkCenterPicker(AttendanceInfo employee)
        {
            InitializeComponent();
            AppHelper.CheckEnterprise();
            // BindPage points the cache at App.WorkCenters, so after one load the counts match and
            // later pickers go straight to setting the employee.
            if (WorkCenters.Count == 0 || WorkCenters.Count != App.WorkCenters.Count)
                BindPage(employee);
            else
            {
                VMInfo.SelectedEmloyee = employee;
                ActivityIndicator1.IsRunning = false;
                ActivityIndicator1.IsVisible = false;
            }
        }

        /// <summary>
        /// Called from the constructor without awaiting. The part after the first await runs once
        /// the records arrive, after construction has finished.
        /// </summary>
        private async void BindPage(AttendanceInfo employee)
        {
            ActivityIndicator1.IsRunning = true;
            ActivityIndicator1.IsVisible = true;
            WorkCenters = App.WorkCenters;
            // Today's records are fetched; the date is stored as the current culture's short date
            // text.
            TimeRecordHelper.Date = DateTime.Today.ToShortDateString();
            var employees = await TimeRecordHelper.GetTimeRecords();
            // Strips every "E" from the key to match EmployeeNumber, e.g. "E123" to "123". With no
            // match, LastOrDefault returns null and WorkCenter is set to null.
            employee.WorkCenter = employees.Where(x => x.EmployeeNumber == employee.EmployeeKeyId.Replace("E", ""))?.LastOrDefault()?.WorkcenterName;
            VMInfo.SelectedEmloyee = employee;
            ActivityIndicator1.IsRunning = false;
            ActivityIndicator1.IsVisible = false;
        }

        public class FormClosedEventArgs : EventArgs
        {
            public WorkCenter WorkCenter { get; set; }
        }

        private void WorkCenterTapped(object _, ItemTappedEventArgs parms)
        {
            // Each tap replaces the previous pick, so only the last one is saved.
            TappedWorkCenter = (WorkCenter)parms.ItemData;
        }

        // Save button
        private async void SaveClicked(object sender, EventArgs e)
        {
            // Without a tapped work center, Save does nothing and the page stays open.
            if (TappedWorkCenter != null)
            {
                GlobalEmployee.EmployeeKeyId = VMInfo.SelectedEmloyee.EmployeeKeyId;
                OnFormClosed?.Invoke(this, new FormClosedEventArgs { WorkCenter = TappedWorkCenter });
                await Navigation.PopAsync();
            }
        }

        // Cancel button
        async void CancelClicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync().ConfigureAwait(false);
        }
    }
}
