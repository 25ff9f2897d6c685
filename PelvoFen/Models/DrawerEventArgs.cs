/*
 * Event data carrying a single ShowMe flag for a drawer.
 */
namespace PelvoFen.Models
{
    public class DrawerEventArgs
    {
        public bool ShowMe { get; set; }
    }
}
