/*
 * Builds, in code, the row layout of the containers and recipes lists: a seven-column grid of
 * labels and buttons whose commands bind to the page, not to the row. Each tap or button passes
 * the row's own item as the command parameter, so the handler knows which entry was acted on.
 * Recipe rows reuse the container layout and change only the command that a label tap raises.
 */
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;

namespace PelvoFen.Views
{
    public partial class ContainersList : ContentPage
    {
        private CollectionView ContainerList;
        private CollectionView RecipeList;
        private ContainersList @this;

        /// <summary>
        /// Loads a row of the containers list (the template of ContainersList.xaml): tapping the
        /// description or a size raises ContainerSelected; Select, Edit and Delete pass the row on.
        /// </summary>
        private class ContainerRowTemplate
        {
            public object[] parentValues;
            /// <summary>
            /// Must be set before rows load, because every command binding reads from it; a row's
            /// own binding context is its item.
            /// </summary>
            public ContainersList root;

            protected virtual string SelectedPath => "BindingContext.ContainerSelected";

            public object LoadDataTemplate()
            {
                // The first column takes three star shares and the other six take one each. So the
                // description gets 3 of 9 shares, a third of the width, and each other column gets
                // a ninth.
                var row = new Grid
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
                    Padding = new Thickness(3, 3)
                };
                row.SetBinding(VisualElement.BackgroundColorProperty, new Binding("IsSelected"));
                AddLabel(row, "description", 0);
                AddLabel(row, "length", 1);
                AddLabel(row, "width", 2);
                AddLabel(row, "height", 3);
                AddButton(row, "Select", Color.CornflowerBlue, "CompleteTapped", 4);
                AddButton(row, "Edit", Color.Green, "EditTapped", 5);
                AddButton(row, "Delete", Color.Red, "EditTapped", 6);
                return row;
            }

            private void AddLabel(Grid row, string path, int column)
            {
                var label = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), TextColor = Color.White, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.FillAndExpand };
                // Column 0 is the description. The size columns are end-aligned so their numbers
                // line up on the right.
                if (column > 0)
                {
                    label.HorizontalTextAlignment = TextAlignment.End;
                }
                label.SetBinding(Label.TextProperty, new Binding(path));
                var tap = new TapGestureRecognizer();
                // The path goes through the page's BindingContext to reach the command.
                // SelectedPath is virtual, so a recipe row raises RecipeSelected here instead.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(SelectedPath, source: root));
                // "." binds the row's item itself as the parameter.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                label.GestureRecognizers.Add(tap);
                Grid.SetColumn(label, column);
                row.Children.Add(label);
            }

            private void AddButton(Grid row, string text, Color color, string commandPath, int column)
            {
                var button = new SfButton { Text = text, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(SfButton)), TextColor = Color.White, CornerRadius = 5, BackgroundColor = color };
                // Unlike the label path, commandPath is looked up on the page object itself, not
                // through its BindingContext.
                button.SetBinding(SfButton.CommandProperty, new Binding(commandPath, source: root));
                button.SetBinding(SfButton.CommandParameterProperty, new Binding("."));
                Grid.SetColumn(button, column);
                row.Children.Add(button);
            }
        }

        /// <summary>
        /// Loads a row of the recipes list (the template of ContainersList.RecipeList.xaml): as a container
        /// row, but tapping it raises RecipeSelected.
        /// </summary>
        private class RecipeRowTemplate : ContainerRowTemplate
        {
            /// <summary>
            /// Only label taps change; the buttons keep the same command paths as container rows.
            /// </summary>
            protected override string SelectedPath => "BindingContext.RecipeSelected";
        }
    }
}
