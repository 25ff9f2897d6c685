// Stand-in for Xamarin.CommunityToolkit: maps the toolkit's XAML namespace onto the stand-in views.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]
