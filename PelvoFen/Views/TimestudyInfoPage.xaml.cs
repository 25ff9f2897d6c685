/*
 * Displays one time study by making it the page's binding context, then loads its photo from a
 * remote base address, or hides the image when no photo name is set.
 */
using PelvoFen.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimestudyInfoPage : ContentPage
    {
        private readonly TimeStudy _timeStudy;
        public TimestudyInfoPage(TimeStudy timeStudy)
        {
            InitializeComponent();
            _timeStudy = timeStudy;
            BindingContext = _timeStudy;
            
            if (!string.IsNullOrEmpty(_timeStudy.Photo))
            {
                // The stored photo name is appended to a fixed base address, so it must be a
                // relative file name.
                Photo.Source = "http://photos.example/content/" + _timeStudy.Photo;
            }
            else
            {
                Photo.IsVisible = false;
            }

        }
    }
}
