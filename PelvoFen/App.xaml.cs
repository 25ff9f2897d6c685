using PelvoFen.Helpers;
using PelvoFen.Interface;
using PelvoFen.Models;
using PelvoFen.Services;
using PelvoFen.Views;
using Syncfusion.Licensing;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelvoFen
{
    public partial class App : Application
    {
        /// <summary>
        /// The host for remote calls
        /// </summary>
        public static string Host => "api.timestudy.example";

        /// <summary>
        /// Work centers from API
        /// </summary>
        public static List<WorkCenter> WorkCenters { get; set; }

        /// <summary>
        //Employee Id's
        /// </summary>
        public static List<Employee> Users { get; set; }

        /// <summary>
        /// determines if this is a wood shop "app"
        /// </summary>
        public static bool IsWoodShop => WoodShopWorkCenters.Contains(DeviceInfoData.WorkCenter.Id);

        /// <summary>
        /// Holds schedules today for this work center
        /// </summary>
        public static List<WorkCenterSchedule> Schedules { get; set; }

        /// <summary>
        /// Holds a list of usernames (in lower case) that are supervisors
        /// </summary>
        public static List<string> Supervisors { get; set; }

        /// <summary>
        /// Determines if the users has supervisor access
        /// </summary>
        public static bool IsSupervisor => Supervisors.Contains(DeviceInfoData.User.username);

        /// <summary>
        /// Is this is a plant supervisor?
        /// </summary>
        public static bool IsPlantSupervisor { get; set; }


        /// <summary>
        /// The default supervisor id for offline mode
        /// </summary>
        public static int DefaultSupervisorId { get; set; }


        /// <summary>
        /// Localization Records
        /// </summary>
        public static List<LocalizationRecordLanguage> LocalizationRecords { get; set; }

        /// <summary>
        /// Holds troubleshooting mode information
        /// </summary>
        public static string DebugText { get; set; }


        private static TimeZoneHelper TimeZoneHelper = new TimeZoneHelper();


        /// <summary>
        /// Holds the data set up in this prepackage hardware
        /// </summary>
        public static DeviceInfoData DeviceInfoData { get; set; } = new DeviceInfoData();

        public static HomePage HomePage { get; set; }



        /// <summary>
        /// The timing will be here...
        /// </summary>
        public static Classes.TORRONIXServerTime TORRONIXServerTime { get; set; }


        /// <summary>
        /// Set how often TS will save itself (in seconds)
        /// </summary>
        public static int AutoSaveInterval { get; set; }


        /// <summary>
        /// The woodshop repack work center Id.  Set from the login page call
        /// </summary>
        public static int RepackWorkCenterId { get; set; } = 27;

        /// <summary>
        /// This will allow us to log stuff
        /// </summary>
        public static bool TurnOnTabletLog { get; set; }

        /// <summary>
        /// This will prevent a card from moving to work in process without a schedule
        /// </summary>
        public static bool NotAllowNoClockInOnACard { get; set; }

        /// <summary>
        /// Do not restore the schedule if this is turned on along with setting in task list won't work.
        /// </summary>
        public static bool NotRestoreNoClockInOnACard { get; set; }


        /// <summary>
        /// Indicates the work center is a woodshop
        /// </summary>
        public static int WoodShopWorkCenterId { get; set; } = 28;

        /// <summary>
        /// Indicates the work center is a woodshop
        /// </summary>
        public static int[] WoodShopWorkCenters = new int[] { 28, 36, 37, 38, 39, 40, 41 };

        /// <summary>
        /// Work Center Work Charting 
        /// </summary>
        public static Classes.WorkChartMonitor WorkChartMonitor { get; set; }

        public static Classes.InternetConnectivity InternetConnectivity { get; set; }

        /// <summary>
        /// 41 is also listed in WoodShopWorkCenters. IsWoodShop reads only that array, so changing
        /// these ids does not change it.
        /// </summary>
        public static int WoodCardCutting { get; set; } = 41;


        /// <summary>
        /// Set the Woodsshop Work Center Cutting
        /// </summary>
        public static int WoodCutting { get; set; } = 36;

        /// <summary>
        /// Set the Woodsshop Work Center Assembly
        /// </summary>
        public static int WoodAssembly { get; set; } = 37;

        /// <summary>
        /// Set the Woodsshop Work Center Packing
        /// </summary>
        public static int WoodPacking { get; set; } = 38;

        /// <summary>
        /// Set the Indirect Work Center
        /// </summary>
        public static int IndirectWorkCenterId { get; set; } = 42;


        /// <summary>
        /// lunch time will refresh this at the beginning of the day
        /// </summary>
        public static int LunchTimeStudyId { get; set; }


        /// <summary>
        /// break time will refresh this at the beginning of the day
        /// </summary>
        public static int BreakTimeStudyId { get; set; }

        /// <summary>
        /// Work Center for Lunch Time 
        /// </summary>
        public static int LunchWorkCenter { get; set; } = 46;


        /// <summary>
        /// Work Center for Break Time 
        /// </summary>
        public static int BreakWorkCenter { get; set; } = 47;


        /// <summary>
        /// Same colour as the Primary resource in App.xaml, written in lower case.
        /// </summary>
        public static string BlueColor { get; set; } = "#2196f3";

        public App()
        {
            // Registered here so that any page built later in this constructor can resolve
            // IMessageService.
            DependencyService.Register<IMessageService, MessageService>();

            // DependencyService.Get returns null when no implementation is registered, so each
            // platform project must supply an IApkInstaller.
            var apkInstaller = DependencyService.Get<IApkInstaller>();

            apkInstaller.RequestPermissions();

            // These lists are created before any page opens. IsSupervisor calls
            // Supervisors.Contains and would throw on null. The match is case-sensitive, so the
            // username must arrive in the same case as the stored names.
            Supervisors = new List<string>();
            Schedules = new List<WorkCenterSchedule>();
            LocalizationRecords = new List<LocalizationRecordLanguage>();

            // Created before OnResume can first run. OnResume still guards against null.
            InternetConnectivity = new Classes.InternetConnectivity(null);

            // Loads the App.xaml resources. RGBColor reads Current.Resources, so it only works
            // after this call.
            InitializeComponent();

            // The license must be registered before any Syncfusion control is created, so this
            // comes before the login page at the end.
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");

            // The log level is set before Initialize so that the initialization itself is logged.
            OneSignalSDK.DotNet.OneSignal.Debug.LogLevel = OneSignalSDK.DotNet.Core.Debug.LogLevel.Verbose; // Mobile push notifications

            OneSignalSDK.DotNet.OneSignal.Initialize("YOUR_ONESIGNAL_APP_ID");
            // The task is not awaited, so the login page opens while the permission prompt may
            // still be pending.
            OneSignalSDK.DotNet.OneSignal.Notifications.RequestPermissionAsync(true);
            MainPage = new NavigationPage(new LoginPage());

            // Keeps the display awake only while this app is in the foreground.
            DeviceDisplay.KeepScreenOn = true;

            Global.Init();
        }


        public void ProcessWorkChart()
        {
        }




        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
            // Only resume triggers a re-check here. Start and sleep do nothing.
            InternetConnectivity?.ReCheckConnectivityOnResume();
        }


        #region ColorHelpers #1a1b1e
        /// <summary>
        /// The key must name a Color resource. A missing key throws, and a non-Color value fails
        /// the cast. Alpha is dropped. For example, "Primary" (#2196F3) gives R 0x21=33, G 0x96=150
        /// and B 0xF3=243, which is "#2196F3".
        /// </summary>
        public static string RGBColor(string color)
        {
            Color xColor = (Color)Current.Resources[color];
            return String.Format("#{0:X2}{1:X2}{2:X2}",
                            (int)(xColor.R * 255),
                            (int)(xColor.G * 255),
                            (int)(xColor.B * 255));
        }

        #endregion


        public static class Global
        {
            #region Public Methods

            public static void Init()
            {
            }

            #endregion Public Methods
        }

        /// <summary>
        /// supervisor break popup
        /// </summary>
        public static Controls.TimeStudyEditControl BreakTS { get; set; }


        /// <summary>
        /// supervisor lunch popup
        /// </summary>
        public static Controls.TimeStudyEditControl LunchTS { get; set; }
    }
}
