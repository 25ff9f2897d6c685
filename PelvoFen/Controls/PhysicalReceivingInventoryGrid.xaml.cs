/*
 * A view that, when BatchDetailCommand runs with a batch detail, asks the user through an action
 * sheet whether to edit or delete that record. The chosen action is not carried out here; it is
 * reported through OnFormClosed along with the current BatchHeader and the tapped detail, and the
 * subscriber does the work. BatchHeader should be set before a tap, since it is read when the
 * event is raised.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhysicalReceivingInventoryGrid : ContentView
    {
        #region Event Handlers

        /// Raised when form closed and is returning control back to report
        public delegate void FormClosed(object sender, FormClosedEventArgs e);

        /// Raised when form closed and is returning control back to report
        public event FormClosed OnFormClosed;

        #endregion
        #region Constants and Enums

        /// The various states the form can be in when returning control back to the calling
        public enum FormClosedState {
            Edit,
            Delete
        }

        #endregion
        #region Data Members
        private PelvoFen.Models.BatchHeader batchHeader;
        public Command BatchDetailCommand { get; }
        #endregion

        #region Property Get/Set
        public PelvoFen.Models.BatchHeader BatchHeader
        {
            get { return batchHeader; }
            set
            {
                batchHeader = value;
                // Notifies bindings so that views bound to BatchHeader refresh when a new header
                // is assigned.
                OnPropertyChanged(nameof(BatchHeader));
            }
        }
        #endregion
        public PhysicalReceivingInventoryGrid()
        {
            InitializeComponent();
            BatchDetailCommand = new Xamarin.Forms.Command(BatchDetailTapped);
            // The get-only command is assigned after InitializeComponent, so this notification
            // lets bindings that were evaluated earlier pick it up.
            OnPropertyChanged(nameof(BatchDetailCommand));
        }

        async void BatchDetailTapped(object parameter)
        {
            // The result is the text of the chosen button; Cancel, or any other result, matches no
            // case and nothing is raised.
            var returnObject = await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet("Actions", "Cancel", null, "Edit Record", "Delete Record");
            switch (returnObject)
            {
                case "Edit Record":
                    // The command parameter must be a BatchDetail or null, otherwise the cast
                    // throws.
                    EditTapped((Models.BatchDetail)parameter);
                    break;
                case "Delete Record":
                    DeleteTapped((Models.BatchDetail)parameter);
                    break;
            }
        }
        public void EditTapped (PelvoFen.Models.BatchDetail batchDetail)
        {
            // With no subscriber the choice is silently dropped; the handler runs synchronously on
            // this call.
            if (OnFormClosed != null)
                OnFormClosed(this, new FormClosedEventArgs()
                {
                    FormClosedState = FormClosedState.Edit,
                    Batch = this.BatchHeader,
                    BatchDetail = batchDetail
                });
        }
        public void DeleteTapped(PelvoFen.Models.BatchDetail batchDetail)
        {
            if (OnFormClosed != null)
                OnFormClosed(this, new FormClosedEventArgs()
                {
                    FormClosedState = FormClosedState.Delete,
                    Batch = this.BatchHeader,
                    BatchDetail = batchDetail
                });
        }
        /// <summary>
        /// Used to return values to the form that called this
        /// </summary>
        public class FormClosedEventArgs : System.EventArgs
        {
            /// <summary>
            /// Tells the subscriber which action to perform on BatchDetail.
            /// </summary>
            public FormClosedState FormClosedState { get; set; }
            public PelvoFen.Models.BatchHeader Batch{ get; set; }
            public PelvoFen.Models.BatchDetail BatchDetail { get; set; }
        }
    }
}
