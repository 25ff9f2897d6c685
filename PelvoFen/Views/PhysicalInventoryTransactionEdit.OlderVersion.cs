/*
 * Lets an operator edit a physical inventory transaction and send it back through the Velveria
 * API. LoadTransactionData copies the passed transaction into BatchDetail, infers the material
 * layout and unit mode, then fetches the wood and packaging raw-material lists in parallel. Those
 * lists set the StackLength and StackWidth limits that the length and width validators check
 * against. The page state is shared by all handlers: BatchDetail, materialViewType, unitType and
 * isReceiving. SaveTapped validates and submits, and the page closes only after the server reports
 * Complete.
 */
using VelveRiaApiHelper.Models;
using PelvoFen.Helpers;
using PelvoFen.Objects;
using PelvoFen.Objects.Logging;
using PelvoFen.Objects.PostBody;
using PelvoFen.Objects.RequestResponse;
using PelvoFen.Validations.Operator;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhysicalInventoryTransactionEdit : ContentPage
    {
        private bool lengthInChanged = false;
        private bool widthInChanged = false;

        /// <summary>
        /// Chooses which material layout ConfigureForMaterialType shows; the tap gesture code tests
        /// it with HasFlag, so it is used as a flag set.
        /// </summary>
        private MaterialViewType materialViewType;
        /// <summary>
        /// Whole or Units mode, set from the loaded quantities and changed by the Whole and Unit
        /// taps.
        /// </summary>
        private UnitType unitType;

        #region Constructor

        public PhysicalInventoryTransactionEdit()
        {
            InitializeComponent();

            // Defaults that apply until LoadTransactionData infers real values.
            materialViewType = MaterialViewType.MaterialSelect;
            unitType = UnitType.Whole;
        }

        #endregion

        #region Methods

        //Check the validity, and if it is a validation error it will show a message
        private bool ValidateTransaction()
        {
            // Compares FocusOn by value against each field in turn (qtypcs, lengthin, widthin,
            // memo), so the first field whose value equals it gets focus; with qtypcs 48 and
            // lengthin 48, the pieces entry wins.
            var validatedDevice = new ValidateTransactionEdit(BatchDetail);
            if (!validatedDevice.IsValid)
            {
                if (validatedDevice.FocusOn != null)
                {
                    if (validatedDevice.FocusOn.Equals(BatchDetail.qtypcs))
                        ((Entry)pcsEntry.Content).Focus();
                    else if (validatedDevice.FocusOn.Equals(BatchDetail.lengthin))
                        ((Entry)lengthInEntry.Content).Focus();
                    else if (validatedDevice.FocusOn.Equals(BatchDetail.widthin))
                        ((Entry)widthInEntry.Content).Focus();
                    else if (validatedDevice.FocusOn.Equals(BatchDetail.memo))
                        ((Editor)memoEditor.Content).Focus();
                }
                MessageAlert(validatedDevice.ErrorMessage);//show error message
                return false;
            }

            return true;
        }

        private async void SubmitTransaction()
        {
            try
            {
                //Validate the transaction's data
                if (!ValidateTransaction())
                    return;

                // Set only after validation passes, so a rejected form never shows the busy
                // indicator.
                IsBusy = true;

                // show a error if something goes wrong
                var response = await VelveriaApi.UpdateTransaction(BatchDetail.locationId, OperatorInstance.EmployeeId, BatchDetail.SerializeToJson());
                // Any status other than Complete counts as failure; the server's message is shown
                // and the page stays open for correction.
                if (response.Status != TransactionUpdateResult.Complete)
                {
                    MessageAlert(response.Message); //show error message
                    IsBusy = false; // not busy anymore
                    return;
                }

                // go back to the previous page
                await Application.Current.MainPage.Navigation.PopAsync();
            }
            catch (Exception e)
            {
                // Any exception, including one from navigation, is shown as its full text instead
                // of crashing the page.
                MessageAlert(e.ToString());
            }
            finally
            {
                IsBusy = false;
            }
        }

        //Loads the transaction data, sets up pickers
        private async void LoadTransactionData(PhysicalInventoryTransaction transaction)
        {
            try
            {
                // start the busy indicator
                IsBusy = true;

                // logging
                TimeStudyLog.WriteLogTask(OperatorInstance.EmployeeId, "Editing Transaction", "Scanner", "Load Transaction");

                // Builds BatchDetail as a new object from the transaction's JSON, so edits change
                // that object and not the caller's instance.
                BatchDetail = new PhysicalInventoryTransaction(transaction.SerializeToJson());

                materialViewType = MaterialViewType.MaterialSelect;
                // Only these two supplier/subsupplier pairs map to a layout; any other pair keeps
                // MaterialSelect, and a null supplierId throws into the catch below.
                if (BatchDetail.supplierId.Equals("WOOD") && BatchDetail.subsupplierId.Equals("BAR"))
                    materialViewType = MaterialViewType.Wood;
                else if (BatchDetail.supplierId.Equals("PACKAGING") && BatchDetail.subsupplierId.Equals("BOXED"))
                    materialViewType = MaterialViewType.Cardboard;

                if (materialViewType == MaterialViewType.Wood)
                {
                    unitType = UnitType.Whole;
                    // Wood uses Units when the piece count equals the truncated quantity: qty 12.5
                    // becomes 12, so qtypcs 12 gives Units and qtypcs 10 gives Whole.
                    if (BatchDetail.qtypcs == (int)BatchDetail.qty)
                        unitType = UnitType.Units;
                    ConfigureForMaterialType();
                }
                else if (materialViewType == MaterialViewType.Cardboard)
                {
                    // Cardboard uses Whole when lengthin equals the truncated cost quantity, for
                    // example costqty 48.7 compared as 48.
                    if (BatchDetail.lengthin.Equals((int)BatchDetail.costqty))
                        unitType = UnitType.Whole;
                    else
                        unitType = UnitType.Units;
                    ConfigureForMaterialType();
                }
                // Receiving-log documents force the Cardboard layout with the width entry,
                // whatever supplier pair was found above.
                isReceiving = BatchDetail.docType.Equals("RECEIVINGLOG");
                if (isReceiving)
                {
                    materialViewType = MaterialViewType.Cardboard;
                    ConfigureForMaterialType();
                    ConfigureEntryForWidth();
                }

                AddTapGestures();
                // Awaited before CalculateForRawMaterialType because that method reads
                // SelectedRawMaterial; receiving documents skip it because LoadRawMaterialLists
                // already set limits from the first cardboard container.
                await LoadRawMaterialLists();
                if (!isReceiving)
                    CalculateForRawMaterialType();
            }
            catch (Exception ex)
            {
                MessageAlert(ex.ToString());
            }
            finally
            {
                // stop the busy indicator
                IsBusy = false;
            }
        }

        /// <summary>
        /// Also called on every Wood or Cardboard tap, so both lists are fetched again each time.
        /// </summary>
        public async Task LoadRawMaterialLists()
        {
            try
            {
                //Get Wood and Cardboard Raw Materials
                var responses = await Task.WhenAll(
                    VelveriaApi.CostByCategoryId("WOOD"),
                    VelveriaApi.CostByCategoryId("PACKAGING")
                    );
                WoodRawMaterials = responses[0];
                CardboardRawMaterials = responses[1];

                // Overwrites the supplier, item and cost identifiers in BatchDetail with the
                // selected raw material's values on every load.
                RawMaterialSelected();

                if (isReceiving)
                {
                    materialViewType = MaterialViewType.Cardboard;
                    ConfigureForMaterialType();
                    ConfigureEntryForWidth();
                    // An empty Containers list throws here, and the catch below reports it.
                    StackLength = ((Dictionary<string, dynamic>)CardboardRawMaterials.Containers[0])["l"];
                    StackWidth = ((Dictionary<string, dynamic>)CardboardRawMaterials.Containers[0])["w"];
                }
            }
            catch (Exception ex)
            {
                // Errors are shown but not rethrown, so LoadTransactionData goes on to
                // CalculateForRawMaterialType afterwards.
                MessageAlert(ex.ToString());
            }
        }

        private void CalculateForRawMaterialType()
        {
            // SelectedRawMaterial must be a dictionary with "l" and "w" keys; a missing key throws
            // to the caller's catch.
            var rawMaterial = ((Dictionary<string, dynamic>)SelectedRawMaterial);
            StackLength = rawMaterial["l"];
            StackWidth = rawMaterial["w"];
        }

        /// <summary>
        /// Accepts "a" or "a-b". A null StackLength means no limit, so anything passes. Each
        /// nonzero part must be at least 30 and no more than StackLength, while zero skips the
        /// check. With StackLength 96: "48-60" is true, "20" and "48-100" are false. "abc" and an
        /// empty string fail to parse, a null input throws and returns false, and parts after the
        /// second dash are ignored.
        /// </summary>
        private bool IsLRecordValid(string lSection)
        {
            if (StackLength == null)
                return true;
            try
            {
                var lengthArray = lSection.Split('-');
                var lengthIn = 0;
                var lengthIn2 = 0;
                bool validLength = false;
                if (lengthArray.Length > 0)
                {
                    validLength = int.TryParse(lengthArray[0], out lengthIn);
                    if (lengthArray.Length > 1 && validLength)
                        validLength = int.TryParse(lengthArray[1], out lengthIn2);
                }
                if (!validLength)
                    return false;
                if (lengthIn != 0 && (lengthIn < 30 || lengthIn > (int)StackLength))
                    return false;
                if (lengthIn2 != 0 && (lengthIn2 < 30 || lengthIn2 > (int)StackLength))
                    return false;
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Width version of the length check: parts must be between 12 and StackWidth, with 5 as
        /// the minimum after a lone "8". With StackWidth 40: "8" is true, "10" is false, and
        /// "12-40" is true. A null StackWidth accepts everything.
        /// </summary>
        private bool IsWRecordValid(string wSection)
        {
            if (StackWidth == null)
                return true;
            try
            {
                var widthArray = wSection.Split('-');
                var widthIn = 0;
                var widthIn2 = 0;
                var shorty = false;
                var validWidth = shorty;
                if (widthArray.Length > 0)
                {
                    validWidth = int.TryParse(widthArray[0], out widthIn);
                    if (widthArray.Length > 1 && validWidth)
                        validWidth = int.TryParse(widthArray[1], out widthIn2);
                    else if (!shorty && widthArray[0].Equals("8"))
                    {
                        // Only a lone "8" reaches this branch; it is parsed as 8 and
                        // switches the minimum width from 12 to 5 for the range checks below.
                        validWidth = int.TryParse(widthArray[0], out widthIn);
                        shorty = true;
                    }
                    else if (shorty && widthArray[0].EndsWith("3"))
                        validWidth = int.TryParse(widthArray[0].Trim(new char[] { '3' }), out widthIn);
                    else if (shorty && widthArray.Length > 1 && widthArray[1].EndsWith("3"))
                    {
                        validWidth = int.TryParse(widthArray[0], out widthIn);
                        if (validWidth)
                            validWidth = int.TryParse(widthArray[1].Trim(new char[] { '3' }), out widthIn2);
                    }

                }
                if (!validWidth)
                    return false;
                if (widthIn != 0 && (widthIn < (shorty ? 5 : 12) || widthIn > (int)StackWidth))
                    return false;
                if (widthIn2 != 0 && (widthIn2 < (shorty ? 5 : 12) || widthIn2 > (int)StackWidth))
                    return false;
                return true;
            }
            catch { }
            return false;
        }

        #endregion

        #region Events

        /// <summary>
        /// Switching layout reconfigures the view first, then refetches the lists, which also
        /// rewrites the BatchDetail identifiers.
        /// </summary>
        private async void WoodTapped(object sender, EventArgs e)
        {
            materialViewType = MaterialViewType.Wood;
            ConfigureForMaterialType();
            await LoadRawMaterialLists();
        }

        private async void CardboardTapped(object sender, EventArgs e)
        {
            materialViewType = MaterialViewType.Cardboard;
            ConfigureForMaterialType();
            // Cardboard also needs the width entry, the same setup used for receiving documents.
            ConfigureEntryForWidth();
            await LoadRawMaterialLists();
        }

        private void WholeTapped(object sender, EventArgs e)
        {
            unitType = UnitType.Whole;
            // Both unit taps reset the piece count to the truncated quantity (qty 7.9 gives 7)
            // before reconfiguring.
            BatchDetail.qtypcs = (int)BatchDetail.qty;
            ConfigureForMaterialType();
        }

        private void UnitTapped(object sender, EventArgs e)
        {
            unitType = UnitType.Units;
            BatchDetail.qtypcs = (int)BatchDetail.qty;
            ConfigureForMaterialType();
        }

        private void RawMaterialSelected()
        {
            // All five keys must be present; a null value throws on ToString.
            BatchDetail.supplierId = ((Dictionary<string, dynamic>)SelectedRawMaterial)["supplierId"].ToString();
            BatchDetail.subsupplierId = ((Dictionary<string, dynamic>)SelectedRawMaterial)["subsupplierId"].ToString();
            BatchDetail.itemNo = ((Dictionary<string, dynamic>)SelectedRawMaterial)["itemNo"].ToString();
            BatchDetail.itemPlantId = ((Dictionary<string, dynamic>)SelectedRawMaterial)["itemPlantId"].ToString();
            BatchDetail.costId = ((Dictionary<string, dynamic>)SelectedRawMaterial)["costId"].ToString();
        }

        //Selects text in entry field
        private void SelectText(object sender, FocusEventArgs e)
        {
            var focusedEntry = (Entry)sender;
            focusedEntry.CursorPosition = 0;
            // Selects the whole text on focus; null Text gives a selection length of 0.
            focusedEntry.SelectionLength = focusedEntry.Text?.Length ?? 0;
        }

        //Asks for confirmation message then sends them back to the previous page
        private async Task BackToSettingsView()
        {
            var answer = await DisplayAlert("Warning", "Are you sure you want to exit? Changes may not be saved.", "Yes", "No");

            if (answer.Equals(true))
                await Application.Current.MainPage.Navigation.PopAsync();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true cancels the default back navigation, so the page closes only through
            // PopAsync in the confirmation dialog.
            BackToSettingsView();
            return true;
        }

        //Asks confirmation message and if yes, calls submit function
        private async void SaveTapped(object sender, EventArgs e)
        {
            var answer = await DisplayAlert("Warning", "Are you sure you want to submit this transaction?", "Yes", "No");
            if (answer.Equals(true))
                SubmitTransaction();
        }

        //Asks confirmation message and if yes, user is sent back to previous page
        private async void CancelTapped(object sender, EventArgs e)
        {
            var answer = await DisplayAlert("Warning", "Are you sure you want to cancel changes?", "Yes", "No");
            if (answer.Equals(true))
                await Application.Current.MainPage.Navigation.PopAsync();
        }

        //Adds tap gestures for editor lengthin widthin and memo of transaction
        private void AddTapGestures()
        {
            var lengthInTapGestureRecognizer = new TapGestureRecognizer();
            var widthInTapGestureRecognizer = new TapGestureRecognizer();
            var tapAttemptGestureRecognizers = new TapGestureRecognizer();

            // On Android, tapping the memo on a receiving document while scrolling is disabled
            // shows a hint to edit Length-In first.
            tapAttemptGestureRecognizers.Tapped += (s, e) =>
            {
                if (!MainScrollView.IsEnabled && Device.RuntimePlatform.Equals(Device.Android) && isReceiving)
                {
                    DisplayToast("Please Edit Length-In First...");
                }
            };

            lengthInTapGestureRecognizer.Tapped += (s, e) =>
            {
                // On Android, a length tap disables scrolling and focuses the entry when
                // receiving, in Units mode, or when the layout lacks the Cardboard flag.
                if (Device.RuntimePlatform.Equals(Device.Android) && (isReceiving || unitType == UnitType.Units || !materialViewType.HasFlag(MaterialViewType.Cardboard)))
                {
                    MainScrollView.IsEnabled = false;
                    ((Entry)lengthInEntry.Content).Focus();
                }
            };

            widthInTapGestureRecognizer.Tapped += (s, e) =>
            {
                // Width focus is forced only in Units mode on Android.
                if (Device.RuntimePlatform.Equals(Device.Android) && unitType == UnitType.Units)
                {
                    MainScrollView.IsEnabled = false;
                    ((Entry)widthInEntry.Content).Focus();
                }
            };

            // Each call attaches a new set of recognizers; the only call here is from
            // LoadTransactionData.
            memoEditor.GestureRecognizers.Add(tapAttemptGestureRecognizers);
            lengthInEntry.GestureRecognizers.Add(lengthInTapGestureRecognizer);
            widthInEntry.GestureRecognizers.Add(widthInTapGestureRecognizer);
        }

        #endregion
    }
}
