/*
 * Runs a request-and-reply text protocol over the serial link that DependencyService supplies as
 * ISyncSPPBth, one job at a time on a BackgroundWorker. A starter method passes a WorkCommand to
 * RunWorkerAsync; DoWork stores it as the result and runs the matching routine, which writes a
 * request, reads the reply byte by byte until a silent gap and leaves the outcome in the static
 * wbuffer. RunWorkerCompleted then publishes wbuffer through MessagingCenter under that command's
 * key and sets BlockingQueue.jobDone. A three-minute timer, restarted for each job, cancels the
 * worker. Other public methods run the same routines on the caller's thread.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Threading;
using System.Diagnostics;
using System.Text;
using Xamarin.Forms;
using System.Timers;

namespace LorvaVik.Drivers
{
    /// <summary>
    /// One instance owns one BackgroundWorker, so it runs one job at a time, while wbuffer and mut
    /// are static and are shared by every instance of the class.
    /// </summary>
    public class Protocol
    {


        /// <summary>
        /// Code page passed to Encoding.GetEncoding for requests written by READ, WriteValue and
        /// _SetBRM and for decoding every reply; 1251 is the Windows Cyrillic page, a single-byte
        /// encoding. The handshake string in Read_ is the one request sent as ASCII.
        /// </summary>
        public const int RU_ENC = 1251;
        #region Constant

        /// <summary>
        /// Upper bound on reads per request in READ and WriteValue. It is also the limit below
        /// which readlen and readlen_w turn a refusal reply into null, so the caller counts it as
        /// an empty read and reads again.
        /// </summary>
        private static int TRYCOUNT = 7;
        private static int WAITCONT = 100;
        private readonly Guid MyServiceUuid = new Guid("{00001101-0000-1000-8000-00805F9B34FB}");
        /// <summary>
        /// Request strings by key: 0 is sent by Read_ after the port opens, 1 by the CA0 reads, 2
        /// by the spd reads, 3 by the sum reads, 4 by the CA1 reads, 6 by the time reads and 7 by
        /// every ping routine.
        /// </summary>
        private Dictionary<int, string> TextCommand;
        private Dictionary<int, int> CommandAnswer;

        #endregion
        #region Delegate Thread

        public event WorkHandler WorkComleat;
        public delegate void WorkHandler(object sender, UEventPools.UEPElementEventArgs eventArgs);

        #endregion
        /// <summary>
        /// Runs every job started through RunWorkerAsync. BackgroundWorker throws
        /// InvalidOperationException when RunWorkerAsync is called while a job is still running,
        /// and only Connect checks IsBusy first, so a new job should be started only after the
        /// previous one has completed.
        /// </summary>
        BackgroundWorker WorkProc;
        /// <summary>
        /// Pool of pause lengths in milliseconds: the 6th to the 105th primes, 13 up to 571. READ,
        /// Read_ and _SetBRM pick one by random index and sleep that long before writing.
        /// </summary>
        List<int> rndtick;
        private EventWaitHandle handle = new AutoResetEvent(false);

        /// <summary>
        /// Watchdog for the running job: DoWork restarts it, RunWorkerCompleted stops it, and if it
        /// elapses first OnTimedEvent requests cancellation of the worker.
        /// </summary>
        private System.Timers.Timer Alarmtimer;
        /// <summary>
        /// Command of the job now in DoWork. READ checks it to end a PING exchange after a single
        /// read when the main queue's timer is off.
        /// </summary>
        private WorkCommand Cpoint;
        private Stream stream;

        /// <summary>
        /// Input for the next job, set by the caller before starting it. Read_ casts it to
        /// BluetoothDeviceInfo and the write routines read it with "as string", so a value of
        /// another type becomes null there.
        /// </summary>
        public object argument;
        /// <summary>
        /// Outcome of the most recent exchange, read by every completion message. The routines
        /// mostly assign it while holding mut; the readers here do not take the lock. It is null
        /// until the first job assigns it.
        /// </summary>
        public static string wbuffer;
        /// <summary>
        /// Trace text for one exchange. READ, WriteValue and Read_ reset it and the read helpers
        /// append what they received or the exception text, so when it is logged it covers only the
        /// current exchange.
        /// </summary>
        string log = "";
        private StreamReader Rstream;
        /// <summary>
        /// Creates the watchdog without starting it. The interval is 3*60*1000 = 180000 ms, three
        /// minutes; a System.Timers.Timer keeps firing every interval until stopped, so the Stop in
        /// RunWorkerCompleted also prevents further cancellations.
        /// </summary>
        private void setTimer()
        {
            Alarmtimer = new System.Timers.Timer();
             Alarmtimer.Interval =3*60*1000/*milliseconds*/;
            Alarmtimer.Elapsed += OnTimedEvent;
        }

        /// <summary>
        /// Runs on a thread-pool thread when the watchdog elapses. CancelAsync only sets
        /// CancellationPending; the read loops notice it at their next check, so a ReadByte already
        /// blocked finishes its own timeout first. DoWork never sets e.Cancel, so completion still
        /// reports the command with whatever wbuffer holds.
        /// </summary>
        private void OnTimedEvent(object sender, ElapsedEventArgs e)
        {
            WorkProc.CancelAsync();
        }
        /// <summary>
        /// Order matters here: the command table and pause pool must exist before any job runs, and
        /// the timer must exist before DoWork starts it. get_primes(6553) yields far more than 105
        /// primes, so GetRange(5, 100) stays in range.
        /// </summary>
        public Protocol()
        {
             CreateCommand();
             rndtick = get_primes(6553).GetRange(5, 100);
             setTimer();
             WorkProc = new BackgroundWorker();
             WorkProc.WorkerSupportsCancellation = true;
             WorkProc.DoWork += BackgroundWorker_DoWork;
             WorkProc.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// Builds a write frame; for example cmd "spd" and value "12" give "#W;spd;12$".
        /// String.Format renders a null value as empty text, so a missing value gives "#W;spd;$".
        /// </summary>
        protected string MakeWriteFrm(string cmd, string value)
        {
            return String.Format("#W;{0};{1}$", cmd, value);
        }


        /// <summary>
        /// Sends one write frame and waits for an acknowledgement, returning true only for a reply
        /// that starts with "#Y" and ends with "$". The frame is written once; each further try
        /// only reads again without re-sending. On return wbuffer holds the accepted reply, or
        /// "empty", "notstart #" or "" on failure.
        /// </summary>
        public bool WriteValue(string cmd, string value)
        {
            string request = "";
            // Timeout of the port on entry. The read helper lowers the port timeout to 500 ms
            // after each byte, and this value is written back after the retry loop.
            int oldTimeOut= Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().TimeOut;
            
            try
            {
                // Drops stale bytes in both directions so that the reply read later belongs to
                // this frame. An IOException here is ignored and the write still goes ahead.
                Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().DiscardOutBuffer();
                Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().DiscardInBuffer();
                lock (mut) { wbuffer = ""; }
            }
            catch (System.IO.IOException errorMessageEOS) { }
            try
            {
                log = "";
                request = MakeWriteFrm(cmd,value);
                App.logger.Debug(" > > > " + request);
                // Code page 1251 keeps each character of the frame, Cyrillic included, to a single
                // byte.
                byte[] bytest = System.Text.Encoding.GetEncoding(Protocol.RU_ENC).GetBytes(request);
                Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().Write(bytest, 0, bytest.Length);
            }
            catch (TimeoutException errorMessageTO)
            {
                // Any write failure ends the call with false before anything is read; wbuffer
                // keeps the value cleared above and the trace goes to the log at a level set by
                // the exception type.
                log = log + errorMessageTO.ToString() + "\r\n";
                App.logger.Error(log);
                return false;

            }
            catch (System.InvalidOperationException errorMessageIO)
            {
                log = log + errorMessageIO.ToString() + "\r\n";
                App.logger.Warn(log);
                return false;
            }
            catch (System.IO.IOException errorIOException)
            {
                log = log + errorIOException.ToString() + "\r\n";
                App.logger.Error(log);
                return false;
            }
            catch
            {
                log = log + "Write error";
                App.logger.Fatal(log);
                return false;
            }

            List<byte> totalBytes = new List<byte>();
            StringBuilder total = new StringBuilder("");
            

          
            // Checked after the write: a link that closed in the meantime ends the call here with
            // false, before the port timeout was changed.
            if (!Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().IsOpen)
            {
                App.logger.Warn("Нет подключения");
                return false;
            }
            // Each pass reads one reply through readlen_w, which gets this count as tc. Empty
            // replies, text without a leading "#" and refusals each add one try; a "#Y" frame
            // ending in "$" is kept and leaves the loop at once. After seven unanswered reads
            // obuffer is left null or empty.
            int tryCount = 0;
            string obuffer = "";
            bool res =true ;
            
            do
            {
                res=true;
                if (tryCount == 0)
                {
                    App.logger.Info("Write "+request);

                }
                else
                {
                    App.logger.Info("read answer tryCount=" + tryCount.ToString());
                }
                obuffer = "";
                // A cancelled job stops before the next read and returns false without discarding
                // buffers or restoring the timeout.
                if (WorkProc.CancellationPending)
                {  
                        return false;
                    
                }
                obuffer = readlen_w(oldTimeOut, tryCount);
                App.logger.Trace("stmp" + obuffer);
                if (string.IsNullOrEmpty(obuffer))
                {
                    tryCount++;
                    lock (mut) { wbuffer = ""; }
                }
                else
                {
                    // Noise without the leading "#" is discarded from the port, so the next try
                    // waits for fresh bytes instead of reading the rest of the noise.
                    if (!obuffer.StartsWith("#"))
                    {
                        try
                        {
                            Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().DiscardOutBuffer();
                            Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().DiscardInBuffer();
                        }
                        catch (System.IO.IOException errorMessageEOS) { }
                        catch (System.InvalidOperationException errorMessageIO) { }
                        catch
                        {

                        }
                        tryCount++;
                    }
                    else
                    {
                        if (obuffer.StartsWith("#N") && tryCount < Protocol.TRYCOUNT)
                        {
                            tryCount++;
                            lock (mut) { wbuffer = ""; }
                        }
                        else
                        {
                            // The accepted frame is copied to wbuffer and the loop ends without
                            // the pause below.
                            if (obuffer.StartsWith("#Y") && obuffer.EndsWith("$"))
                            {
                                tryCount = Protocol.TRYCOUNT;
                                lock (mut) { wbuffer = obuffer; }
                                break;
                            }
                            else
                            {
                                tryCount++;
                                lock (mut) { wbuffer = "";  }
                            }
                        }
                    }
                }
                // res stays true only when obuffer is null: StartsWith then throws, the empty
                // catch swallows it, and the block below posts the try count and pauses before the
                // next read. An empty string or any text that is not a complete "#Y" frame sets
                // res to false, so those retries follow at once.
                try
                {
                    if (!obuffer.StartsWith("#Y") || !obuffer.EndsWith("$")) res = false;
                }
                catch
                {

                }
                if (res)
                {
                    // Publishes the current try count under the TryCount key, then waits 2000 ms
                    // before the next read.
                    Xamarin.Forms.MessagingCenter.Send<object, int>(this, EventPoolEnum.EventPoolAllowedEvents.TryCount.ToString(), tryCount);
                    System.Threading.Thread.Sleep(2000);
                }

            }
            while (tryCount < Protocol.TRYCOUNT);
            // A cancellation seen after the loop also returns false, again without clearing
            // buffers or restoring the timeout.
            if (WorkProc.CancellationPending)
            {
                    
                    return false;
                
            }

            // Clears leftovers of the exchange so the next job starts from an empty port; failures
            // here are ignored.
            try
            {
                Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().DiscardOutBuffer();
                Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().DiscardInBuffer();
            }
            catch (System.IO.IOException errorMessageEOS) { }
            catch (System.InvalidOperationException errorMessageIO) { }
            catch
            {
            }
            try
            {

                // Puts back the timeout read on entry, undoing the 500 ms gap timeout set by
                // readlen_w.
                Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().TimeOut = oldTimeOut;

                
            }
            catch (System.IO.IOException errorMessageIO)
            {
            }

            catch
            {
            }

            App.logger.Debug(log);
            // From here the outcome is classified: no reply sets wbuffer to "empty"; a stored
            // wbuffer without a leading "#" gives "notstart #"; a "#N" reply is stored briefly but
            // fails the "#Y" test below and ends as "", like any other text. Only a "#Y" frame
            // ending in "$" passes every check.
            if (string.IsNullOrEmpty(obuffer))
            {
                wbuffer = "empty";
                App.logger.Debug(wbuffer + "\r\nresult = " + false.ToString());
                return false;
            }
            if (!wbuffer.StartsWith("#"))
            {
                wbuffer = "notstart #";
                App.logger.Debug(wbuffer + "\r\nresult = " + false.ToString());
                return false;
            }
            if (obuffer.StartsWith("#N"))
            {
                wbuffer = obuffer;
                App.logger.Debug(wbuffer + "\r\nresult =  ?");
            }
            else if (obuffer.StartsWith("#Y") && obuffer.EndsWith("$"))
            {
                wbuffer = obuffer;
                App.logger.Debug(wbuffer + "\r\nresult =  ?");
            }
            else
            {
                wbuffer = "";
                App.logger.Debug("StartsWith(#Y)And EndsWith($)" + wbuffer + "\r\nresult = " + false.ToString());
                return false;
            }


            try
            {
                if (!obuffer.StartsWith("#Y") || !obuffer.EndsWith("$"))
                {
                    wbuffer = "";
                    App.logger.Debug("!StartsWith(#Y)And EndsWith($)\r\nresult = " + false.ToString());
                    return false;
                }
            }
            catch
            {
                wbuffer = "";
                App.logger.Debug("error \r\nresult = " + false.ToString());
                return false;
            }

            // A frame that passed the checks above is never empty, so this branch returns true for
            // every accepted reply.
            if (wbuffer.Length > 0)
            {
                App.logger.Debug("\r\nresult = true");
                return true;

            }


            App.logger.Debug("\r\nresult =  false");
            return false;
        }


            /// <summary>
            /// Fills TextCommand with fixed request strings. The read routines index it directly,
            /// so a key missing from here would throw KeyNotFoundException inside the job that uses
            /// it.
            /// </summary>
            private void CreateCommand()
            {

            TextCommand = new Dictionary<int, string>();
            CommandAnswer = new Dictionary<int, int>();

            TextCommand.Add(0, "SIMCOMSPPFORAPP");
            TextCommand.Add(1, "#R;CA0;$");
            TextCommand.Add(2, "#R;spd;$");
            TextCommand.Add(3, "#R;sum;$");
            TextCommand.Add(4, "#R;CA1;$");
            TextCommand.Add(5, "~~~^^^~~~");
            TextCommand.Add(6, "#R;T;$");
            TextCommand.Add(7, "~~~###~~~");

            CommandAnswer.Add(0, 22);
            CommandAnswer.Add(1, 385);
        }

        /// <summary>
        /// Runs after DoWork returns, on the thread BackgroundWorker chooses from the context
        /// captured by RunWorkerAsync. It turns the finished command into a MessagingCenter message
        /// carrying wbuffer and then releases the queue. Most messages are queued with
        /// BeginInvokeOnMainThread, so they go out after jobDone is set, and each lambda reads
        /// wbuffer when it runs, not when it is queued.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
            {

            // If the work threw, e.Result must not be read, because BackgroundWorker rethrows the
            // error when Result is accessed. Only the flag is reset and the watchdog stopped.
            // jobDone is not signalled on this path.
            if (e.Error != null) {
                LorvaVik.Queues.BlockingQueue.wasError = false;
                Alarmtimer.Stop();
                return; 
            }
            // Stopped on the normal path too, so the watchdog cannot cancel a later job on this
            // job's time.
            Alarmtimer.Stop();

                // e.Result is the boxed WorkCommand that DoWork copied from its argument, so each
                // case matches the job that just ran.
                switch ((WorkCommand)e.Result)
                {
                    case WorkCommand.Satrtup:
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                   {
                        App.logger.Debug("Satrtup Completed");
                        Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobConnect.ToString(), wbuffer);

                    });
                        break;
                    // Both keys are sent from one queued lambda, JobBase_0 first and JobBase
                    // second, with the same wbuffer text.
                    case WorkCommand.Settings:
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                  {
                        App.logger.Debug("Read CA0 Completed");
                        Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobBase_0.ToString(), wbuffer);
                        App.logger.Debug("Read CA0 Completed 1");
                        Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobBase.ToString(), wbuffer);
                        App.logger.Debug("Read CA0 Completed 2");
                    });
                        break;
                    case WorkCommand.SPD:
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        App.logger.Debug("Read SPD Completed");
                        Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobSPD.ToString(), wbuffer);
                    });
                        break;
                    case WorkCommand.RSUM:
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                   {
                        App.logger.Debug("Read sum Completed");
                        Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobRsum.ToString(), wbuffer);
                    });
                        break;

                    // The one case sent directly on this handler's thread rather than queued to
                    // the main thread, so its subscribers run before jobDone is set below.
                    case WorkCommand.CA1:
                        App.logger.Debug("Read CA1 Completed");
                        Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobCA1.ToString(), wbuffer);
                        break;
                    // PING publishes the same text under JobPing_0 and then JobPing from one
                    // queued lambda.
                    case WorkCommand.PING:
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        App.logger.Debug("PING Completed");
                        Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobPing_0.ToString(), wbuffer);
                        Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobPing.ToString(), wbuffer);

                    });
                        break;
                    case WorkCommand.PING_2:
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                  {
                        App.logger.Debug("PING_2 Completed");
                        Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobPing_2.ToString(), wbuffer);

                    });
                        break;
                    case WorkCommand.WriteCA0:
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                   {
                        App.logger.Debug("Write CA0 Completed");
                        Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobWBase_0.ToString(), wbuffer);
                        Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobWBase.ToString(), wbuffer);

                    });
                        break;
                    case WorkCommand.WriteSPD:
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                   {
                        App.logger.Debug("Write SPD Completed");
                        Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobWSPD.ToString(), wbuffer);
                    });
                        break;
                    case WorkCommand.WriteSUM:
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        App.logger.Debug("Write SUM Completed");
                        Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobWSum.ToString(), wbuffer);
                    });
                        break;
                    case WorkCommand.WriteCA1:
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        App.logger.Debug("Write CA1 Completed");
                        Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobWCA1.ToString(), wbuffer);
                    });
                        break;
                    case WorkCommand.ReadT:
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                  {
                        App.logger.Debug("Read Time Completed");
                        Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobTime.ToString(), wbuffer);
                    });
                        break;
                    case WorkCommand.ReadT_2:
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                   {
                        App.logger.Debug("Read Time_2 Completed");
                        Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobTime_2.ToString(), wbuffer);
                    });
                        break;
                    case WorkCommand.WriteT:
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                  {
                        App.logger.Debug("Write Time Completed");
                        Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobWTime.ToString(), wbuffer);
                    });
                        break;

                    case WorkCommand.ConnectOnly:
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                   {
                        App.logger.Debug("Connect Only Completed");
                        Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobConnectOnly.ToString(), wbuffer);
                    });
                        break;

                    // BRM and Close read no reply, so their messages carry no payload.
                    case WorkCommand.BRM:
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        App.logger.Info("BRM Completed1");
                        Xamarin.Forms.MessagingCenter.Send<object>(this, EventPoolEnum.EventPoolAllowedEvents.JobBRM.ToString());
                    });
                        break;
                    case WorkCommand.Close:
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                   {
                        App.logger.Debug("Close Completed");
                        Xamarin.Forms.MessagingCenter.Send<object>(this, EventPoolEnum.EventPoolAllowedEvents.JobClose.ToString());
                    });
                        break;


                }
            // Clears the queue's error flag and signals jobDone as the last step; a failure of Set
            // is swallowed so it cannot escape the completion handler.
            LorvaVik.Queues.BlockingQueue.wasError = false;
            try
            {
				LorvaVik.Queues.BlockingQueue.jobDone.Set();
			}
			catch { }

        }


        /// <summary>
        /// Runs on the worker thread. It records the command for READ, restarts the watchdog so
        /// each job gets a full three minutes, and dispatches. Every listed case sets e.Result
        /// before its routine runs, so a routine that returns early or is cancelled still completes
        /// under its own command.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Cpoint = (WorkCommand)e.Argument;
            
            // Stop before Start makes the three-minute countdown begin afresh for this job.
            Alarmtimer.Stop();
            Alarmtimer.Start();
            // ReadT and ReadT_2 run the same routine, as do Satrtup and ConnectOnly; only the
            // completion message differs between each pair.
            switch (e.Argument)
            {
                case WorkCommand.Satrtup:
                    e.Result = e.Argument;
                    Read_();
                    return;
                case WorkCommand.Settings:
                    e.Result = e.Argument;
                    App.logger.Debug("ReadSettings_DoWork");
                    ReadSettings_();
                    return;
                case WorkCommand.SPD:
                    e.Result = e.Argument;
                    ReadSPD_();
                    return;
                case WorkCommand.RSUM:
                    e.Result = e.Argument;
                    ReadRsum_();
                    return;
                case WorkCommand.CA1:
                    e.Result = e.Argument;
                    ReadCA1_();
                    return;
                case WorkCommand.PING:
                    e.Result = e.Argument;
                    Ping_();
                    App.logger.Debug("PING_DoWork break " + e.Argument.ToString());
                    return;
                case WorkCommand.PING_2:
                    e.Result = e.Argument;
                    ping_2();
                    return;
                case WorkCommand.WriteCA0:
                    e.Result = e.Argument;
                    _WriteSettings();
                    return;
                case WorkCommand.WriteSPD:
                    e.Result = e.Argument;
                    _WriteSPD();
                    return;
                case WorkCommand.WriteSUM:
                    e.Result = e.Argument;
                    _WriteSum();
                    return;
                case WorkCommand.WriteCA1:
                    e.Result = e.Argument;
                    _WriteCA1();
                    return;
                case WorkCommand.ReadT:
                    e.Result = e.Argument;
                    _ReadT();
                    return;

                case WorkCommand.ReadT_2:
                    e.Result = e.Argument;
                    _ReadT();
                    return;
                case WorkCommand.WriteT:
                    e.Result = e.Argument;
                    _WriteT();
                    return;
                case WorkCommand.ConnectOnly:
                    e.Result = e.Argument;
                    Read_();
                    return;
                case WorkCommand.BRM:
                    e.Result = e.Argument;
                    _SetBRM();
                    return;
                case WorkCommand.Close:
                    e.Result = e.Argument;
                    _SetClose();
                    return;


            }
            // Reached only for a command that no case lists; no routine runs and e.Result is left
            // unset.
            try
            {
                App.logger.Debug("DoWork end default " + e.Argument?.ToString());

            }
            catch (Exception ex) { } 
        }
    
        /// <summary>
        /// Sieve of Eratosthenes: every number from 2 to n starts marked, and each prime found
        /// crosses out its multiples from its square upward, because smaller multiples were already
        /// crossed by smaller primes. Example n = 10: 2 crosses 4, 6, 8, 10; 3 crosses 9; the
        /// result is 2, 3, 5, 7. For n of 0 or 1 the list is empty.
        /// </summary>
        public List<int> get_primes(int n)
        {
        
            bool[] list = new bool[n + 1];
            for (int i = 2; i <= n; i++)
                list[i] = true;

            List<int> primes = new List<int>();
            for (int i = 2; i <= n; i++)
            {
                if (list[i])
                { 
                    primes.Add(i);
                    // Testing the square first keeps the inner loop from starting past n; with n =
                    // 6553 no square exceeds 6553 squared, about 42.9 million, well inside int.
                    if (i * i <= n)
                    {
                        for (int k = i * i; k <= n; k += i)
                            list[k] = false;
                    }
                }
            }
            return primes;
        }

        /// <summary>
        /// Returns a value from min up to max - 1. A new Random seeded with the current second, 0
        /// to 59, is built on each call, so calls within the same second return the same value.
        /// </summary>
        private int GetRandomNumber(int min, int max)
        {
            Random r = new Random(System.DateTime.Now.Second);
            return r.Next(min , max);
        }



        /// <summary>
        /// Sends one request string and waits for a reply starting with "#Y;" and ending with "$".
        /// After a random pause it clears the port, writes the request once in code page 1251, then
        /// reads up to TRYCOUNT replies through readlen without re-sending. It returns true with
        /// the frame in wbuffer; otherwise wbuffer becomes "empty", "notstart #" or "" and it
        /// returns false.
        /// </summary>
        private bool READ(string comand)
        {
            log = "";

            string req = string.Format(" > > > {0}", comand);
            App.logger.Debug(req);
            // Index 0 to 89 into rndtick, so the pause lies between 13 and 499 ms, the 6th and the
            // 95th primes.
            int numberInt = GetRandomNumber(0, 90);
            int msleep =
                rndtick[numberInt];
            System.Threading.Thread.Sleep(msleep);
            log = log + "sleep " + msleep.ToString() + "\r\n";
            
            try
            {

                Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().DiscardOutBuffer();
                Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().DiscardInBuffer();
                lock (mut) { wbuffer =""; }
            }
            catch (System.IO.IOException errorMessageEOS) { }
            // Read after the discard, so it is the timeout in force before this exchange; readlen
            // lowers it to 500 ms and this method writes it back after the loop.
            int oldTimeOut = Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().TimeOut;
            if (!Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().IsOpen)
            {
                return false;
            }
            try
            {
                byte[] bytest = System.Text.Encoding.GetEncoding(Protocol.RU_ENC).GetBytes(comand);
                Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().Write(bytest, 0, bytest.Length);
            }
            catch (TimeoutException errorMessageTO)
            {
                log = log + "Write cmd read error\r\n" + errorMessageTO.ToString();
                App.logger.Warn(log);
                return false;

            }
            catch (System.InvalidOperationException errorMessageIO)
            {
                log = log + "Write cmd read error\r\n" + errorMessageIO.ToString();
                App.logger.Warn(log);
                return false;

            }
            catch (System.IO.IOException errorMessageEOS)
            {
                log = log + "Write cmd read error\r\n" + errorMessageEOS.ToString();
                App.logger.Warn(log);
                return false;

            }
            catch
            {
                log = log + "Write cmd read error\r\n";
                App.logger.Warn(log);
                return false;
            }
            List<byte> totalBytes = new List<byte>();

            StringBuilder total = new StringBuilder("");
     
            if (!Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().IsOpen)
            {
                App.logger.Warn(log);
                return false;
            }
            int tryCount = 0;
            string obuffer = "";
            bool res = true;
            // Same retry scheme as WriteValue, except that the accepted and refused prefixes
            // include the semicolon, "#Y;" and "#N;".
            do
            {

                res = true;
                // Retries log at Info, except for the ping request, whose retries log at Trace
                // like every first try.
                if (tryCount != 0)
                {
                    if (!comand.Equals("~~~###~~~"))
                    {
                        App.logger.Info("READ " + comand + " tryCount=" + tryCount.ToString());
                    }
                    else
                    {
                        App.logger.Trace("READ " + comand + " tryCount=" + tryCount.ToString());
                    }
                }
                else
                {
                    App.logger.Trace("READ " + comand + " tryCount=" + tryCount.ToString());
                }
                obuffer = readlen(oldTimeOut, tryCount);
                App.logger.Trace("stmp" + obuffer);
                if (string.IsNullOrEmpty(obuffer))
                {
                    tryCount++;
                    lock (mut) { wbuffer = ""; }
                }
                else
                {
                    // The "#" test reads wbuffer, which readlen set to the same trimmed text it
                    // returned, except when readlen returned early after a read error with the
                    // earlier wbuffer.
                    if (!wbuffer.StartsWith("#"))
                    {
                        try
                        {
                            Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().DiscardOutBuffer();
                            Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().DiscardInBuffer();
                        }
                        catch (System.IO.IOException errorMessageEOS) { }
                        catch (System.InvalidOperationException errorMessageIO) { }
                        catch
                        {

                        }
                        tryCount++;
                    }
                    else
                    {
                        if (obuffer.StartsWith("#N;") && tryCount < Protocol.TRYCOUNT)
                        {
                            tryCount++;
                            lock (mut) { wbuffer = ""; }
                        }
                        else
                        {
                            if (obuffer.StartsWith("#Y;") && obuffer.EndsWith("$"))
                            {
                                tryCount = Protocol.TRYCOUNT;
                                lock (mut) { wbuffer =  obuffer; }
                                break;
                            }
                            else
                            {
                                tryCount++;
                                lock (mut) { wbuffer = "";  }
                            }
                        }
                    }
                }
                // As in WriteValue, res stays true only for a null obuffer, so only null reads
                // trigger the TryCount message and the two-second pause.
                try
                {
                    if (!obuffer.StartsWith("#Y;") || !obuffer.EndsWith("$")) res = false;
                }
                catch
                {

                }
                if (res)
                {
                    Xamarin.Forms.MessagingCenter.Send<object, int>(this, EventPoolEnum.EventPoolAllowedEvents.TryCount.ToString(), tryCount);
                    System.Threading.Thread.Sleep(2000);
                }

                // For a PING job, when the main queue's timer is not enabled, each call to READ
                // makes a single read whatever the reply was.
                if ((Cpoint == WorkCommand.PING) && (App.mainQueue.timer.Enabled == false)) break;
            }
            while (tryCount < Protocol.TRYCOUNT);

            try
            {
                Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().DiscardOutBuffer();
                Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().DiscardInBuffer();
            }
            catch (System.IO.IOException errorMessageEOS) { }
            catch (System.InvalidOperationException errorMessageIO) { }
            catch
            {
            }
            try
            {
                Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().TimeOut = oldTimeOut;
            }
            catch (System.IO.IOException errorMessageIO)
            {
            }
            catch
            {
            }
            App.logger.Debug("read wait break");
            // Same classification as WriteValue with the semicolon prefixes: only a "#Y;...$"
            // frame returns true and stays in wbuffer; a "#N;" reply is stored here and then
            // replaced by "" by the check below.
            if (string.IsNullOrEmpty(obuffer))
            {
                lock (mut)
                {
                    wbuffer = "empty";
                    App.logger.Debug(wbuffer + "\r\nresult = " + false.ToString());
                }
                return false;
            }
            if (!wbuffer.StartsWith("#"))
            {
                lock (mut)
                {
                    wbuffer = "notstart #";
                    App.logger.Debug(wbuffer + "\r\nresult = " + false.ToString());
                }
                return false;
            }
            if (obuffer.StartsWith("#N;"))
            {
                lock (mut)
                {
                    wbuffer = obuffer;
                    
                }
                App.logger.Debug("#N;\r\nresult =  ?");
            }
            else if (obuffer.StartsWith("#Y;") && obuffer.EndsWith("$"))
            {
                lock (mut)
                {
                    wbuffer = obuffer;
                }
                App.logger.Debug("#Y;\r\nresult =  ?");
            }
            else
            {
                lock (mut)
                {
                    wbuffer = "";
                    App.logger.Debug( "not StartsWith(#Y;)And EndsWith($)\r\nresult = " + false.ToString());
                }
                return false;
            }


            try
            {
                if (!obuffer.StartsWith("#Y;") || !obuffer.EndsWith("$"))
                {
                    lock (mut)
                    {
                        wbuffer = "";
                        App.logger.Debug("!StartsWith(#Y;)And EndsWith($)\r\nresult = " + false.ToString());
                    }
                    return false;
                }
            }
            catch
            {
                lock (mut)
                {
                    wbuffer = "";
                    App.logger.Debug("error \r\nresult = " + false.ToString());
                }
                return false;
            }

            if (wbuffer.Length > 0)
            {
                App.logger.Debug("\r\nresult = true");
                return true;

            }

            App.logger.Debug("\r\nresult =  false");
            return false;
        }
    
        /// <summary>
        /// Collects one reply: it waits up to the port timeout for the first byte, then sets the
        /// timeout to 500 ms so a gap of that length ends the reply. The bytes are decoded with
        /// code page 1251, trimmed, stored in wbuffer, and the given timeout is written back.
        /// Returns null for a closed port, an empty reply, a failed timeout restore, or "#N;" while
        /// tc is below TRYCOUNT; returns "" when cancelled.
        /// </summary>
        private string readlen(int timeout, int tc)
        {
            
            List<byte> totalBytes = new List<byte>();
            bool TimeOut = false;
            StringBuilder total = new StringBuilder("");
            if (!Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().IsOpen)
            {
                return null;
            }
            while (true)
            {
                // Checked before every byte, so cancellation ends collection at the next byte and
                // drops what was read so far.
                if (WorkProc.CancellationPending)
                {
                    
                        return "";
                }
                byte b = 0;
                
                try
                {
                    // A TimeoutException is the normal end of a reply; any other exception returns
                    // the current wbuffer, which the caller cleared before writing unless that
                    // clearing itself failed.
                    b = Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().ReadByte();
                }
                catch (System.TimeoutException)
                {
                    TimeOut = true;

                }
                catch (System.InvalidOperationException errorMessageIO)
                {

                    log = log + "Read error\r\n" + errorMessageIO.ToString() + "\r\n";
                    return wbuffer;

                }
                catch (System.IO.EndOfStreamException errorMessageEOS)
                {
                    log = log + "Read error\r\n" + errorMessageEOS.ToString() + "\r\n";
                    return wbuffer;

                }
                catch (System.IO.IOException errorIOException)
                {
                    log = log + "Read error\r\n" + errorIOException.ToString() + "\r\n";
                    return wbuffer;

                }
                catch
                {
                    log = log + "Read error\r\n";
                    return wbuffer;

                }
                // Set after every read, including the one that timed out, so only the first byte
                // waits the longer timeout. Example: with a 2000 ms timeout, a reply arriving
                // after 800 ms with bytes 20 ms apart ends about 500 ms after its last byte.
                Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().TimeOut = 500;
                if (TimeOut) break;
                totalBytes.Add(b);
            }
            byte[] arrBytes = totalBytes.ToArray();
            StringBuilder content_over_str = new StringBuilder();
            content_over_str.Append(System.Text.Encoding.GetEncoding(Protocol.RU_ENC).GetString(arrBytes, 0, arrBytes.Length));
            string data = content_over_str.ToString();
            // Trim removes surrounding whitespace and line breaks, so the prefix and suffix tests
            // see the frame's own "#" and "$".
            data = data.Trim();
            if (data != "") total.Append(data);
            log = log + " < < < " + total.ToString();
            
            try
            {
                Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().TimeOut = timeout;
            }
            catch (System.IO.IOException errorMessageIO)
            {
                log = log + errorMessageIO.ToString() + "\r\n";
                App.logger.Error(errorMessageIO, log);
                lock (mut)
                { wbuffer = ""; }
                return null;
            }
            catch
            {
                log = log + "error\r\n";
                App.logger.Error(log);
                wbuffer = "";
                return null;
            }

            lock (mut) { wbuffer = total.ToString(); }
            if (String.IsNullOrEmpty(wbuffer))
            {
                return null;
            }

            // A refusal before the last try comes back as null, so READ treats it like silence and
            // reads again.
            if (wbuffer.StartsWith("#N;") && tc < Protocol.TRYCOUNT) return null;
            return wbuffer;
        }

        /// <summary>
        /// Reply collection for WriteValue, working like readlen but with more logging and a looser
        /// refusal test: any reply starting with "#N", with or without the semicolon, returns null
        /// while tc is below TRYCOUNT. A reply that is not a refusal is logged at Info with the
        /// whole exchange trace.
        /// </summary>
        private string readlen_w(int timeout, int tc)
        {

            List<byte> totalBytes = new List<byte>();
            bool TimeOut = false;
            StringBuilder total = new StringBuilder("");
            if (!Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().IsOpen)
            {
                App.logger.Warn("Нет подключения");
                return null;
            }
            while (true)
            {
                if (WorkProc.CancellationPending)
                {
                    App.logger.Warn("команда отменена");
                    // A byte may already have shortened the timeout to 500 ms; the caller's is put back.
                    Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().TimeOut = timeout;
                    return "";
                }
                byte b = 0;

                try
                {
                    b = Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().ReadByte();
                }
                catch (System.TimeoutException)
                {
                    TimeOut = true;

                }
                catch (System.InvalidOperationException errorMessageIO)
                {

                    log = log + "Read error\r\n" + errorMessageIO.ToString() + "\r\n";
                    return wbuffer;

                }
                catch (System.IO.EndOfStreamException errorMessageEOS)
                {
                    log = log + "Read error\r\n" + errorMessageEOS.ToString() + "\r\n";
                    return wbuffer;

                }
                catch (System.IO.IOException errorIOException)
                {
                    log = log + "Read error\r\n" + errorIOException.ToString() + "\r\n";
                    return wbuffer;

                }
                catch
                {
                    log = log + "Read error\r\n";
                    return wbuffer;

                }
                Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().TimeOut = 500;
                if (TimeOut) break;
                totalBytes.Add(b);
            }
            byte[] arrBytes = totalBytes.ToArray();
            StringBuilder content_over_str = new StringBuilder();
            content_over_str.Append(System.Text.Encoding.GetEncoding(Protocol.RU_ENC).GetString(arrBytes, 0, arrBytes.Length));
            string data = content_over_str.ToString();
            data = data.Trim();
            if (data != "") total.Append(data);
            log = log + " < < < " + total.ToString();

            try
            {
                Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().TimeOut = timeout;
            }
            catch (System.IO.IOException errorMessageIO)
            {
                log = log + errorMessageIO.ToString() + "\r\n";
                App.logger.Error(errorMessageIO, log);
                lock (mut)
                { wbuffer = ""; }
                return null;
            }
            catch
            {
                log = log + "error\r\n";
                App.logger.Error(log);
                lock (mut)
                { wbuffer = ""; }
                return null;
            }

            lock (mut) { wbuffer = total.ToString(); }

            if (String.IsNullOrEmpty(wbuffer))
            {
                App.logger.Error("empty string");
                return null;
            }

            // At TRYCOUNT or above the refusal is returned as text so the caller can classify it;
            // WriteValue's loop always passes a lower count.
            if (wbuffer.StartsWith("#N"))
            {
                if (tc < Protocol.TRYCOUNT)
                {
                    App.logger.Trace("Start #N try again");
                    return null;
                }
                else
                {
                    App.logger.Trace("Start #N stop try");
                }
                
            }
            else
            {
                App.logger.Info(log);
            }
            return wbuffer;
        }

        /// <summary>
        /// Worker routine for RSUM: a single READ of TextCommand[3]. The bool is dropped, so the
        /// outcome reaches subscribers only through wbuffer.
        /// </summary>
        private void ReadRsum_()
        {
            READ(TextCommand[3]);

        }
        /// <summary>
        /// Worker routine for CA1: a single READ of TextCommand[4], with the outcome left in
        /// wbuffer.
        /// </summary>
        private void ReadCA1_()
        {
            READ(TextCommand[4]);
            
        }

        /// <summary>
        /// Stops the main queue's timer before starting the Satrtup job, which opens the link for
        /// the device held in argument.
        /// </summary>
        public void ReadStart()
        {

            App.mainQueue.StopTimer();
            WorkProc.RunWorkerAsync(WorkCommand.Satrtup);

        }
        /// <summary>
        /// Starts the Settings job, which reads TextCommand[1]; its completion publishes JobBase_0
        /// and then JobBase.
        /// </summary>
        public void ReadSettings()
        {

            WorkProc.RunWorkerAsync(WorkCommand.Settings);

        }
        /// <summary>
        /// Starts the SPD job, which reads TextCommand[2] and completes with JobSPD.
        /// </summary>
        public void ReadSPD()
        {

            App.logger.Debug("ReadSPD DoWork");
            WorkProc.RunWorkerAsync(WorkCommand.SPD);

        }
        /// <summary>
        /// Starts the RSUM job, which reads TextCommand[3] and completes with JobRsum.
        /// </summary>
        internal void ReadRsum()
        {

			App.logger.Debug("ReadRsum DoWork");
			WorkProc.RunWorkerAsync(WorkCommand.RSUM);

        }
        /// <summary>
        /// Starts the CA1 job, which reads TextCommand[4] and completes with JobCA1 sent directly
        /// on the completion thread.
        /// </summary>
        internal void ReadCA1()
        {

			App.logger.Debug("ReadCA1 DoWork");
			WorkProc.RunWorkerAsync(WorkCommand.CA1);

        }

        /// <summary>
        /// Worker routine for Settings: a single READ of TextCommand[1]; the result stays in
        /// wbuffer.
        /// </summary>
        public void ReadSettings_()
        {
            READ(TextCommand[1]);
            App.logger.Debug("ReadSettings_ end");
        }

        /// <summary>
        /// Same exchange as the Settings job but run on the caller's thread, which is blocked for
        /// the pause, every read and any two-second waits; ReadCA0Compleat publishes the result
        /// afterwards.
        /// </summary>
        public void ReadCA0()
        {

            READ(TextCommand[1]);



        }
        /// <summary>
        /// Runs READ on a pool task but waits for it synchronously, so the caller is blocked as
        /// with ReadCA0 and the returned task is already finished. The text is the bool's ToString,
        /// "True" or "False"; the reply itself is in wbuffer.
        /// </summary>
        public async Task<string> ReadCA0_A(string val)
        {
            var taskCA0 = new Task<string>(() =>
            {
                return READ(TextCommand[1]).ToString();

            });
            taskCA0.Start();
            taskCA0.Wait();
            return taskCA0.Result;

        }
        /// <summary>
        /// Publishes wbuffer on the calling thread under the same two keys, in the same order, as
        /// the Settings completion.
        /// </summary>
        public void ReadCA0Compleat()
        {
            App.logger.Debug("Read CA0 Completed");
            Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobBase_0.ToString(), wbuffer);
            App.logger.Debug("Read CA0 Completed 1");
            Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobBase.ToString(), wbuffer);
            App.logger.Debug("Read CA0 Completed 2");
        }

        /// <summary>
        /// Caller-thread counterpart of the SPD job; ReadspdCompleat publishes the result.
        /// </summary>
        public void Readspd()
        {

            READ(TextCommand[2]);


        }
        public void ReadspdCompleat()
        {
            App.logger.Debug("Read SPD Completed");
            Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobSPD.ToString(), wbuffer);
        }
        /// <summary>
        /// Caller-thread counterpart of the RSUM job; ReadSUMCompleat publishes the result under
        /// JobRsum.
        /// </summary>
        public void ReadSUM()
        {

            READ(TextCommand[3]);


        }
        public void ReadSUMCompleat()
        {
            App.logger.Debug("Read SUM Completed");
            Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobRsum.ToString(), wbuffer);
        }

        /// <summary>
        /// Caller-thread time read with TextCommand[6]; the request string is traced before it is
        /// sent.
        /// </summary>
        public void ReadT()
        {
            App.logger.Trace(TextCommand[6]);
            READ(TextCommand[6]);
        }
        /// <summary>
        /// Uses the key JobTime3, which none of the worker completions sends.
        /// </summary>
        public void ReadTimeCompleat()
        {
            App.logger.Debug("Read Time Completed");
            Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobTime3.ToString(), wbuffer);
        }

        /// <summary>
        /// Publishes the same wbuffer under JobTime1 and then JobTime.
        /// </summary>
        public void ReadTime1Compleat()
        {
			App.logger.Debug("Read1 Time Completed");
            Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobTime1.ToString(), wbuffer);
			Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobTime.ToString(), wbuffer);
        }

        /// <summary>
        /// Caller-thread counterpart of the CA1 job; ReadCA1Compleat publishes the result.
        /// </summary>
        public void Read_CA1()
        {

            READ(TextCommand[4]);


        }
        public void ReadCA1Compleat()
        {
            App.logger.Debug("Read CA1 Completed");
            // The handler fills the screens' models, so it runs on the UI thread, which applies their
            // bindings. The chain waits for it, and a failure in it still stops the chain.
            Xamarin.Forms.Device.InvokeOnMainThreadAsync(() =>
                Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobCA1.ToString(), wbuffer)).Wait();
        }

        /// <summary>
        /// Sends the ping request up to three times, stopping at the first READ that returns true
        /// and pausing 1500 ms after each failure. wbuffer is cleared first, so a run without an
        /// answer ends with READ's failure text. No cancellation check is made here.
        /// </summary>
        public void ReadPing2()
        {

            lock (mut) { wbuffer = ""; }
            int maxTry = 3;
            try
            {
                int tryc = 0;
                do
                {
                    bool res = false;

                    res = READ(TextCommand[7]);
                    if (tryc != 0)
                    {
                        App.logger.Info("Trycount=" + tryc.ToString() + " read res=" + res.ToString());
                    }
                    else
                    {
                        App.logger.Trace("Trycount=" + tryc.ToString() + " read res=" + res.ToString());
                    }
                    if (res)
                    {
                        break;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(1500);
                    }

                    tryc++;
                }
                while (tryc < maxTry);
            }
            catch
            {
                lock (mut)
                {
                    // An exception from READ replaces wbuffer with the refusal-shaped frame "#N;$"
                    // instead of leaving partial text.
                    wbuffer = "#N;$";
                }
            }

        }
        public void ReadPing2Compleat()
        {
			App.logger.Debug("PING_2 Completed");
            Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobPing_2.ToString(), wbuffer);
        }

        /// <summary>
        /// Same three-attempt ping as ReadPing2, with a cancellation check before each attempt, but
        /// wbuffer is not cleared first; READ clears it itself before writing.
        /// </summary>
        public void ReadPing()
        {

			int maxTry = 3;
            try
            {
                int tryc = 0;
                do
                {
                    if (WorkProc.CancellationPending)
                    {
                        App.logger.Warn("команда ping отменена");
                        return;
                        
					}
						bool res = false;

                    res = READ(TextCommand[7]);
					if (tryc != 0)
					{
                        App.logger.Info("Trycount=" + tryc.ToString() + " read res=" + res.ToString());
					}
					else
					{
                        App.logger.Trace("Trycount=" + tryc.ToString() + " read res=" + res.ToString());
					}
                    if (res)
                    {
                        break;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(1500);
                    }

                    tryc++;
                }
                while (tryc < maxTry);
            }
            catch
            {
                lock (mut)
                {
                    wbuffer = "#N;$";
                }
            }






        }
        /// <summary>
        /// Sends only JobPing, whereas the worker's PING completion sends JobPing_0 before JobPing.
        /// </summary>
        public void ReadPingCompleat()
        {
			App.logger.Debug("PING Completed");
            Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobPing.ToString(), wbuffer);
        }
        /// <summary>
        /// Caller-thread form of ReadStart: stops the main queue's timer and then runs the
        /// handshake directly.
        /// </summary>
        public void ReadStart_()
        {
            App.mainQueue.StopTimer();
            Read_();
        }

        public void ReadStartCompleat()
        {
			App.logger.Debug("Satrtup Completed");
            Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobConnect.ToString(), wbuffer);
        }

        /// <summary>
        /// Opens the link to the device in argument and performs the handshake: after clearing the
        /// port and a random pause it writes TextCommand[0] and collects the reply with a 300 ms
        /// gap timeout. Unlike READ, the reply is not checked for "#" or "$"; any trimmed text,
        /// even empty, becomes wbuffer. A failed open, write or read, or a cancellation, leaves
        /// wbuffer as "".
        /// </summary>
        public void Read_()
        {
            // The "as" cast gives null for any other type; the logging below then throws on
            // device.DeviceName, and the catch ends the job with wbuffer cleared.
            InTheHand.Net.Sockets.BluetoothDeviceInfo device = argument as InTheHand.Net.Sockets.BluetoothDeviceInfo;
            App.logger.Info("Connect...");
            try
            {
                App.logger.Debug(argument);
                App.logger.Debug(device.DeviceName);
            }
			catch
            {
                App.logger.Fatal("Connect Crach");
                lock (mut) { wbuffer = ""; }
                return;
            }
			// Open takes the device name; a false result ends the job before anything is written.
			if (!Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().Open(device.DeviceName))
			{
				App.logger.Fatal("Connect Crach");
				lock (mut) { wbuffer = ""; }
				return;

			}
            App.logger.Trace("Connect");
            log = "";
            lock (mut) { wbuffer = ""; }
            try
            {
                Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().DiscardOutBuffer();
                Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().DiscardInBuffer();
            }
            catch (System.IO.IOException errorMessageEOS) { }
            // Index 0 to 98, so the pause lies between 13 and 569 ms, a wider range than READ's.
            int sleepVal = GetRandomNumber(0, 99);
            int msleep = rndtick[sleepVal];
            System.Threading.Thread.Sleep(msleep);
            string req = String.Format("> > > {0}", TextCommand[0]);
            log = log + "sleep " + msleep.ToString() + "\r\n";
            int oldTimeOut = Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().TimeOut;
            byte[] bytest;
            try
            {
                // ASCII here instead of code page 1251; TextCommand[0] holds only ASCII letters,
                // which both encodings map to the same bytes.
                bytest = System.Text.Encoding.ASCII.GetBytes(TextCommand[0]);
                Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().Write(bytest, 0, bytest.Length);
            }
            catch (TimeoutException errorMessageTO)
            {
                log = log + errorMessageTO.ToString() + "\r\n";
                App.logger.Warn(log);
                return;
            }
            catch (System.InvalidOperationException errorMessageIO)
            {
                log = log + errorMessageIO.ToString() + "\r\n";
                App.logger.Warn(log);
                return;
            }
            catch (System.IO.IOException errorIOException)
            {
                log = log + errorIOException.ToString() + "\r\n";
                App.logger.Warn(log);
                return;
            }
            catch
            {
                log = log + "error\r\n";
                App.logger.Warn(log);
                return;
            }

            App.logger.Debug(log);
            log = "";
            List<byte> totalBytes = new List<byte>();
            bool TimeOut = false;
            bool readError = false;
            StringBuilder total = new StringBuilder("");
            do
            {
                if (WorkProc.CancellationPending)
                {

                        App.logger.Warn("команда Read_ отменена");
                        return;
                    
                }
                byte b = 0;

                try
                {
                    b = Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().ReadByte();
                }
                catch (System.TimeoutException)
                {
                    TimeOut = true;

                }
                catch (System.InvalidOperationException errorMessageIO)
                {

                    log = log + errorMessageIO.ToString() + "\r\n";
                    readError = true;
                    break;

                }
                catch (System.IO.EndOfStreamException errorMessageEOS)
                {
                    log = log + errorMessageEOS.ToString() + "\r\n";
                    readError = true;
                    break;
                }
                catch (System.IO.IOException errorIOException)
                {
                    log = log + errorIOException.ToString() + "\r\n";
                    readError = true;
                    break;
                }
                catch
                {
                    log = log + "error\r\n";
                    readError = true;
                    break;
                }
                // 300 ms gap timeout between handshake bytes, shorter than the 500 ms used by
                // readlen and readlen_w.
                Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().TimeOut = 300;
                if (TimeOut) break;
                totalBytes.Add(b);
            } while (true && !TimeOut);
            // On a read error the partial bytes are dropped; the port is cleared and its timeout
            // restored before returning, leaving wbuffer as cleared earlier.
            if (readError)
            {
                try
                {
                    Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().DiscardOutBuffer();
                    Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().DiscardInBuffer();
                }
                catch (System.IO.IOException errorMessageEOS) { }
                catch (System.InvalidOperationException errorMessageIO) { }
                catch
                {

                }
                try
                {
                    Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().TimeOut = oldTimeOut;
                }
                catch (System.IO.IOException errorMessageIO)
                {
                }
                catch
                {

                }
                return;
            }
            byte[] arrBytes = totalBytes.ToArray();

            StringBuilder content_over_str = new StringBuilder();
            content_over_str.Append(System.Text.Encoding.GetEncoding(Protocol.RU_ENC).GetString(arrBytes, 0, arrBytes.Length));
            string data = content_over_str.ToString();
            data = data.Trim();
            if (data != "") total.Append(data);
            log = log + " < < < " + total.ToString();
            try
            {
                Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().TimeOut = oldTimeOut;
            }
            catch (System.IO.IOException errorMessageIO)
            {
                log = log + errorMessageIO.ToString() + "\r\n";
            }
            catch
            {
                log = log + "error\r\n";
            }
            App.logger.Info(log);
            lock (mut) { wbuffer = total.ToString(); }
            return;
        }



        /// <summary>
        /// Worker routine for PING: the same three attempts as ReadPing, with each attempt's log
        /// line posted to the main thread. Because Cpoint is PING here, each READ makes a single
        /// read while the main queue's timer is off.
        /// </summary>
        internal void Ping_()
        {

            int maxTry = 3;
            try
            {
                int tryc = 0;
                do
                {
                    if (WorkProc.CancellationPending)
                    {

                            App.logger.Warn("команда ping отменена");
                            return;
                        
                    }
                    bool res = false;

                        res = READ(TextCommand[7]);
						Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
						{

							if (tryc != 0)
							{
								App.logger.Info("Trycount=" + tryc.ToString() + " read res=" + res.ToString());
							}
							else
							{
								App.logger.Trace("Trycount=" + tryc.ToString() + " read res=" + res.ToString());
							}
						});
                    if (res)
                    {
                        break;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(1500);
                    }

                    tryc++;
                }
                while (tryc < maxTry);
            }
            catch
            {
                lock (mut)
                {
                    wbuffer = "#N;$";
                }
            }
        }


        /// <summary>
        /// Worker routine for SPD: a single READ of TextCommand[2], with the outcome left in
        /// wbuffer.
        /// </summary>
        internal void ReadSPD_()
        {

            READ(TextCommand[2]);
        }





        public async void WriteArray(string value)
        {
            await System.Threading.Tasks.Task.FromResult<bool>(true);
        }
        /// <summary>
        /// Stops the main queue's timer before starting the PING job; READ checks that timer's
        /// Enabled flag during PING to decide whether to make further reads.
        /// </summary>
        internal void Ping()
        {
            App.logger.Debug("Ping DoWork");
            App.mainQueue.StopTimer();
            WorkProc.RunWorkerAsync(WorkCommand.PING);
        }

        /// <summary>
        /// Runs the CA0 write on the caller's thread, using the string held in argument as the
        /// value.
        /// </summary>
        public void WriteCA0()
        {
            _WriteSettings();
        }
        public void WriteCA0Compleat()
        {
            App.logger.Debug("Write CA0 Completed");
            Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobWBase.ToString(), wbuffer);
        }

        /// <summary>
        /// Writes argument as the spd value on the caller's thread. The bool result is only traced,
        /// so subscribers learn the outcome from wbuffer through WriteSPDCompleat.
        /// </summary>
        public void WriteSPD()
        {
            string value = argument as string;
            bool result = WriteValue("spd", value);
            App.logger.Trace(result);
        }
        public void WriteSPDCompleat()
        {
            App.logger.Debug("Write SPD Completed");
            Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobWSPD.ToString(), wbuffer);

        }

        /// <summary>
        /// Writes argument as the sum value on the caller's thread; WriteSUMCompleat publishes
        /// wbuffer afterwards.
        /// </summary>
        public void Write_SUM()
        {
            string value = argument as string;
            bool result = WriteValue("sum", value);
            App.logger.Trace(result);
        }
        public void WriteSUMCompleat()
        {
            App.logger.Debug("Write SUM Completed");
            Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobWSum.ToString(), wbuffer);
        }

        /// <summary>
        /// Writes argument as the CA1 value on the caller's thread; WriteCA1Compleat publishes
        /// wbuffer afterwards.
        /// </summary>
        public void Write_CA1()
        {
            string value = argument as string;
            bool result = WriteValue("CA1", value);
            App.logger.Trace(result);
        }
        public void WriteCA1Compleat()
        {
            App.logger.Debug("Write CA1 Completed");
            Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobWCA1.ToString(), wbuffer);
        }



        /// <summary>
        /// Sends the BRM string on the caller's thread; BRMCompleat then sends the payload-free
        /// JobBRM message.
        /// </summary>
        public void BRM()
        {

            _SetBRM();



        }
        public void BRMCompleat()
        {
			App.logger.Info("BRM Completed");
            Xamarin.Forms.MessagingCenter.Send<object>(this, EventPoolEnum.EventPoolAllowedEvents.JobBRM.ToString());
        }

        public void CLOSE()
        {
            _SetClose();
        }
        public void CLOSECompleat()
        {
            App.logger.Debug("Close Completed");
            Xamarin.Forms.MessagingCenter.Send<object>(this, EventPoolEnum.EventPoolAllowedEvents.JobClose.ToString());
        }


        /// <summary>
        /// Sends "#W;T;...$" whose value is day-month-year-hour-minute-second from DateTime.Now,
        /// joined with hyphens and without zero padding, so nine minutes past seven gives hour "7"
        /// and minute "9" rather than "07" and "09".
        /// </summary>
        public void Write_Time()
        {

            DateTime now = DateTime.Now;
            string sendTime = now.Day.ToString() + "-" + now.Month.ToString() + "-" + now.Year.ToString() + "-" + now.Hour.ToString() + "-" + now.Minute.ToString() + "-" + now.Second.ToString();

            bool result = WriteValue("T", sendTime);
            App.logger.Trace(result);
        }
        public void WriteTimeCompleat()
        {
            App.logger.Debug("Write Time Completed");
            Xamarin.Forms.MessagingCenter.Send<object, string>(this, EventPoolEnum.EventPoolAllowedEvents.JobWTime.ToString(), wbuffer);
        }
        /// <summary>
        /// Worker routine for WriteCA0: writes the string in argument as the CA0 value; the result
        /// is only traced and the outcome stays in wbuffer.
        /// </summary>
        private void _WriteSettings()
        {
            string value = argument as string;
            bool result = WriteValue("CA0", value);
            App.logger.Trace(result);
        }
        /// <summary>
        /// Starts the WriteCA0 job; argument must hold the value text before this call, because the
        /// worker reads it when the job runs.
        /// </summary>
        internal void WriteSettings()
        {
            App.logger.Debug("Запись 1 подготовка");
            WorkProc.RunWorkerAsync(WorkCommand.WriteCA0);
        }

        /// <summary>
        /// Starts the WriteSPD job; set argument to the value text first.
        /// </summary>
        internal void Writespd()
        {

            WorkProc.RunWorkerAsync(WorkCommand.WriteSPD);
        }
        private void _WriteSPD()
        {
            string value = argument as string;
            bool result = WriteValue("spd", value);
            App.logger.Trace(result);
        }

        /// <summary>
        /// Starts the WriteSUM job; set argument to the value text first.
        /// </summary>
        internal void WriteSUM()
        {

            WorkProc.RunWorkerAsync(WorkCommand.WriteSUM);
        }
        private void _WriteSum()
        {
            string value = argument as string;
            bool result = WriteValue("sum", value);
            App.logger.Trace(result);
        }

        /// <summary>
        /// Starts the WriteCA1 job; set argument to the value text first.
        /// </summary>
        internal void WriteCA1()
        {

            WorkProc.RunWorkerAsync(WorkCommand.WriteCA1);
        }
        private void _WriteCA1()
        {
            string value = argument as string;
            bool result = WriteValue("CA1", value);
            App.logger.Trace(result);
        }
        /// <summary>
        /// ReadTime and ReadTime_2 run the same exchange; only the completion key differs, JobTime
        /// or JobTime_2.
        /// </summary>
        internal void ReadTime()
        {
            WorkProc.RunWorkerAsync(WorkCommand.ReadT);
        }
        internal void ReadTime_2()
        {
            WorkProc.RunWorkerAsync(WorkCommand.ReadT_2);
        }


        /// <summary>
        /// Worker routine shared by ReadT and ReadT_2: a single READ of TextCommand[6].
        /// </summary>
        private void _ReadT()
        {
            App.logger.Trace(TextCommand[6]);
            READ(TextCommand[6]);


        }
        /// <summary>
        /// Starts the WriteT job, which builds the time value on the worker thread when it runs,
        /// not when this is called.
        /// </summary>
        internal void WriteTime()
        {
            WorkProc.RunWorkerAsync(WorkCommand.WriteT);
        }
        /// <summary>
        /// Worker routine for WriteT: same value format as Write_Time, written through WriteValue
        /// with command "T".
        /// </summary>
        private void _WriteT()
        {
            DateTime now = DateTime.Now;
            string sendTime = now.Day.ToString() + "-" + now.Month.ToString() + "-" + now.Year.ToString() + "-" + now.Hour.ToString() + "-" + now.Minute.ToString() + "-" + now.Second.ToString();
            bool result = WriteValue("T", sendTime);
            App.logger.Trace(result);

        }
        /// <summary>
        /// The only starter that checks IsBusy: while a job is running the request is dropped and
        /// no message is sent for it.
        /// </summary>
        internal void Connect()
        {


			if (!WorkProc.IsBusy) 
			{
                WorkProc.RunWorkerAsync(WorkCommand.ConnectOnly);

			}
        }

        /// <summary>
        /// Worker routine for PING_2: clears wbuffer, then makes the same three ping attempts as
        /// ReadPing2, with a cancellation check before each one.
        /// </summary>
        private void ping_2()
        {

            lock (mut) { wbuffer = ""; }
            int maxTry = 3;
            try
            {
                int tryc = 0;
                do
                {
                    if (WorkProc.CancellationPending)
                    {

                            App.logger.Warn("команда ping2 отменена");
                            return;
                        
                    }
                    bool res = false;

                    res = READ(TextCommand[7]);
                    if (tryc != 0)
                    {
                        App.logger.Info("Trycount=" + tryc.ToString() + " read res=" + res.ToString());
                    }
                    else
                    {
                        App.logger.Trace("Trycount=" + tryc.ToString() + " read res=" + res.ToString());
                    }
                    if (res)
                    {
                        break;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(1500);
                    }

                    tryc++;
                }
                while (tryc < maxTry);
            }
            catch
            {
                lock (mut)
                {
                    wbuffer = "#N;$";
                }
            }
        }
        /// <summary>
        /// Stops the main queue's timer and starts the PING_2 job; READ's single-read rule applies
        /// only to PING, so each attempt here may read up to TRYCOUNT times.
        /// </summary>
        internal void Ping_2()
        {
            App.mainQueue.StopTimer();
            WorkProc.RunWorkerAsync(WorkCommand.PING_2);
        }
        


        /// <summary>
        /// Writes the fixed "~~~BRM~~~" string after clearing the port and a 13 to 499 ms random
        /// pause, and reads no reply. Nothing is sent when the link is closed, and every exception
        /// is swallowed, so the BRM completion is sent either way.
        /// </summary>
        private void _SetBRM()
        {
            try
            {
                if (Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().IsOpen)
                {
                    try
                    {
                        Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().DiscardOutBuffer();
                        Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().DiscardInBuffer();
                    }
                    catch (System.IO.IOException errorMessageEOS) { }
                    int numberInt = GetRandomNumber(0, 90);
                    int msleep =
                        rndtick[numberInt];
                    System.Threading.Thread.Sleep(msleep);

                    byte[] bytest = System.Text.Encoding.GetEncoding(Protocol.RU_ENC).GetBytes("~~~BRM~~~");
                    App.logger.Debug(System.Text.Encoding.GetEncoding(Protocol.RU_ENC).GetString(bytest, 0, bytest.Length));
                    Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().Write(bytest, 0, bytest.Length);
                }
            }
            catch (System.Exception ex) { }
        }
        /// <summary>
        /// Starts the Close job; its completion sends JobClose with no payload.
        /// </summary>
        internal void Close()
        {
            WorkProc.RunWorkerAsync(WorkCommand.Close);
        }


        /// <summary>
        /// Closes the link only when it is open; any exception is swallowed, so the Close
        /// completion always follows.
        /// </summary>
        private void _SetClose()
        {
            try
            {
                if (Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().IsOpen)
                {
                    Xamarin.Forms.DependencyService.Get<ISyncSPPBth>().Close();
                }
            }
            catch (System.Exception ex) { }
        }

        /// <summary>
        /// Lock object for writes to wbuffer; being static, it is shared by every Protocol
        /// instance, as wbuffer is.
        /// </summary>
        public static object mut = new object();


    }
}
