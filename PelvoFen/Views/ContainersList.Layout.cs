/*
 * Builds the container-selection page in code, with no markup. A full-size grid inside an absolute
 * layout holds a search bar, a numeric quantity entry, the container and recipe lists and a cancel
 * button, each bound to properties or commands on the page itself. A centred busy spinner sits
 * over the grid and binds to IsBusy through the binding context.
 */
using Xamarin.Forms;

namespace PelvoFen.Views
{
    public partial class ContainersList : ContentPage
    {
        /// <summary>
        /// Each row-template loader receives an array of the views around its list, from the
        /// template out to the page, along with the page as root.
        /// </summary>
        private void InitializeComponent()
        {
            Shell.SetFlyoutBehavior(this, FlyoutBehavior.Disabled);

            var rootLayout = new AbsoluteLayout();

            var mainGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(5, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(3, GridUnitType.Star) },
                    new RowDefinition { Height = GridLength.Auto }
                },
                Margin = new Thickness(20)
            };
            AbsoluteLayout.SetLayoutBounds(mainGrid, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(mainGrid, AbsoluteLayoutFlags.All);

            var titleLabel = new Label
            {
                Text = "Specify Container",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(titleLabel, 0);
            mainGrid.Children.Add(titleLabel);

            var searchFrame = new Frame
            {
                BackgroundColor = Color.FromRgb(111, 111, 111),
                CornerRadius = 10,
                Padding = new Thickness(3)
            };
            Grid.SetRow(searchFrame, 1);
            var searchBar = new SearchBar
            {
                Placeholder = "Enter Search Expression"
            };
            searchBar.SetBinding(SearchBar.TextProperty, new Binding("SearchText", source: this));
            searchBar.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(SearchBar));
            searchBar.TextColor = Color.White;
            searchBar.PlaceholderColor = Color.GhostWhite;
            searchFrame.Content = searchBar;
            mainGrid.Children.Add(searchFrame);

            var quantityFrame = new Frame
            {
                BackgroundColor = Color.FromRgb(111, 111, 111),
                CornerRadius = 10,
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(quantityFrame, 2);
            var quantityLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            var quantityLabel = new Label
            {
                Text = "Enter Container Quantity: ",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(10, 0, 0, 0)
            };
            quantityLayout.Children.Add(quantityLabel);
            var quantityEntry = new Entry
            {
                Placeholder = "Enter Quantity of Containers Completed"
            };
            quantityEntry.Focused += SelectText;
            quantityEntry.SetBinding(Entry.TextProperty, new Binding("SelectedContainerQuantity", source: this));
            quantityEntry.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry));
            quantityEntry.TextColor = Color.White;
            quantityEntry.VerticalOptions = LayoutOptions.Center;
            quantityEntry.Keyboard = Keyboard.Numeric;
            quantityLayout.Children.Add(quantityEntry);
            quantityFrame.Content = quantityLayout;
            mainGrid.Children.Add(quantityFrame);

