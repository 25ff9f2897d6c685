using Xamarin.Forms;

namespace PelvoFen.Models
{
    /// <summary>
    /// A button of the home screen: its localized text key, command and look.
    /// </summary>
    public class ScreenButton
    {
        public string ControlKey { get; set; }
        public Command Command { get; set; }
        public NamedSize FontSize { get; set; }
        public string BackgroundColor { get; set; }

        /// <summary>
        /// Whether the button can be tapped; on unless set.
        /// </summary>
        public bool IsVisable { get; set; } = true;
    }
}
