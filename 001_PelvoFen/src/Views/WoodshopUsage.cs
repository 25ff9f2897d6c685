namespace PelvoFen.Views
{
    public partial class WoodshopUsage : global::Xamarin.Forms.ContentPage
    {
        public delegate void FormClosed(object sender, FormClosedEventArgs e);

        public enum FormState
        {
            Saved,
            Cancel
        }
    }
}
