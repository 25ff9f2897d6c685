/*
 * Event data with three settable properties: a completed form state, a container and an integer
 * quantity, all unvalidated here.
 */
using Syncfusion.SfDataGrid.XForms;
using System;

namespace PelvoFen.Views
{
    public partial class ContainersList
	{
        public class TimeStudyContainersCompleteEventArgs : EventArgs
        {
            public CompletedFormState FormState { get; set; }
            public Models.Container BuildContainer { get; set; }
            public int BuildContainerQuantity { get; set; }
        }
    }
}
