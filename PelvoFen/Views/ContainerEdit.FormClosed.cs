/*
 * Defines the nested event-argument class, delegate and enum through which ContainerEdit can
 * report a closed form's container id and whether it was saved or cancelled.
 */
using System;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Views
{
    public partial class ContainerEdit : ContentPage
    {
        #region Event Args

        public class FormClosedEventArgs : EventArgs
        {
            public int ContainerId { get; set; }

            /// <summary>
            /// State defaults to Cancel (0) unless it is assigned.
            /// </summary>
            public FormState State { get; set; }
        }

        #endregion

        #region Delegates

        /// <summary>
        /// Handlers receive the sender and the closing details.
        /// </summary>
        public delegate void FormClosed(object sender, FormClosedEventArgs e);

        #endregion

        #region Enums

        public enum FormState
        {
            Cancel = 0,
            Save = 1
        }

        #endregion
    }
}
