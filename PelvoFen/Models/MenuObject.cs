namespace PelvoFen.Models
{
    /// <summary>
    /// An entry of the flyout menu and the page it opens.
    /// </summary>
    public class MenuObject
    {
        public string icon { get; set; }
        public string menuText { get; set; }
        public Xamarin.Forms.Page formName { get; set; }
    }
}
