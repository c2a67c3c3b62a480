/*
 * Shows a launcher splash screen that displays the app name and version. Once the activity
 * resumes, a background task waits five seconds and then starts MainActivity.
 */
using System.Threading.Tasks;

using Acr.UserDialogs;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;

using LorvaVik;
using LorvaVik.Droid;

using XF.Material.Droid;

using Xamarin.Essentials;

namespace AppSplash.Droid.Resources
{
  /// <summary>
  /// NoHistory drops this activity from the back stack once it is left, so going back from
  /// MainActivity does not return here.
  /// </summary>
  [Activity(Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true)]
  public class SplashActivity : Activity
  {
    protected override void OnCreate(Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);
      SetContentView(Resource.Layout.temp);
      var versionInfo = FindViewById<TextView>(Resource.Id.textView1);
      // Material and UserDialogs are set up here, before MainActivity sets them up again for
      // itself.
      Material.Init(this, savedInstanceState);
      UserDialogs.Init(this);
      // Builds the text as name, space, version, dot, build. For example, name "App", version
      // "1.2" and build "7" give "App 1.2.7".
      versionInfo.Text = AppInfo.Name + " " + VersionTracking.CurrentVersion + "." + VersionTracking.CurrentBuild;
      versionInfo.TextAlignment = Android.Views.TextAlignment.ViewEnd;
    }

    protected override void OnResume()
    {
      base.OnResume();
      // This runs on every resume, not only the first, so each resume starts its own five-second
      // wait before launching MainActivity.
      var backgroundThread = new Task(() => { SimulateStartup(); });
      backgroundThread.Start();
    }

    private async void SimulateStartup()
    {
      await Task.Delay(5000);
      // Application.Context is used instead of this activity to build the intent.
      StartActivity(new Intent(Application.Context, typeof(MainActivity)));
    }
    
    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
    {
      // Passes permission results to Xamarin.Essentials so any of its pending permission requests
      // can complete.
      Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

      base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
    }
    public override void OnBackPressed()
    {
      // Кнопка "назад" запрещена
    }
  }
}
