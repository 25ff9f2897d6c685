/*
 * Bindable text and background color for a button. Each setter raises its own change event so a
 * bound button updates.
 */
namespace PelvoFen.Models
{
    public class ButtonProperties : BaseModel
    {
        private string backgroundColor;
        private string text;

        public string BackgroundColor
        {
            get => backgroundColor;
            set
            {
                backgroundColor = value;
                OnPropertyChanged(nameof(BackgroundColor));
            }
        }
        public string Text
        {
            get => text;
            set
            {
                text = value;
                OnPropertyChanged(nameof(Text));
            }
        }
        /// <summary>
        /// Sets Text before BackgroundColor, which raises two separate change events rather than
        /// one.
        /// </summary>
        public void SetProperties(string text, string backgroundColor)
        {
            Text = text;
            BackgroundColor = backgroundColor;
        }

    }
}
