/*
 * Runs the protocol's BRM step as one job on BlockingQueue's worker thread. Start resolves
 * Protocol from App.container, runs BRM on a pool task and waits for a continuation. That
 * continuation calls BRMCompleat when the task faulted or ran to completion, but only logs when it
 * was canceled. Start then sets BlockingQueue.jobDone, the event the worker waits on before taking
 * its next job.
 */
using System;
using System.Threading.Tasks;
using LorvaVik.Drivers;
using Autofac;
using Xamarin.Forms;

namespace LorvaVik.Queues
{
    public class JobBRM : aJob
    {

        protected Object argument;


        void Start()
        {
            Protocol proto = App.container.Resolve<Protocol>();


            Action act = () =>
            {
                proto.BRM();
            };
            var task = Task.Factory.StartNew(act);       
            
            var task2 = task.ContinueWith((t) =>
            {
                if (t.IsFaulted)
                { if (t.Exception != null)
                    {
                        foreach (var innerException in t.Exception.InnerExceptions)
                        {
                            // Handle each inner exception
                            Console.WriteLine(innerException.Message);
                        }
                    }
                    // A fault in BRM is only logged here; BRMCompleat still runs, the same as on
                    // success.
                    proto.BRMCompleat();
                }
                else if (t.IsCanceled)
                {
                    Console.WriteLine("IsCanceled");
                }
                else
                {
                     proto.BRMCompleat();                   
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


            // Reached after the wait whether or not the continuation threw, since that
            // AggregateException is caught above; until this is set the worker thread stays
            // blocked.
            BlockingQueue.jobDone.Set();
        }


    
        public JobBRM()
        {
            ActionWrappers_ = Start;
        }

        public JobBRM(object _argument)
        {
            this.argument = _argument;
            ActionWrappers_ = Start;
        }
    }
}
