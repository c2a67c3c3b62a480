/*
 * Manages a log folder in Android shared external storage. It builds the folder's path and creates
 * it, deletes single files, and empties the folder. ClearDir gets the folder from GetDocumentPath
 * and deletes each file through ClearDocQuietly, so failed deletions are logged but successful
 * ones write no message.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Android.OS;
using Android.Preferences;

[assembly: Xamarin.Forms.Dependency(typeof(LorvaVik.Droid.FileHelper))]

namespace LorvaVik.Droid
{
  public class FileHelper : IFileHelper
  {
    [Obsolete]
    public string GetDocumentPath()
    {
      // Every "Documents" in the path becomes the log folder, e.g. /storage/emulated/0/Documents
      // becomes /storage/emulated/0/JaldeNo/BARS_BLT/LOGS/, with a trailing slash.
      string dir = global::Android.OS.Environment.GetExternalStoragePublicDirectory(global::Android.OS.Environment.DirectoryDocuments).AbsolutePath;
      dir =dir.Replace("Documents", "JaldeNo/BARS_BLT/LOGS/");
      // If creating the folder fails, the error is swallowed and the path is still returned, even
      // though the folder may not exist.
      try
      {
        if (!Directory.Exists(dir))
        {
          Directory.CreateDirectory(dir);
        }
      }
      catch (Exception e)
      {
      }

      return dir;
    }

    /// <summary>
    /// Returns true only when the file existed and was deleted. A missing file returns false and
    /// logs nothing.
    /// </summary>
    public bool ClearDoc(string Path)
    {
      if (File.Exists(Path))
      {
        try
        {
          File.Delete(Path);
          App.logger.Info("Файл удалён");
          return true;
        }
        catch (Exception e)
        {
          App.logger.Error(e, " Ошибка удаления файла ");
          return false;
        }
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Works the same as ClearDoc, but logs nothing when a deletion succeeds.
    /// </summary>
    public bool ClearDocQuietly(string Path)
    {
      if (File.Exists(Path))
      {
        try
        {
          File.Delete(Path);
          return true;
        }
        catch (Exception e)
        {
          App.logger.Error(e, " Ошибка удаления файла ");
          return false;
        }
      }
      else
      {
        return false;
      }
    }

    public bool ClearDir()
    {
      string dir = GetDocumentPath();
      // The folder is missing here only if GetDocumentPath could not create it, which returns
      // false.
      if (Directory.Exists(dir))
      {
        IEnumerable<string> enFiles = Directory.EnumerateFiles(dir);
        bool res = true;
        foreach (string enFile in enFiles)
        {
          // Once any deletion fails, the &= keeps the result false, but the loop still tries the
          // remaining files. An empty folder returns true.
          res &= ClearDocQuietly(enFile);
        }
        return res;
      }
      else
      {
        return false;
      }
    }
  }
}
