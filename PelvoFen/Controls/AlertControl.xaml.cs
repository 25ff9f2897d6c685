/*
 * Hosts a child ContentView and keeps re-binding it by reflection, collapsing itself when the
 * child has nothing to show. Setting Name creates and starts a BackgroundTimer whose callback is
 * Refresh(TimeSpan), which forwards to Refresh(). Refresh calls the child's public BindPage
 * method, awaits it if it returns a Task, then reads the child's bool ShowControl property. That
 * value switches ShowControlWidth and ShowControlHeight between the configured ControlWidth and
 * ControlHeight and zero. The child has to be placed through AddContentView before any refresh
 * runs, because Refresh reads it.
 */
using System;
using System.Threading.Tasks;
using PelvoFen.Classes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoFen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertControl : ContentView
    {
        /// <summary>
        /// Replaced by a new, started timer each time Name changes to a non-empty value.
        /// </summary>
        private BackgroundTimer BackgroundTimer;
        public static readonly BindableProperty CustomControlProperty = BindableProperty.Create(propertyName: "CustomControl", returnType: typeof(ContentView), declaringType: typeof(AlertControl), defaultValue: null, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty RefreshIntervalProperty = BindableProperty.Create(propertyName: "RefreshInterval", returnType: typeof(float), declaringType: typeof(AlertControl), defaultValue: null, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty NameProperty = BindableProperty.Create("Name", typeof(string), typeof(AlertControl), null, defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnNameChanged);
        private static void OnNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as AlertControl;
            var name = newValue as string;
            // Null or empty names leave any existing timer as it is.
            if (name != null && !string.IsNullOrEmpty(name))
            {
                // Create new timer and start it
                control.BackgroundTimer = new BackgroundTimer(name, 5000, control.Refresh);
                control.BackgroundTimer.Start();
            }
        }
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }
        /// <summary>
        /// The child that Refresh reflects on; it is set only by AddContentView.
        /// </summary>
        private ContentView Control { get; set; }
        /// <summary>
        /// Sizes applied when the child reports ShowControl true; a change takes effect on the next
        /// refresh.
        /// </summary>
        public int ControlWidth = 110;
        public int ControlHeight = 80;
        private int showControlWidth = 110;
        public int ShowControlWidth
        {
            get => showControlWidth;
            set
            {
                showControlWidth = value;
                // Raises the change notification so bound layout sizes follow the new value.
                OnPropertyChanged("ShowControlWidth");
            }
        }
        private int showControlHeight = 80;
        public int ShowControlHeight
        {
            get => showControlHeight;
            set
            {
                showControlHeight = value;
                OnPropertyChanged("ShowControlHeight");
            }
        }

        public ContentView CustomControl
        {
            get { return (ContentView)GetValue(CustomControlProperty); }
            set { SetValue(CustomControlProperty, value); }
        }
        public float RefreshInterval
        {
            get { return (float)GetValue(RefreshIntervalProperty); }
            set { SetValue(RefreshIntervalProperty, value); }
        }
        public AlertControl()
        {
			InitializeComponent();
        }
        private async Task AddContentView(ContentView control)
        {
            this.Control = control;
            // Add the content to the stack
            ControlContainer.Children.Add(control);
            // Binds once right away, so the visibility is correct before the timer first fires.
            await Refresh();
        }
        /// <summary>
        /// Adapter matching the timer callback; elapsed is ignored.
        /// </summary>
        public async void Refresh(TimeSpan elapsed)
        {
            await Refresh();
        }
        public async Task Refresh()
        {
            var controlType = Type.GetType(Control.GetType().ToString());
            var method = controlType.GetMethod("BindPage");
            var bindPage = method.Invoke(Control, null);
            // A BindPage that returns something other than a Task is treated as already finished
            // and is not awaited.
            var task = bindPage as Task;
            if (task != null)
            {
                await task;
            }
            // Show/Hide Control based on whether there are tasks available
            var prop = controlType.GetProperty("ShowControl");
            // The cast requires ShowControl to be a bool property on the child.
            ShowControl((bool)prop.GetValue(Control));
        }
        private void ShowControl(bool showControl)
        {
            if (showControl)
            {
                ShowControlWidth = ControlWidth;
                ShowControlHeight = ControlHeight;
            } else
            {
                // A zero size hides the control without removing the child from ControlContainer.
                ShowControlWidth = 0;
                ShowControlHeight = 0;
            }
        }
    }
}
