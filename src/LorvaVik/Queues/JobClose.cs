/*
 * Queued job that runs the protocol's CLOSE step off the worker thread and reports its completion.
 * Start resolves Protocol, starts CLOSE on a pool task and blocks until a continuation has called
 * CLOSECompleat, which happens on success and on a fault but not on cancellation. Finally it sets
 * BlockingQueue.jobDone so the waiting worker moves on to the next job.
 */
using System;
using System.Threading.Tasks;
using LorvaVik.Drivers;
using Autofac;
using Xamarin.Essentials;
using Termostat.Common;
using Xamarin.Forms;

namespace LorvaVik.Queues
{
    public class JobClose : aJob
    {

        protected Object argument;


        void Start()
        {

            Protocol proto = App.container.Resolve<Protocol>();


            Action act = () =>
            {
                proto.CLOSE();
            };
            var task = Task.Factory.StartNew(act);           
            
            var task2 = task.ContinueWith((t) =>
            {
                // On a fault the inner exceptions are written to the console and CLOSECompleat is
                // still called.
                if (t.IsFaulted)
                { if (t.Exception != null)
                    {
                        foreach (var innerException in t.Exception.InnerExceptions)
                        {
                            // Handle each inner exception
                            Console.WriteLine(innerException.Message);
                        }
                    }
                    proto.CLOSECompleat();
                }
                else if (t.IsCanceled)
                {
                    Console.WriteLine("IsCanceled");
                }
                else
                {
                    proto.CLOSECompleat();                   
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
                foreach (var innerException in aggregateException.InnerExceptions)
                    Console.WriteLine(innerException.Message);
            }  


            // The worker resets this event before each job and waits on it after the action
            // returns, so without this Set no later job would be taken.
            BlockingQueue.jobDone.Set();
        }


     

        public JobClose()
        {
            ActionWrappers_ = Start;
        }

        public JobClose(object _argument)
        {
            this.argument = _argument;
            ActionWrappers_ = Start;
        }
    }
}
