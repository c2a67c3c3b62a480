using Android.Bluetooth;
using Android.Content;
using Android.App;
using Android.OS;
using Android.Runtime;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net.Http;
using System.Threading;
using System;
using LorvaVik.Models.bluetooth;
using InTheHand.Net.Sockets;

[assembly: Xamarin.Forms.Dependency(typeof(LorvaVik.Droid.BLTFinder))]

namespace LorvaVik.Droid
{
  /// <summary>
  /// Lists paired devices and holds one serial-port socket; each successful Open replaces the
  /// stored socket.
  /// </summary>
  public class BLTFinder : IBLTFinder, ISyncSPPBth
  {
    int timeout; // время
    BluetoothSocket BthSocket = null;

    /// <summary>
    /// True only while a socket exists and reports itself connected.
    /// </summary>
    public bool IsOpen { get { return BthSocket != null && BthSocket.IsConnected; } }
    public int TimeOut { get => timeout; set => timeout = value; }

    public BLTFinder()
    {
      TimeOut = 5000;
    }

    /// <summary>
    /// Получить список устройств.
    /// </summary>
    public List<InTheHand.Net.Sockets.BluetoothDeviceInfo> GetBLTDevList()
    {
      int sleepTime = 200;
      BluetoothAdapter BtAdapter = Android.Bluetooth.BluetoothAdapter.DefaultAdapter;
      Thread.Sleep(sleepTime);
      if (BtAdapter == null)
      {
        App.logger.Warn("No Bluetooth adapter found.");
        // No adapter gives an empty list, never null.
        return new List<BluetoothDeviceInfo>();
      }
      App.logger.Trace("Adapter found!!");
      // A disabled adapter is only logged; the bonded list is still read.
      if (!BtAdapter.IsEnabled)
      {
        App.logger.Warn("Bluetooth adapter is not enabled.");
      }
      else
      {
        App.logger.Trace("Adapter enabled!");
      }
      App.logger.Trace("count=" + BtAdapter.BondedDevices.Count.ToString());

      List<BluetoothDeviceInfo> BLTDeviceList = new List<BluetoothDeviceInfo>();
      // Only bonded devices are returned; discovery results are not collected here.
      BtAdapter.StartDiscovery();
      foreach (BluetoothDevice dev in BtAdapter.BondedDevices)
      {
        // A device that fails here, for example through a null name or a failed cast, is logged
        // and skipped, and the rest are still listed.
        try
        {
          App.logger.Trace("Paired devices found: " + dev.Name.ToUpper());
          BluetoothDeviceInfo info = (BluetoothDeviceInfo)dev;
          BLTDeviceList.Add(info);
        }
        catch (Exception ex)
        {
          App.logger.Error(ex.Message);
        }
      }
      return BLTDeviceList;
    }

    public void OpenSettings()
    {
      var intent = new Intent(global::Android.Provider.Settings.ActionBluetoothSettings);
      intent.SetFlags(ActivityFlags.NewTask);
      global::Android.App.Application.Context.StartActivity(intent); 
    }

    /// <summary>
    /// Connects to the first bonded device whose name contains the given text, ignoring case.
    /// Returns false for no adapter, a disabled adapter, no match or a failed connect. A bonded
    /// device whose name is not known yet is skipped; a null name argument throws.
    /// </summary>
    public bool Open(string name)
    {
      BluetoothDevice btDev = null;
      Android.Bluetooth.BluetoothAdapter BtAdapter = Android.Bluetooth.BluetoothAdapter.DefaultAdapter;
      if (BtAdapter == null)
      {
        return false;
      }
      if (!BtAdapter.IsEnabled)
      {
        return false;
      }
      foreach (BluetoothDevice dev in BtAdapter.BondedDevices)
      {
        if (dev.Name != null && dev.Name.ToUpper().IndexOf(name.ToUpper()) >= 0)
        {
          btDev = dev;
          break; // Если устройство по имени найдено - выходим из цикла.
        }
      }
      if (btDev == null)
      {
        return false;
      }

      //popular id
      var idBT = "00001101-0000-1000-8000-00805f9b34fb";//цифры вставляются из UUID модуля HC-05
      Java.Util.UUID id = Java.Util.UUID.FromString(idBT);
      // A socket from an earlier Open is closed before it is replaced.
      Close();
      // The insecure socket does not require an authenticated, encrypted link.
      if (Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.GingerbreadMr1)
      {
        BthSocket = btDev.CreateInsecureRfcommSocketToServiceRecord(id);
      }
      else
      {
        BthSocket = btDev.CreateRfcommSocketToServiceRecord(id);
      }
      if (BthSocket == null)
      {
        return false;
      }

      try
      {
        // Connect blocks until it connects or fails, so this call should stay off the UI thread.
        BthSocket.Connect();
      }
      catch (Exception e)
      {
        BthSocket.Close();
        return false;
      }
      return true;
    }

    /// <summary>
    /// Закрыть связь
    /// </summary>
    public void Close()
    {
      // The field keeps the closed socket, so IsOpen reads that socket's state afterwards.
      if (BthSocket != null)
      {
        BthSocket.Close();
      }
   }

    /// <summary>
    /// Sends the bytes on the socket's output stream.
    /// </summary>
    public void Write(byte[] b, int v, int length)
    {
      BthSocket.OutputStream.Write(b, v, length);
    }

    /// <summary>
    /// Waits at most TimeOut ms for a byte, then throws TimeoutException. A closed or dead socket
    /// throws IOException.
    /// </summary>
    public byte ReadByte()
    {
      if (!IsOpen)
        throw new IOException("Нет подключения");
      var deadline = DateTime.UtcNow.AddMilliseconds(timeout);
      while (!BthSocket.InputStream.IsDataAvailable())
      {
        if (DateTime.UtcNow >= deadline)
          throw new TimeoutException();
        Thread.Sleep(5);
      }
      int b = BthSocket.InputStream.ReadByte();
      if (b < 0)
        throw new IOException("Соединение закрыто");
      return (byte)b;
    }

    /// <summary>
    /// Drops the bytes already received.
    /// </summary>
    public void DiscardInBuffer()
    {
      if (!IsOpen) return;
      while (BthSocket.InputStream.IsDataAvailable())
        BthSocket.InputStream.ReadByte();
    }

    /// <summary>
    /// The socket keeps no unsent bytes; a flush sends what the stream holds.
    /// </summary>
    public void DiscardOutBuffer()
    {
      if (!IsOpen) return;
      BthSocket.OutputStream.Flush();
    }

    /// <summary>
    /// Names of the bonded devices; empty without an adapter.
    /// </summary>
    public ObservableCollection<string> PairedDevices()
    {
      var names = new ObservableCollection<string>();
      BluetoothAdapter BtAdapter = Android.Bluetooth.BluetoothAdapter.DefaultAdapter;
      if (BtAdapter == null)
        return names;
      foreach (BluetoothDevice dev in BtAdapter.BondedDevices)
        names.Add(dev.Name);
      return names;
    }
  }
}
