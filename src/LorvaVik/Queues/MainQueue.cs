/*
 * Owns the app's job queue and turns requests and MessagingCenter messages into jobs on it. The
 * constructor creates the BlockingQueue, subscribes to ConnectionSettings and BarsDisconnect, and
 * prepares a 10-second timer that runs only after startTimer; each tick stops it and enqueues a
 * JobTimer. A disconnect runs as a message-driven chain: stop the timer, enqueue JobBRM, then on a
 * JobBRM message enqueue JobClose and wait for a JobClose message.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Timers;

namespace LorvaVik.Queues
{
    public class MainQueue
    {
        public Timer timer;
        public bool needsteps = false;
        int point;
        public Object Arg;



        public BlockingQueue  MQueue;
        internal string result;
        static object obj = new object();
      void Subscribe()
        {
            // Both handlers are registered on this instance, so UnSubscribe removes these two.
            MessagingCenter.Subscribe<object, object>(this, EventPoolEnum.EventPoolAllowedEvents.ConnectionSettings.ToString(), (OnConnection));

            // A Subscribe<object> callback takes one argument, so this binds to
            // OnDisconnect(Object), not the parameterless overload.
            MessagingCenter.Subscribe<object>(this, EventPoolEnum.EventPoolAllowedEvents.BarsDisconnect.ToString(), (OnDisconnect));
        }

        public void UnSubscribe()
        {
            
            MessagingCenter.Unsubscribe<object,object>(this, EventPoolEnum.EventPoolAllowedEvents.ConnectionSettings.ToString());
            MessagingCenter.Unsubscribe<object>(this, EventPoolEnum.EventPoolAllowedEvents.BarsDisconnect.ToString());
        }
        /// <summary>
        /// Parameterless variant: same BRM then Close sequence as OnDisconnect(Object), but it
        /// leaves needsteps and the ConnectionSettings and BarsDisconnect subscriptions as they
        /// are.
        /// </summary>
        public void OnDisconnect()
        {
            try
            {
                StopTimer();
            }
            catch
            {
            }

            // Subscribed before the job is queued, so a JobBRM message sent when the job finishes
            // already has a handler.
            MessagingCenter.Subscribe<object>(this, EventPoolEnum.EventPoolAllowedEvents.JobBRM.ToString(), (OnJobBRM1));
            SetBRM();
        }

        void OnJobBRM1(object obj)
        {
            // Unsubscribing first keeps a second JobBRM message from queuing another JobClose.
            MessagingCenter.Unsubscribe<object>(this, EventPoolEnum.EventPoolAllowedEvents.JobBRM.ToString());

            MessagingCenter.Subscribe<object>(this, EventPoolEnum.EventPoolAllowedEvents.JobClose.ToString(), (OnJobClose1));
            SetClose();
        }

        void OnJobClose1(object obj)
        {
            MessagingCenter.Unsubscribe<object>(this, EventPoolEnum.EventPoolAllowedEvents.JobClose.ToString());
        }

        //внешняя команда на отключение
        public void OnDisconnect(Object obj)
        {
            needsteps = false;

            try
            {
                StopTimer();
            }
            catch
            {
            }

            MessagingCenter.Subscribe<object>(this, EventPoolEnum.EventPoolAllowedEvents.JobBRM.ToString(), (OnJobBRM));
            SetBRM();

            
        }

        void OnJobBRM(object obj)
        {
            MessagingCenter.Unsubscribe<object>(this, EventPoolEnum.EventPoolAllowedEvents.JobBRM.ToString());

            MessagingCenter.Subscribe<object>(this, EventPoolEnum.EventPoolAllowedEvents.JobClose.ToString(), (OnJobClose));
            SetClose();

        }

        void OnJobClose(object obj)
        {
            MessagingCenter.Unsubscribe<object>(this, EventPoolEnum.EventPoolAllowedEvents.JobClose.ToString());
            // Ends the external disconnect by dropping the ConnectionSettings and BarsDisconnect
            // subscriptions, so this instance ignores later such messages.
            UnSubscribe();
        }

       
        private void OnConnection(object arg1,object arg2)
        {
            // Neither message argument is used; the job gets a null argument.
            JobConnect job = new JobConnect();
            MQueue.Enqueue(job);
        }
           

        public MainQueue()
        {
            MQueue = new BlockingQueue();
            MQueue.StartTread();
            Subscribe();

            timer = new Timer();
            // Interval in milliseconds, so a tick every 10 s while running; the timer is not
            // started here.
            timer.Interval = 10000;
            timer.Elapsed += Timer_Elapsed;
        }


        public void startTimer()
        {
            App.logger.Trace("startTimer");
            // obj is static, so every MainQueue instance shares this lock around Start and Stop.
            lock (obj)
            {
                timer.Start();
            }
        }
        public void StopTimer()
        {
             lock (obj)
            {
                timer.Stop();
            }
        }

        private  void Timer_Elapsed(Object sender, ElapsedEventArgs e)
        {
           // Elapsed is raised on a pool thread; the work is handed to another task, so the
           // handler returns at once.
           Task.Run(() =>
                {
                    PING(point);
                });

        }


        private async void PING(Object __arg)
        {
            // Stopping first means each tick queues at most one JobTimer until startTimer is
            // called again.
            StopTimer();
            TicTimer(__arg);
        }



    
        internal void GetPing(object arg)
        {

            Jobs.Jobping1 job = new Jobs.Jobping1(arg);
            MQueue.Enqueue(job);

        }

        internal void Start()
        {
            JobConnect job = new JobConnect();
            MQueue.Enqueue(job);
        }

        internal void ConnectOnly(Object arg)
        {
            Jobs.JobConnectOnly job = new Jobs.JobConnectOnly(arg);
            App.logger.Trace("ConnectOnly start ");
            MQueue.Enqueue(job);
        }

        internal void Start(Object arg)
        {

            JobConnect job = new JobConnect(arg);
            App.logger.Trace("Connect start ");
            MQueue.Enqueue(job);
        }

        internal void GetBase(object arg)
        {
            Jobs.JobBase job = new Jobs.JobBase(arg);
            MQueue.Enqueue(job);
        }

        internal void TicTimer(object arg)
        {
            Jobs.JobTimer job = new Jobs.JobTimer(arg);
            MQueue.Enqueue(job);
        }

          


        internal void SetBase(object arg)
        {
            // The cast throws InvalidCastException for a non-string argument; null or empty
            // returns without queuing anything.
            if (String.IsNullOrEmpty((String)arg)) return;

            Jobs.JobWBase job = new Jobs.JobWBase(arg);
            MQueue.Enqueue(job);
        }

       


        internal void SetTime()
        {

            Jobs.JobWTime job = new Jobs.JobWTime();
            MQueue.Enqueue(job);
        }

        internal void GetTime()
        {

            Jobs.JobTime job = new Jobs.JobTime();
            MQueue.Enqueue(job);

        }

        internal void SetBRM()
        {

            JobBRM job = new JobBRM();
            MQueue.Enqueue(job);

        }

        internal void SetClose()
        {

            JobClose job = new JobClose();
            MQueue.Enqueue(job);

        }


    }
}
