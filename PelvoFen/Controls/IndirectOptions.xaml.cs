/*
 * Shows a list of indirect options loaded asynchronously and reports which one the user taps. The
 * constructor creates the tap command, builds the XAML, starts loading the list and binds the view
 * to itself. When loading finishes, the list setter raises a change notification so the bound list
 * refreshes. A tap runs OptionCommand, which raises OnIndirectOption with the tapped model.
 */
using PelvoFen.Helpers;
using PelvoFen.Models;
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IndirectOptions : ContentView
    {
        /// <summary>
        /// Static, so every instance of this view shares one helper.
        /// </summary>
        private static TimeStudyHelper TimeStudyHelper = new TimeStudyHelper();

        public class IndirectOptionEventArgs : EventArgs
        {
            public PelvoFen.Models.IndirectOption IndirectOption { get; set; }
        }
        public event IndirectOption OnIndirectOption;
        public delegate void IndirectOption(object sender, IndirectOptionEventArgs e);

        List<PelvoFen.Models.IndirectOption> indirectList;
        public List<PelvoFen.Models.IndirectOption> IndirectList
        {
            get => indirectList;
            set
            {
                indirectList = value;
                OnPropertyChanged(nameof(IndirectList));
            }
        }

        public Command OptionCommand { get; }
        public IndirectOptions()
        {
            // OptionCommand has no setter and raises no change notification, so it must be
            // assigned before BindingContext is set.
            OptionCommand = new Command(OptionTapped);
            InitializeComponent();
            BindPage();
            this.BindingContext = this;

        }

        /// <summary>
        /// The constructor does not await this, so IndirectList stays null until the helper's task
        /// completes.
        /// </summary>
        async void BindPage()
        {
            IndirectList = await TimeStudyHelper.GetIndirectOptions();
        }

        void OptionTapped(object parameters)
        {
            // With no subscribers, a tap does nothing.
            if (OnIndirectOption != null)
            {
                // The command parameter must be a model IndirectOption: another type throws here,
                // while null passes through.
                var parameter = (PelvoFen.Models.IndirectOption)parameters;

                OnIndirectOption(this, new IndirectOptionEventArgs() { IndirectOption = parameter });
            }
        }
    }
}
