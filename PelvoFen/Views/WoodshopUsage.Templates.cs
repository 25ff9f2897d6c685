/*
 * Builds item templates in code for this page's lists. The container template creates one
 * ContainerTransaction per item and binds the item itself as its bill of materials. It takes the
 * transaction type from the list's binding context and forwards its add-item event to
 * AddItemTapped. The delete template creates a red icon label whose tap runs the page's
 * DeleteItemCommand with the tapped item as the parameter.
 */
using AutoMapper;
using PelvoFen.Api.Requests;
using PelvoFen.Api.Responses;
using PelvoFen.Controls;
using PelvoFen.Models;
using Syncfusion.SfDataGrid.XForms;
using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static PelvoFen.Views.WoodshopUsage;

namespace PelvoFen.Views
{
    public partial class WoodshopUsage : ContentPage
    {
        /// <summary>
        /// Carries the state, time study request and transaction response that go with a form
        /// closing.
        /// </summary>
        public class FormClosedEventArgs : EventArgs
        {
            public FormState FormState { get; set; }
            public EditTimestudyRequest TimeStudy { get; set; }
            public TransactionResponse Materials { get; set; }
        }

        private DataTemplate CreateContainerTransactionTemplate()
        {
            return new DataTemplate(() =>
            {
                var transaction = new ContainerTransaction();
                transaction.SetBinding(ContainerTransaction.ContainerBOMProperty, ".");
                // The source is the list itself, so every row shows the list context's
                // TransactionType, not a value on the item.
                transaction.SetBinding(ContainerTransaction.TransactionTypeProperty,
                    new Binding("BindingContext.TransactionType", source: ContainerTransactionList));
                // The factory runs once per created row, so each row view gets its own handler
                // subscription.
                transaction.OnAddItem += AddItemTapped;
                return transaction;
            });
        }

        private DataTemplate CreateDeleteItemTemplate()
        {
            return new DataTemplate(() =>
            {
                object fontFamily;
                // The page's own resources are checked first, so a page-level FontAwesomeSolid
                // overrides the application-wide one.
                if (!Resources.TryGetValue("FontAwesomeSolid", out fontFamily))
                    Application.Current.Resources.TryGetValue("FontAwesomeSolid", out fontFamily);

                // The found resource must be an OnPlatform<string>; any other type makes the cast
                // throw InvalidCastException.
                var deleteLabel = new Label
                {
                    Text = "\uF056",
                    FontSize = 24,
                    TextColor = Color.Red,
                    FontFamily = (string)(OnPlatform<string>)fontFamily,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };

                var deleteTap = new TapGestureRecognizer();
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("DeleteItemCommand", source: this));
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                deleteLabel.GestureRecognizers.Add(deleteTap);

                return deleteLabel;
            });
        }
    }
}
