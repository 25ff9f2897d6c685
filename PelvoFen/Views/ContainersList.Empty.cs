using System;
using System.Drawing;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using DiPkApiHelper;
using PelvoFen.Services;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.SfDataGrid.XForms;
using PelvoFen.BusinessLogic;
using System.Timers;
using Plugin.DeviceInfo;
using AutoMapper;
using Color = Xamarin.Forms.Color;
using PelvoFen.Class;
using Syncfusion.SfPopupLayout.XForms;
using Image = Xamarin.Forms.Image;
using PelvoFen.Custom_Controls;
using Syncfusion.SfPicker.XForms;
using Application = Xamarin.Forms.Application;
using Xamarin.Forms.Internals;
using Exception = System.Exception;
using String = System.String;
using Debug = System.Diagnostics.Debug;
namespace PelvoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContainersList : ContentPage
    {
    }
}