            var containersFrame = new Frame
            {
                CornerRadius = 10,
                BackgroundColor = Color.Transparent,
                BorderColor = Color.White,
                Padding = new Thickness(0)
            };
            Grid.SetRow(containersFrame, 3);
            var containersPanel = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                },
                Margin = new Thickness(10)
            };
            var containersTitleGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            Grid.SetRow(containersTitleGrid, 0);
            var containersLabel = new Label
            {
                Text = "Containers",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.White
            };
            Grid.SetColumn(containersLabel, 0);
            containersTitleGrid.Children.Add(containersLabel);
            var addContainerLabel = new Label
            {
                Text = "\uF055",
                FontFamily = (string)(OnPlatform<string>)Application.Current.Resources["FontAwesomeSolid"],
                FontSize = 30,
                TextColor = Color.Green,
                HorizontalTextAlignment = TextAlignment.End
            };
            Grid.SetColumn(addContainerLabel, 1);
            var addContainerTap = new TapGestureRecognizer();
            addContainerTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BuildContainerTapped", source: this));
            addContainerLabel.GestureRecognizers.Add(addContainerTap);
            containersTitleGrid.Children.Add(addContainerLabel);
            containersPanel.Children.Add(containersTitleGrid);

            ContainerList = new CollectionView();
            ContainerList.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Containers", source: this));
            Grid.SetRow(ContainerList, 1);
            ContainerList.Header = CreateListHeader();
            var containerTemplateLoader = new ContainerRowTemplate();
            var containerTemplate = new DataTemplate(containerTemplateLoader.LoadDataTemplate);
            containerTemplateLoader.parentValues = new object[] { containerTemplate, ContainerList, containersPanel, containersFrame, mainGrid, rootLayout, this };
            containerTemplateLoader.root = this;
            ContainerList.ItemTemplate = containerTemplate;
            containersPanel.Children.Add(ContainerList);
            containersFrame.Content = containersPanel;
            mainGrid.Children.Add(containersFrame);

            var recipesFrame = new Frame
            {
                CornerRadius = 10,
                BackgroundColor = Color.Transparent,
                BorderColor = Color.White,
                Padding = new Thickness(0)
            };
            Grid.SetRow(recipesFrame, 4);
            var recipesPanel = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                },
                Margin = new Thickness(10)
            };
            var recipesTitleGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            Grid.SetRow(recipesTitleGrid, 0);
            var recipesLabel = new Label
            {
                Text = "Recipes",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.White
            };
            Grid.SetColumn(recipesLabel, 0);
            recipesTitleGrid.Children.Add(recipesLabel);
            var addRecipeLabel = new Label
            {
                Text = "\uF055",
                FontFamily = (string)(OnPlatform<string>)Application.Current.Resources["FontAwesomeSolid"],
                FontSize = 30,
                TextColor = Color.Green,
                HorizontalTextAlignment = TextAlignment.End
            };
            addRecipeLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAddRecipeVisible", source: this));
            Grid.SetColumn(addRecipeLabel, 1);
            var addRecipeTap = new TapGestureRecognizer();
            addRecipeTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CreateRecipeTapped", source: this));
            addRecipeLabel.GestureRecognizers.Add(addRecipeTap);
            recipesTitleGrid.Children.Add(addRecipeLabel);
            recipesPanel.Children.Add(recipesTitleGrid);

            RecipeList = new CollectionView();
            RecipeList.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Recipes", source: this));
            Grid.SetRow(RecipeList, 1);
            RecipeList.Header = CreateListHeader();
            var recipeTemplateLoader = new RecipeRowTemplate();
            var recipeTemplate = new DataTemplate(recipeTemplateLoader.LoadDataTemplate);
            recipeTemplateLoader.parentValues = new object[] { recipeTemplate, RecipeList, recipesPanel, recipesFrame, mainGrid, rootLayout, this };
            recipeTemplateLoader.root = this;
            RecipeList.ItemTemplate = recipeTemplate;
            recipesPanel.Children.Add(RecipeList);
            recipesFrame.Content = recipesPanel;
            mainGrid.Children.Add(recipesFrame);

            var buttonGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            Grid.SetRow(buttonGrid, 5);
            var cancelButton = new Button
            {
                Text = "Cancel",
                CornerRadius = 10,
                TextColor = Color.White,
                BackgroundColor = Color.Red
            };
            cancelButton.SetBinding(Button.CommandProperty, new Binding("CancelTapped", source: this));
            Grid.SetColumn(cancelButton, 0);
            buttonGrid.Children.Add(cancelButton);
            mainGrid.Children.Add(buttonGrid);

            rootLayout.Children.Add(mainGrid);

            var busyIndicator = new ActivityIndicator();
            AbsoluteLayout.SetLayoutBounds(busyIndicator, new Rectangle(0.5, 0.5, 0.5, 0.5));
            AbsoluteLayout.SetLayoutFlags(busyIndicator, AbsoluteLayoutFlags.All);
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsBusy"));
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy"));
            busyIndicator.Color = Color.White;
            rootLayout.Children.Add(busyIndicator);

            @this = this;
            Content = rootLayout;
        }

        /// <summary>
        /// Both lists use this same header. The star widths 3:1:1:1:1:1:1 give Description three of
        /// nine shares.
        /// </summary>
        private static Grid CreateListHeader()
        {
            var header = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                Padding = new Thickness(3, 0)
            };
            header.Children.Add(CreateHeaderLabel("Description", null, 0));
            header.Children.Add(CreateHeaderLabel("Length", LayoutOptions.End, 1));
            header.Children.Add(CreateHeaderLabel("Width", LayoutOptions.End, 2));
            header.Children.Add(CreateHeaderLabel("Height", LayoutOptions.End, 3));
            header.Children.Add(CreateHeaderLabel("Select", LayoutOptions.Center, 4));
            header.Children.Add(CreateHeaderLabel("Edit", LayoutOptions.Center, 5));
            header.Children.Add(CreateHeaderLabel("Delete", LayoutOptions.Center, 6));
            return header;
        }

        private static Label CreateHeaderLabel(string text, LayoutOptions? horizontalOptions, int column)
        {
            var label = new Label
            {
                Text = text,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White
            };
            // Passing null keeps the label's default horizontal options, as the Description column
            // does.
            if (horizontalOptions.HasValue)
            {
                label.HorizontalOptions = horizontalOptions.Value;
            }
            Grid.SetColumn(label, column);
            return label;
        }
    }
}
