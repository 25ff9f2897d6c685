// Stand-in for Syncfusion.SfPopupLayout.XForms (SfPopupLayout, PopupView, PopupStyle): a headless popup layout. Its
// Content is the page body; opening it builds the popup content once from PopupView.ContentTemplate, which then
// shares the layout's BindingContext and is exposed as PopupContent.
using Xamarin.Forms;

namespace Syncfusion.XForms.PopupLayout
{
    /// <summary>
    /// A layout that shows its Content and, while open, a popup made from PopupView.ContentTemplate.
    /// </summary>
    public class SfPopupLayout : ContentView
    {
        /// <summary>Bindable IsOpen.</summary>
        public static readonly BindableProperty IsOpenProperty =
            BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfPopupLayout), false, propertyChanged: OnIsOpenChanged);

        private DataTemplate _builtFrom;

        /// <summary>Whether the popup is shown. Setting true shows it, false dismisses it.</summary>
        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        /// <summary>Whether the popup stays open when the area outside it is tapped.</summary>
        public bool StaysOpen { get; set; }

        /// <summary>Look and template of the popup.</summary>
        public PopupView PopupView { get; set; } = new PopupView();

        /// <summary>
        /// The popup's content, made from PopupView.ContentTemplate when first opened (null before); its Parent is this
        /// layout and it inherits this layout's BindingContext.
        /// </summary>
        public View PopupContent { get; private set; }

        /// <summary>Opens the popup.</summary>
        public void Show()
        {
            IsOpen = true;
        }

        /// <summary>Closes the popup.</summary>
        public void Dismiss()
        {
            IsOpen = false;
        }

        /// <inheritdoc />
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (PopupContent != null)
            {
                SetInheritedBindingContext(PopupContent, BindingContext);
            }
        }

        private void BuildPopupContent()
        {
            var template = PopupView?.ContentTemplate;
            if (template == null || template == _builtFrom)
            {
                return;
            }
            object content = template.CreateContent();
            var view = content as View ?? (content as ViewCell)?.View;
            if (PopupContent != null)
            {
                PopupContent.Parent = null;
            }
            _builtFrom = template;
            PopupContent = view;
            if (view != null)
            {
                view.Parent = this;
                SetInheritedBindingContext(view, BindingContext);
            }
            OnPropertyChanged(nameof(PopupContent));
        }

        private static void OnIsOpenChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((bool)newValue)
            {
                ((SfPopupLayout)bindable).BuildPopupContent();
            }
        }
    }

    /// <summary>
    /// Look and content template of a popup.
    /// </summary>
    public class PopupView : View
    {
        /// <summary>Header text.</summary>
        public string HeaderTitle { get; set; }

        /// <summary>Height of the header.</summary>
        public double HeaderHeight { get; set; } = 40;

        /// <summary>Height of the footer.</summary>
        public double FooterHeight { get; set; } = 40;

        /// <summary>Whether the header shows a close button.</summary>
        public bool ShowCloseButton { get; set; } = true;

        /// <summary>Whether the footer is shown.</summary>
        public bool ShowFooter { get; set; } = true;

        /// <summary>Header font and colour.</summary>
        public PopupStyle PopupStyle { get; set; } = new PopupStyle();

        /// <summary>Template of the popup's content.</summary>
        public DataTemplate ContentTemplate { get; set; }
    }

    /// <summary>
    /// Header font and colour of a popup.
    /// </summary>
    public class PopupStyle
    {
        /// <summary>Font attributes of the header.</summary>
        public FontAttributes HeaderFontAttribute { get; set; }

        /// <summary>Font size of the header.</summary>
        public double HeaderFontSize { get; set; } = 14;

        /// <summary>Text colour of the header.</summary>
        public Color HeaderTextColor { get; set; } = Color.Default;
    }
}

namespace Syncfusion.SfPopupLayout.XForms
{
    /// <summary>
    /// Placeholder: the app imports this namespace but uses nothing from it.
    /// </summary>
    public static class PopupLayoutPlaceholder
    {
    }
}
