/*
 * Hosts the Xamarin.Forms app as a single-instance, portrait-only activity. OnCreate sets the main
 * theme and layout resources, then calls Init on CurrentActivity, Essentials, Forms, Material and
 * UserDialogs, and only then creates App through LoadApplication. The lifecycle callbacks log
 * through App.logger inside try blocks, so a logging failure cannot escape them. OnDestroy also
 * broadcasts APP_DESTROY through MessagingCenter. OnSaveInstanceState copies the admin and channel
 * settings from the BarsVM in App.container into the bundle.
 */
using Plugin.CurrentActivity;

using System.Timers;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

using Autofac;

using LorvaVik.ViewModels;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Acr.UserDialogs;

using XF.Material.Droid;

using Application = Android.App.Application;
using Android.Content;

namespace LorvaVik.Droid
{
  [Activity(Label = "БАРС Config",
    Icon = "@mipmap/icon",
    Theme = "@style/Theme.Splash",
    MainLauncher = false,
    LaunchMode =  LaunchMode.SingleInstance,
    ConfigurationChanges = ConfigChanges.ScreenSize,
    ScreenOrientation =  ScreenOrientation.Portrait)]
  public class MainActivity : FormsAppCompatActivity
  {
    protected override void OnCreate(Bundle savedInstanceState)
    {
      // Replaces the splash theme set in the Activity attribute with the main theme. This is done
      // before base.OnCreate so the window uses the main theme.
      SetTheme(Resource.Style.MainTheme);
      // FormsAppCompatActivity reads these layout resources during base.OnCreate, so they must be
      // set before that call.
      TabLayoutResource = Resource.Layout.Tabbar;ToolbarResource = Resource.Layout.Toolbar;
      CrossCurrentActivity.Current.Init(this, savedInstanceState);
      base.OnCreate(savedInstanceState);
      // Keeps the screen on and lets the activity turn on the screen and show over the lock
      // screen.
      Window.AddFlags(WindowManagerFlags.KeepScreenOn | WindowManagerFlags.ShowWhenLocked | WindowManagerFlags.TurnScreenOn | WindowManagerFlags.DismissKeyguard);

      Xamarin.Essentials.Platform.Init(this, savedInstanceState);
      // The log folder sits in shared storage, which needs this permission granted at run time.
      _ = Permissions.RequestAsync<Permissions.StorageWrite>();
      
      Xamarin.Forms.Forms.Init(this, savedInstanceState);
      Material.Init(this, savedInstanceState);
      global::Acr.UserDialogs.UserDialogs.Init(this);
      // LoadApplication comes last because App relies on every Init call above having run.
      LoadApplication(new App());
    }

    protected override void OnDestroy()
    {
      // The message is sent before base.OnDestroy, so subscribers react while the activity still
      // exists. The message name is the enum value's text, "APP_DESTROY".
      MessagingCenter.Send<MainActivity>(this, EventPoolEnum.EventPoolAllowedEvents.APP_DESTROY.ToString());
      base.OnDestroy();
      try
      {
        // The logger may be null, and any exception from logging is discarded so shutdown
        // continues.
        App.logger?.Debug("OnDestroy");
      }
      catch
      {
        
      }
    }

    protected override void OnStop()
    {
      base.OnStop();
      try
      {
        App.logger?.Debug("OnStop");
      }
      catch
      {
      }
    }

    protected override void OnPause()
    {
      base.OnPause();
      try
      {
        App.logger?.Debug("OnPause");
      }
      catch
      {
      }
    }

    protected override void OnRestart()
    {
      base.OnRestart();
      try
      {
        App.logger?.Debug("OnRestart");
      }
      catch
      {
      }

    }

    /* SCREEN ---------------------------------------------------------------------------------*/
    protected override void OnSaveInstanceState(global::Android.OS.Bundle outState)
    {
      try
      {
        App.logger?.Debug("OnSaveInstanceState");
      }
      catch
      {
      }

      // Autofac's Resolve throws if BarsVM is not registered in App.container.
      var model = App.container.Resolve<BarsVM>();
      outState.PutString("CSV", model.AdminVM.Softver.Value);
      outState.PutString("CHV", model.AdminVM.Hard.Value);
      outState.PutString("CCRC", model.AdminVM.CCRC.Value);
      outState.PutString("CBN", model.AdminVM.ID.Value);
      // SN and both ports are stored as ints; the other values are stored as strings.
      outState.PutInt("BSN", model.AdminVM.SN.Value);
      outState.PutString("BSI", model.AdminVM.BSI.Value);
      outState.PutString("CSI0", model.CH1.IP1.Value);
      outState.PutString("CSI1", model.CH1.IP2.Value);
      outState.PutString("CSI2", model.CH2.IP1.Value);
      outState.PutString("CSI3", model.CH2.IP2.Value);
      outState.PutInt("CSP0", model.CH1.Port.Value);
      outState.PutInt("CSP1", model.CH2.Port.Value);
      // Always call the base implementation!
      base.OnSaveInstanceState(outState);
    }

    protected override void OnRestoreInstanceState(global::Android.OS.Bundle savedInstanceState)
    {
      base.OnRestoreInstanceState(savedInstanceState);
      try
      {
        App.logger?.Debug("OnRestoreInstanceState");
      }
      catch
      {
      }

      var model = App.container.Resolve<BarsVM>();
      App.logger?.Debug("OnRestoreInstanceState"); // Позиция для отладки !!!


    }

    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
    {
      // Forwards permission results to Xamarin.Essentials so the storage request started in
      // OnCreate can finish.
      Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

      base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
    }
  }
}
