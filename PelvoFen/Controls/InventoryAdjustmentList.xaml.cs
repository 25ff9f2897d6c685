/*
 * Collects a batch of inventory adjustment transactions in memory and lets the user add, edit or
 * delete them through an InventoryAdjustmentEdit child form. After a confirmed save, it posts each
 * transaction to inventory through RawMaterialHelper. Adding or editing hides the list container
 * and shows the edit form. The edit form's OnFormClosed event routes back to AdjustmentClosed,
 * which merges the result into Transactions and shows the list again. The current transaction type
 * id (4 or 5, set by a switch) is passed to new edit forms and to every inventory update, and both
 * cancel and save end by raising OnCloseForm.
 */
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.Pickers;
using PelvoFen.Helpers;

namespace PelvoFen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryAdjustmentList : ContentView
    {
        #region Properties
        public delegate void CloseForm(object sender, CloseFormEventArgs e);
        /// <summary>
        /// Carries the state reported to OnCloseForm subscribers when this view asks to be closed.
        /// </summary>
        public class CloseFormEventArgs : EventArgs
        {
            public FormState.State FormState { get; set; }
        }

        public event CloseForm OnCloseForm;

        ObservableCollection<InventoryAdjustmentTransaction> transactions;
        /// <summary>
        /// Set by EditTapped so that an Updated result from the edit form can replace this exact
        /// entry.
        /// </summary>
        InventoryAdjustmentTransaction selectedTransaction;

        public Command AddTransactionCommand { get; }
        public Command CancelCommand { get; }
        public Command SaveCommand { get; }
        public Command EditCommand { get; }
        public Command DeleteCommand { get; }

        public ObservableCollection<InventoryAdjustmentTransaction> Transactions
        {
            get => transactions;
            // Also raises SaveEnabled, because that value is computed from whichever collection is
            // assigned here.
            set
            {
                transactions = value;
                OnPropertyChanged("Transactions");
                OnPropertyChanged("SaveEnabled");
            }
        }

        public bool SaveEnabled
        {
            get => Transactions != null && Transactions.Count > 0;
        }

        /// <summary>
        /// Starts at 4. TransactionTypeTapped sets it to 4 when the switch is on and 5 when it is
        /// off.
        /// </summary>
        private int _transactionTypeId = 4;

        bool isLoading;
        public bool IsLoading
        {
            get => isLoading;
            set
            {
                isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }


        #endregion

        #region Constructors

        public InventoryAdjustmentList()
        {
            // The commands are created before InitializeComponent, so they already exist when the
            // XAML is loaded.
            AddTransactionCommand = new Command(AddTransactionTapped);
            CancelCommand = new Command(CancelTapped);
            SaveCommand = new Command(SaveTapped);
            EditCommand = new Command(EditTapped);
            DeleteCommand = new Command(DeleteTapped);

            InitializeComponent();

            Syncfusion.XForms.Pickers.SfDatePicker sfDatePicker = new SfDatePicker();
            Transactions = new ObservableCollection<InventoryAdjustmentTransaction>();
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// For Added, the new transaction is appended. For Updated, the remembered entry is removed
        /// and the edited one appended, so it moves to the end of the list. Any other state leaves
        /// the list untouched but still returns to the list view.
        /// </summary>
        private void AdjustmentClosed(object sender, InventoryAdjustmentEdit.FormClosedEventArgs args)
        {
            switch (args.FormState)
            {
                case InventoryAdjustmentEdit.FormState.Added:
                    Transactions.Add(args.Transaction);
                    OnPropertyChanged("SaveEnabled");
                    break;
                case InventoryAdjustmentEdit.FormState.Updated:
                    Transactions.Remove(selectedTransaction);
                    Transactions.Add(args.Transaction);
                    OnPropertyChanged("SaveEnabled");
                    break;
            }

            LoadInventoryList();
        }

        private void AddTransactionTapped(object parameters)
        {
            InventoryAdjustmentEdit inventoryAdjustmentEdit = new InventoryAdjustmentEdit(_transactionTypeId);
            inventoryAdjustmentEdit.OnFormClosed += AdjustmentClosed;
            LoadInventoryEdit(inventoryAdjustmentEdit);
        }

        private async void CancelTapped(object parameters)
        {
            // Confirmation is only asked for when there is pending work; an empty list closes at
            // once.
            if (Transactions.Count > 0)
            {
                string action = await App.Current.MainPage.DisplayActionSheet("Are you sure you want to cancel these transactions?", "Cancel", null, "Yes", "No");
                // DisplayActionSheet returns the tapped button's text, so "No", "Cancel" or
                // dismissing the sheet all keep the form open.
                if (action == "Yes")
                {
                    UnloadForm(FormState.State.Cancel);
                };
            }
            else
            {
                UnloadForm(FormState.State.Cancel);
            }
        }

        private async void SaveTapped(object parameters)
        {
            string action = await App.Current.MainPage.DisplayActionSheet("Are you sure you want to process these transactions?", "Cancel", null, "Yes", "No");
            if (action == "Yes")
            {
                RawMaterialHelper rawMaterialHelper = new RawMaterialHelper();
                foreach (var transaction in Transactions)
                {
                    // Returns are sent as negative quantities: a 12-inch return is posted as -12.
                    // This changes the stored transaction itself.
                    if (transaction.TransactionType == "Return")
                    {
                        transaction.AdjustmentQuantityInches = -transaction.AdjustmentQuantityInches;
                    }

                    // Updates run one at a time in list order, and all of them share the picker's
                    // selected date and the current type id.
                    await rawMaterialHelper.UpdateInventory(transaction.InventoryId, transaction.AdjustmentQuantityInches, transaction.Memo, transaction.ACardId, DateTimePicker.SelectedDate, _transactionTypeId);
                }

                UnloadForm(FormState.State.Cancel);
            };

        }

        private void EditTapped(object parameters)
        {
            // The command parameter must be an InventoryAdjustmentTransaction, or the cast throws.
            InventoryAdjustmentTransaction transaction = (InventoryAdjustmentTransaction)parameters;
            selectedTransaction = transaction;
            EditTransaction(transaction);
        }

        private void DeleteTapped(object parameters)
        {
            InventoryAdjustmentTransaction transaction = (InventoryAdjustmentTransaction)parameters;
            DeleteTransaction(transaction);
        }
        #endregion

        #region Functions

        private void EditTransaction(InventoryAdjustmentTransaction transaction)
        {
            InventoryAdjustmentEdit inventoryAdjustmentEdit = new InventoryAdjustmentEdit(transaction);
            // The same AdjustmentClosed handler serves both new and edited transactions.
            inventoryAdjustmentEdit.OnFormClosed += AdjustmentClosed;
            LoadInventoryEdit(inventoryAdjustmentEdit);
        }

        private void DeleteTransaction(InventoryAdjustmentTransaction transaction)
        {
            Transactions.Remove(transaction);
        }

        void TransactionTypeTapped(System.Object sender, Syncfusion.XForms.Buttons.SwitchStateChangedEventArgs e)
        {
            // A null switch state counts as off and gives 5.
            _transactionTypeId = e.NewValue.GetValueOrDefault() ? 4 : 5;
        }

        private void UnloadForm(FormState.State state)
        {
            // Nothing happens if no one has subscribed.
            if (OnCloseForm != null)
            {
                OnCloseForm(this, new CloseFormEventArgs { FormState = state });
            }
        }

        void LoadInventoryEdit(InventoryAdjustmentEdit inventoryAdjustmentEdit)
        {
            // The container is cleared first so that it only ever holds one edit form.
            InventoryEditContainer.Children.Clear();
            InventoryEditContainer.Children.Add(inventoryAdjustmentEdit);
            InventoryEditContainer.IsVisible = true;
            InventoryListContainer.IsVisible = false;
        }

        void LoadInventoryList()
        {
            // The finished edit form stays hidden in its container until the next
            // LoadInventoryEdit clears it.
            InventoryEditContainer.IsVisible = false;
            InventoryListContainer.IsVisible = true;
        }
        #endregion

    }
}
