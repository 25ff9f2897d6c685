/*
 * Collects inventory adjustment transactions on one page and posts them together. Add and Edit
 * push an InventoryAdjustmentEdit form and subscribe AdjustmentClosed, which puts the returned
 * transaction into Transactions, while Delete removes a row directly. Save asks for confirmation,
 * posts each transaction in list order through RawMaterialHelper.UpdateInventory, then pops the
 * page. The type switch sets _transactionTypeId, which new forms and the save both read, and
 * selectedTransaction carries the edited row from EditTapped to AdjustmentClosed.
 */
using PelvoFen.Controls;
using PelvoFen.Helpers;
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryAdjustmentList : ContentPage
    {
        #region Private Fields
        private ObservableCollection<InventoryAdjustmentTransaction> transactions = null;
        /// <summary>
        /// Set only by EditTapped and used when a form reports Updated; removing a reference no
        /// longer in the list does nothing.
        /// </summary>
        private InventoryAdjustmentTransaction selectedTransaction = null;
        private bool saveEnabled = false;
        /// <summary>
        /// Starts at 4; the switch sets 4 when on and 5 when off. It goes to each new add form and
        /// to every UpdateInventory call at save.
        /// </summary>
        private int _transactionTypeId = 4;
        #endregion

        #region Commands
        public Command AddTransactionCommand { get; }
        public Command CancelCommand { get; }
        public Command SaveCommand { get; }
        public Command EditCommand { get; }
        public Command DeleteCommand { get; }
        #endregion

        #region Public Properties
        public ObservableCollection<InventoryAdjustmentTransaction> Transactions
        {
            get => transactions;
            set
            {
                transactions = value;
                OnPropertyChanged();
                // SaveEnabled is derived from Transactions, so replacing the collection must also
                // announce it.
                OnPropertyChanged(nameof(SaveEnabled));
            }
        }
        /// <summary>
        /// True only with at least one transaction; both adding paths in AdjustmentClosed raise its
        /// change notice.
        /// </summary>
        public bool SaveEnabled => Transactions != null && Transactions.Count > 0;
        #endregion

        #region Constructor
        public InventoryAdjustmentList()
        {
            AddTransactionCommand = new Command(AddTransactionTapped);
            CancelCommand = new Command(CancelTapped);
            SaveCommand = new Command(SaveTapped);
            EditCommand = new Command(EditTapped);
            DeleteCommand = new Command(DeleteTapped);

            InitializeComponent();
            var datePicker = new Syncfusion.XForms.Pickers.SfDatePicker();
            
            // Assigning through the setter raises notices for both Transactions and SaveEnabled.
            Transactions = new ObservableCollection<InventoryAdjustmentTransaction>();
        }
        #endregion

        #region Private Methods
        private void AdjustmentClosed(object sender, InventoryAdjustmentEdit.FormClosedEventArgs args)
        {
            // Any other form state leaves the list unchanged.
            switch (args.FormState)
            {
                case InventoryAdjustmentEdit.FormState.Added:
                    Transactions.Add(args.Transaction);
                    OnPropertyChanged(nameof(SaveEnabled));
                    break;
                case InventoryAdjustmentEdit.FormState.Updated:
                    // The old row is removed and the returned one appended, so an edited row moves
                    // to the end of the list.
                    Transactions.Remove(selectedTransaction);
                    Transactions.Add(args.Transaction);
                    OnPropertyChanged(nameof(SaveEnabled));
                    break;
            }
        }

        private void AddTransactionTapped(object parameters)
        {
            InventoryAdjustmentEdit editForm = new InventoryAdjustmentEdit(_transactionTypeId);
            // The handler runs when this form closes and reports its result.
            editForm.OnFormClosed += AdjustmentClosed;
            Navigation.PushAsync(editForm);
        }

        private async void CancelTapped(object parameters)
        {
            // Confirmation is asked only when there are rows to lose; an empty list pops at once,
            // and any answer but Yes stays.
            if (Transactions.Count > 0)
            {
                var result = await DisplayActionSheet("Are you sure you want to cancel these transactions?", "Cancel", null, "Yes", "No");
                if (result == "Yes")
                {
                    await Navigation.PopAsync();
                }
            }
            else
            {
                await Navigation.PopAsync();
            }
        }

        private async void SaveTapped(object parameters)
        {
            // Any answer other than Yes leaves the page open with nothing posted.
            var result = await DisplayActionSheet("Are you sure you want to process these transactions?", "Cancel", null, "Yes", "No");
            if (result == "Yes")
            {
                var helper = new RawMaterialHelper();
                foreach (var transaction in Transactions)
                {
                    if (transaction.TransactionType == "Return")
                    {
                        // Returns post as negatives, e.g. 12 inches becomes -12; the sign is
                        // changed on the stored transaction itself.
                        transaction.AdjustmentQuantityInches *= -1;
                    }
                    // Each call is awaited before the next, all with the same picked date and
                    // current type id.
                    await helper.UpdateInventory(transaction.InventoryId, transaction.AdjustmentQuantityInches, transaction.Memo, transaction.ACardId, DateTimePicker.SelectedDate, _transactionTypeId);
                }
                await Navigation.PopAsync();
            }
        }

        private void EditTapped(object parameters)
        {
            // The command parameter must be an InventoryAdjustmentTransaction, or the cast throws.
            var transaction = (InventoryAdjustmentTransaction)parameters;
            selectedTransaction = transaction;
            EditTransaction(transaction);
        }

        private void DeleteTapped(object parameters)
        {
            var transaction = (InventoryAdjustmentTransaction)parameters;
            DeleteTransaction(transaction);
        }

        private void EditTransaction(InventoryAdjustmentTransaction transaction)
        {
            InventoryAdjustmentEdit editForm = new InventoryAdjustmentEdit(transaction);
            editForm.OnFormClosed += AdjustmentClosed;
            Navigation.PushAsync(editForm);
        }

        private void DeleteTransaction(InventoryAdjustmentTransaction transaction)
        {
            Transactions.Remove(transaction);
        }
        #endregion

        /// <summary>
        /// Affects only forms opened and saves made afterward.
        /// </summary>
        private void TransactionTypeTapped(object sender, Syncfusion.XForms.Buttons.SwitchStateChangedEventArgs e)
        {
            if (e.NewValue == true)
                _transactionTypeId = 4;
            else
                _transactionTypeId = 5;
        }
    }
}
