/*
 * Builds, in code, the view for one list row: a red, centered glyph label whose tap runs a command
 * on the page. DeleteItemTemplate resolves the glyph's font and the command's source by walking
 * parentValues, so that array must be set before LoadDataTemplate is called. Resources not found
 * on those elements fall back to the application's resources. The page also declares a closing
 * delegate and a two-value form state.
 */
namespace PelvoFen.Views
{
    public partial class WoodshopUsage : global::Xamarin.Forms.ContentPage
    {
		private sealed partial class DeleteItemTemplate
		{
			/// <summary>
			/// The elements that hold the row, innermost first: their name scopes and resources are searched.
			/// </summary>
			public object[] parentValues;

			/// <summary>
			/// Returns a new label on each call. Both lookups iterate parentValues, so a null array
			/// throws here.
			/// </summary>
			internal object LoadDataTemplate()
			{
                global::Xamarin.Forms.Label label = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(label, new global::Xamarin.Forms.Internals.NameScope());
                label.Text = "\uf056";
                label.FontSize = 24;
                label.TextColor = global::Xamarin.Forms.Color.Red;
                // The cast gives null when no resource has this key, and throws if the resource is
                // not a string.
                label.FontFamily = (string)FindResource("FontAwesomeSolid");
                label.HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.Center;
                label.VerticalTextAlignment = global::Xamarin.Forms.TextAlignment.Center;

                global::Xamarin.Forms.TapGestureRecognizer tapGestureRecognizer = new global::Xamarin.Forms.TapGestureRecognizer();
                // The command source is whatever FindReference returns for the name "this" from
                // the enclosing name scopes.
                tapGestureRecognizer.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, new global::Xamarin.Forms.Binding("DeleteItemCommand", source: FindReference("this")));
                // The "." path binds the parameter to the label's binding context itself, so the
                // command receives the row's item.
                tapGestureRecognizer.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandParameterProperty, new global::Xamarin.Forms.Binding("."));
                label.GestureRecognizers.Add(tapGestureRecognizer);
                return label;
			}

            /// <summary>
            /// Returns the first match, innermost first. Values that are not bindable or have no
            /// name scope are skipped, and it returns null when nothing matches.
            /// </summary>
            private object FindReference(string name)
            {
                foreach (object value in parentValues)
                {
                    if (value is global::Xamarin.Forms.BindableObject bindable)
                    {
                        global::Xamarin.Forms.Internals.INameScope scope = global::Xamarin.Forms.Internals.NameScope.GetNameScope(bindable);
                        object found = scope?.FindByName(name);
                        if (found != null)
                            return found;
                    }
                }
                return null;
            }

            /// <summary>
            /// An element's own resources win over the application's. A key defined on both an
            /// element in parentValues and Application.Current resolves to the element's value.
            /// </summary>
            private object FindResource(string key)
            {
                foreach (object value in parentValues)
                {
                    if (value is global::Xamarin.Forms.VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object resource))
                        return resource;
                }
                global::Xamarin.Forms.Application application = global::Xamarin.Forms.Application.Current;
                if (application?.Resources != null && application.Resources.TryGetValue(key, out object applicationResource))
                    return applicationResource;
                return null;
            }
		}

        public delegate void FormClosed(object sender, FormClosedEventArgs e);

        /// <summary>
        /// Saved is 0 and Cancel is 1, by declaration order.
        /// </summary>
        public enum FormState
        {
            Saved,
            Cancel
        }
    }
}
