/*
 * Pairs a name and a Xamarin.Forms ContentView with a float refresh interval.
 */
using Xamarin.Forms;

namespace PelvoFen.Models
{
    public class AlertControlModel
    {
        public string Name { get; set; }
        public ContentView CustomControl { get; set; }
        public float RefreshInterval { get; set; }
    }
}
