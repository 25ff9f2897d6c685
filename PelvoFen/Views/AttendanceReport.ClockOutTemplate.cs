/*
 * Builds the item template for the attendance report page: each item shows as a red icon label,
 * and a tap runs the page's ClockOutCommand with that item.
 */
using Xamarin.Forms;
namespace PelvoFen.Views
{
    public partial class AttendanceReport : ContentPage
    {
            public enum TransactionType
            {
                clockin,
                clockout
            }
            DataTemplate LoadDataTemplate()
            {
                return new DataTemplate(() =>
                {
                    TapGestureRecognizer tapClockOut = new TapGestureRecognizer();
                    // The source is the page rather than the item, so the command is found on the
                    // page while each row keeps its item as binding context.
                    tapClockOut.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ClockOutCommand", source: this));
                    // The path "." passes the whole bound item as the command parameter.
                    tapClockOut.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                    // The FontAwesomeSolid resource must be an OnPlatform<string>, or the cast
                    // throws when a row is created.
                    Label lblArrow = new Label
                    {
                        Text = "\uf1da",
                        FontSize = 24,
                        TextColor = Color.Red,
                        FontFamily = (string)(OnPlatform<string>)Application.Current.Resources["FontAwesomeSolid"],
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        GestureRecognizers = {
                        tapClockOut
                    }
                    };
                    return lblArrow;
                });
            }
        }
    }
