/*
 * Partial page class that declares nested enums for a material kind and a unit of measure.
 */
using PelvoFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    public partial class PhysicalInventoryTransactionEdit : ContentPage
    {
		public enum MaterialType
		{
			Wood,
			Cardboard
		}
		public enum UnitType
		{
			Whole,
			Units
		}
	}
}
