using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace LorvaVik.Droid
{
  public class Brender : ButtonRenderer
  {
    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
      // Each disposal of a button renderer forces a full garbage collection.
      System.GC.Collect();
    }
  }

}
