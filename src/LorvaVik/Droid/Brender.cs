/*
 * Replaces the Android renderer for every Xamarin.Forms Button and forces a garbage collection on
 * each dispose.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Xamarin.Forms.Button), typeof(LorvaVik.Droid.Brender))]

namespace LorvaVik.Droid
{
  public class Brender : ButtonRenderer
  {
    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
      System.GC.Collect();
    }
  }

}
