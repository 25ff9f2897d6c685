/*
 * Edits one container and its bill of materials. The constructor stores the container, the
 * quantities and the read-only flag, then starts GetData, which loads wood and cardboard material
 * lists, adds one control per existing wood and cardboard entry, and pads fold entries up to
 * three. Container.bom is the shared state: adding an unsaved entry appends it and deleting a
 * control removes its entry. Saving validates the fields, then adds or updates by id, pops the
 * page and raises OnFormClosed with the returned id.
 */
using PelvoFen.Api.Responses;
using PelvoFen.Controls;
using PelvoFen.Helpers;
using PelvoFen.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContainerEdit : ContentPage
    {
        /// <summary>
        /// Raised only after a successful save, once the page has been popped, with the response's
        /// ContainerId and FormState.Save; cancelling never raises it.
        /// </summary>
        public event FormClosed OnFormClosed;

        private TimeStudyHelper TimeStudyHelper { get; set; } = new TimeStudyHelper();
        private ContainersHelper ContainersHelper = new ContainersHelper();
        public Command SaveCommand { get; }
        public Command CancelCommand { get; }
        public Command AddCardboardCommand { get; }
        public Command AddWoodCommand { get; }

        public RawMaterials Woods { get; set; }
        RawMaterials Cardboards { get; set; }
        /// <summary>
        /// Set from the first loaded cardboard material, and written onto every cardboard entry
        /// passed through AddCardboardItem and onto each blank cardboard row.
        /// </summary>
        int CardboardMaterialId;
        /// <summary>
        /// Set in GetData and used as the rawMaterialId of the fold entries GetData creates.
        /// </summary>
        int FoldsMaterialId;

        /// <summary>
        /// Passed to each WoodControl and CardboardControl when it is built.
        /// </summary>
        int buildQuantity;
        public int BuildQuantity { get => buildQuantity; 
            set 
            {
                buildQuantity = value;
                OnPropertyChanged(nameof(BuildQuantity));
            }
        }

        int packageQuantity;
        /// <summary>
        /// Unlike BuildQuantity, this is handed only to wood controls.
        /// </summary>
        int PackageQuantity
        {
            get => packageQuantity; 
            set 
            {
                packageQuantity = value; 
                OnPropertyChanged(nameof(PackageQuantity)); 
            }
        }

        Container container;
        public Container Container
        {
            get => container;
            set
            {
                container = value;
                OnPropertyChanged(nameof(Container));
            }
        }

        Container.Bom fold1;

        public Container.Bom Fold1
        {
            get => fold1;
            set
            {
                fold1 = value;
                OnPropertyChanged(nameof(Fold1));
            }
        }

        Container.Bom fold2;
        public Container.Bom Fold2
        {
            get => fold2;
            set
            {
                fold2 = value;
                OnPropertyChanged(nameof(Fold2));
            }
        }

        Container.Bom fold3;
        public Container.Bom Fold3
        {
            get => fold3;
            set
            {
                fold3 = value;
                OnPropertyChanged(nameof(Fold3));
            }
        }

        bool isReadOnly;
        public bool IsReadOnly
        {
            get => isReadOnly;
            set
            {
                isReadOnly = value;
                OnPropertyChanged(nameof(IsReadOnly));
            }
        }

        bool isEditable;
        public bool IsEditable
        {
            get => isEditable;
            set
            {
                isEditable = value;
                OnPropertyChanged(nameof(IsEditable));
            }
        }

        /// <summary>
        /// The commands are get-only properties, so they can only be assigned here in the
        /// constructor.
        /// </summary>
        public ContainerEdit(Container container, int buildQuantity, int packages, bool isReadOnly)
        {
            SaveCommand = new Command(OnSaveCommand);
            CancelCommand = new Command(OnCancelCommand);
            AddWoodCommand = new Command(OnAddWoodCommand);
            AddCardboardCommand = new Command(OnAddCardboardCommand);
            InitializeComponent();

            // GetData is async void and not awaited, so the constructor returns while loading is
            // still running and IsBusy stays true until it finishes.
            IsBusy = true;

            Container = container;          

            BuildQuantity = buildQuantity;
            PackageQuantity = packages;
            IsReadOnly = isReadOnly;
            // The two flags are kept as exact opposites.
            IsEditable = !isReadOnly;
            GetData();
        }

        /// <summary>
        /// Runs as async void from the constructor, after the quantities and the read-only flag are
        /// set, so the controls below are built with them; IsBusy clears once loading ends.
        /// </summary>
        private async void GetData()
        {
            Woods = await ContainersHelper.GetWood();
            Cardboards = await ContainersHelper.GetCardboard();
            // Expects the cardboard list to hold at least one item.
            CardboardMaterialId = Cardboards.Containers[0].id;
            FoldsMaterialId = 16;

            // Wood entries are the bomTypeId range WRunner through WBlock inclusive, and cardboard
            // below is DWEnds through DWBottom, so this depends on the enum's numeric order.
            var woods = Container.bom.Where(b => b.bomTypeId >= (int)ContainerBomType.InventoryBomType.WRunner && b.bomTypeId <= (int)ContainerBomType.InventoryBomType.WBlock).ToList();
            foreach (var wood in woods)
            {
                AddWoodItem(wood);
            }

            var cardboards = Container.bom.Where(b => b.bomTypeId >= (int)ContainerBomType.InventoryBomType.DWEnds && b.bomTypeId <= (int)ContainerBomType.InventoryBomType.DWBottom).ToList();
            foreach (var cardboard in cardboards)
            {
                AddCardboardItem(cardboard);
            }

            var folds = Container.bom.Where(b => b.bomTypeId == (int)ContainerBomType.InventoryBomType.Folds).ToList();
            // Pads folds to three. For example, with one existing fold the loop runs for i = 2 and
            // 3, adding two blank folds, and the requery then returns three. Padded folds take
            // Container.id as inventory_Id, which is 0 for a new container.
            if (folds.Count < 3)
            {
                for (int i = folds.Count + 1; i <= 3; i++)
                {
                    var tempFold = new Container.Bom 
                    { 
                        bomTypeId = (int)ContainerBomType.InventoryBomType.Folds,
                        inchesUsedLength = 0,
                        inchesUsedWidth = 0,
                        inventory_Id = Container.id,
                        rawMaterialId = FoldsMaterialId
                    };
                    Container.bom.Add(tempFold);
                }

                folds = Container.bom.Where(b => b.bomTypeId == (int)ContainerBomType.InventoryBomType.Folds).ToList();
            }

            // Binds the first three folds to Fold1 to Fold3. With more than three folds no case
            // matches, and the Fold properties stay unset.
            switch (folds.Count)
            {
                case 1:
                    Fold1 = folds[0];
                    break;
                case 2:
                    Fold2 = folds[1];
                    Fold1 = folds[0];
                    break;
                case 3:
                    Fold3 = folds[2];
                    Fold2 = folds[1];
                    Fold1 = folds[0];
                    break;
            }

            IsBusy = false;
        }

        protected async override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// An empty string from FieldValidation means the form is valid; otherwise all messages are
        /// shown together and nothing is sent.
        /// </summary>
        private async void OnSaveCommand(object parameters)
        {
            IsBusy = true;

            var validationText = FieldValidation();
            if(validationText != "")
            {
                await Application.Current.MainPage.DisplayAlert("Error", validationText, "Ok");
                IsBusy = false;
                return;
            }

            CreateContainerResponse response;
            // add the container if it is new, otherwise update
            if (Container.id == 0)
            {
                response = await ContainersHelper.AddContainer(Container);
            }
            else
            {
                response = await ContainersHelper.UpdateContainer(Container);
            }

            // A null response leaves the page open and shows no message. On success the page is
            // popped before listeners are told, so they run with this page already gone.
            if (response != null)
            {                
                await Application.Current.MainPage.DisplayAlert("Success!", "Your container was saved.", "Ok");
                await Application.Current.MainPage.Navigation.PopAsync();

                if (OnFormClosed != null)
                {
                    OnFormClosed(this, new FormClosedEventArgs() {ContainerId = response.ContainerId, State = FormState.Save});
                }
            }

            IsBusy = false;
        }

        /// <summary>
        /// Builds one line per failed rule. For example, a container with width 0 and height 0
        /// yields two lines. Description is checked only for null, so an empty description passes.
        /// </summary>
        private string FieldValidation()
        {
            string validation = "";
            // validation
            if (Container.description == null)
            {
                validation += "Description is required" + Environment.NewLine;
            }
            if (Container.width == 0)
            {
                validation += "Width is required" + Environment.NewLine;
            }
            if (Container.length == 0)
            {
                validation += "Length is required" + Environment.NewLine;
            }
            if (Container.height == 0)
            {
                validation += "Height is required" + Environment.NewLine;
            }
            return validation;
        }

        private async void OnCancelCommand(object parameters)
        {
            IsBusy = true;
            await Application.Current.MainPage.Navigation.PopAsync();
            IsBusy = false;
        }

        /// <summary>
        /// Adds a blank row only if the last row differs from a blank Bom, compared by serialized
        /// JSON. Tapping add twice without editing the new row therefore leaves one blank row.
        /// </summary>
        private void OnAddWoodCommand(object parameters)
        {
            IsBusy = true;
            var item = new Container.Bom();
            if (WoodStack.Children.Count > 0)
            {
                // The cast assumes WoodStack holds only WoodControls.
                var lastWoodControl = (WoodControl)WoodStack.Children[WoodStack.Children.Count - 1];
                var lastWood = lastWoodControl.Wood;

                var itemJson = JsonSerializer.Serialize(item);
                var lastWoodJson = JsonSerializer.Serialize(lastWood);
                if (itemJson != lastWoodJson)
                {
                    AddWoodItem(item);
                }
            }
            else
            {
                AddWoodItem(item);
            }
            IsBusy = false;
        }

        private void OnAddCardboardCommand(object parameters)
        {
            IsBusy = true;
            var item = new Container.Bom();
            // The material id is set before comparing because AddCardboardItem sets it on stored
            // rows, so an untouched last row still serializes the same as this blank one.
            item.rawMaterialId = CardboardMaterialId;
            if (CardboardStack.Children.Count > 0)
            {
                var lastCardboardControl = (CardboardControl)CardboardStack.Children[CardboardStack.Children.Count - 1];
                var lastCardboard = lastCardboardControl.Cardboard;

                var itemJson = JsonSerializer.Serialize(item);
                var lastCardboardJson = JsonSerializer.Serialize(lastCardboard);
                if (itemJson != lastCardboardJson)
                {
                    AddCardboardItem(item);
                }
            }
            else
            {
                AddCardboardItem(item);
            }
            IsBusy = false;
        }

        /// <summary>
        /// Woods must already be loaded; GetData calls this only after loading. Entries with id 0
        /// are unsaved, so they are appended to Container.bom here, while saved entries are already
        /// in it.
        /// </summary>
        private void AddWoodItem(Container.Bom woodItem)
        {
            var wood = new WoodControl(BuildQuantity, PackageQuantity, IsReadOnly);
            wood.OnDeleteItem += DeleteWoodItem;
            wood.Woods = Woods;
            wood.Wood = woodItem;

            if (woodItem.id == 0)
            {
                Container.bom.Add(woodItem);
            }

            WoodStack.Children.Add(wood);
        }

        private void AddCardboardItem(Container.Bom cardboardItem)
        {
            // Overwrites the material even on existing cardboard entries loaded from the
            // container.
            cardboardItem.rawMaterialId = CardboardMaterialId;
            var cardboard = new CardboardControl(BuildQuantity, IsReadOnly);

            cardboard.OnDeleteItem += DeleteCardboardItem;
            cardboard.Cardboards = Cardboards;
            cardboard.Cardboard = cardboardItem;

            if (cardboardItem.id == 0)
            {
                Container.bom.Add(cardboardItem);
            }

            CardboardStack.Children.Add(cardboard);
        }


        /// <summary>
        /// Takes the Bom from the control that raised the event, drops it from Container.bom, then
        /// removes the control from the stack.
        /// </summary>
        void DeleteWoodItem(object sender, WoodControl.DeleteItemEventArgs args)
        {
            IsBusy = true;
            var woodControl = (WoodControl)sender;
            DeleteBomItem(woodControl.Wood);
            WoodStack.Children.Remove((WoodControl)sender);
            IsBusy = false;
        }

        /// <summary>
        /// Same steps as DeleteWoodItem, for the cardboard stack.
        /// </summary>
        void DeleteCardboardItem(object sender, CardboardControl.DeleteItemEventArgs args)
        {
            IsBusy = true;
            var woodControl = (CardboardControl)sender;
            DeleteBomItem(woodControl.Cardboard);
            CardboardStack.Children.Remove((CardboardControl)sender);
            IsBusy = false;
        }

        void DeleteBomItem(Container.Bom item)
        {
            Container.bom.Remove(item);
        }

        /// <summary>
        /// Selects all of the entry's text. It is queued on the dispatcher so it runs after the
        /// current event handling ends; null text gives a selection length of 0.
        /// </summary>
        void SelectText(System.Object sender, System.EventArgs e)
        {
            var entry = (Entry)sender;

            this.Dispatcher.BeginInvokeOnMainThread(() =>
            {
                entry.CursorPosition = 0;
                entry.SelectionLength = entry.Text?.Length ?? 0;
            });
        }
    }
}
