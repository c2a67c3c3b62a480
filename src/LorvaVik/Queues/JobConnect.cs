/*
 * Queued job that starts a read session on the protocol. Start hands the job's argument to the
 * resolved Protocol, runs ReadStart_ on a pool task and waits for a continuation that calls
 * ReadStartCompleat on success or fault. If the read is canceled, or the wait throws, it sends the
 * CloseDialog message through MessagingCenter. Either way it ends by setting BlockingQueue.jobDone
 * to release the queue worker.
 */
using System;
using LorvaVik.Drivers;
using System.Threading.Tasks;
using Autofac;
using Xamarin.Essentials;
using Termostat.Common;

namespace LorvaVik.Queues
{
    public class JobConnect : aJob
    {

        private System.IO.Stream stream;
        protected Object argument;
        public String buffer = "";
        public Protocol protocol;

  
        void Start()
        {
            Protocol proto = App.container.Resolve<Protocol>();
            // Set before the read starts; a job made with the parameterless constructor passes
            // null.
            proto.argument = this.argument;
            bool neednextstepbreak = false;

          

          
            Action act = () =>
            {
                proto.ReadStart_() ;                          
            };

            var task = Task.Factory.StartNew(act);

            var task2 = task.ContinueWith((t) =>
            {
                if (t.IsFaulted)
                {
                    if (t.Exception != null)
                    {         
                        foreach (var innerException in t.Exception.InnerExceptions)
                        {
                            // Handle each inner exception
                            Console.WriteLine(innerException.Message);
                        }
                    }
                    proto.ReadStartCompleat();
                }
                else if (t.IsCanceled)
                {
                    Console.WriteLine("IsCanceled");
                    // A canceled read skips ReadStartCompleat and leads to the CloseDialog message
                    // below.
                    neednextstepbreak = true;
                }
                else
                {
                    proto.ReadStartCompleat();

                }
            });
            
            try
            {
                // Если здесь произойдет исключение, тогда строка выведет предупреждение
                // и отобразит каждое из вложенных исключений на консоли
                task2.Wait();
             
            }
            catch (AggregateException aggregateException)
            {
                // The wait throws only when the continuation itself faulted, for example when
                // ReadStartCompleat threw.
                neednextstepbreak = true;

                foreach (var innerException in aggregateException.InnerExceptions)
                    Console.WriteLine(innerException.Message);
            }
   

            if (neednextstepbreak)
            {Xamarin.Forms.MessagingCenter.Send<object>(this, EventPoolEnum.EventPoolAllowedEvents.CloseDialog.ToString());}

            // Set last, after any CloseDialog message, so the worker takes the next job only when
            // this one has finished.
            BlockingQueue.jobDone.Set();
        }
              
        public async Task Main()
        {

            JobConnect cmd = new JobConnect();
        }
        public JobConnect()
        {
            ActionWrappers_ = Start;
        }

        public JobConnect(Object _argument)
        {
            this.argument = _argument;
            ActionWrappers_ = Start;
        }
    }
}
