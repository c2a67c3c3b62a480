/*
 * Queued job that runs the protocol's ReadT step. Start pauses MainQueue's timer, runs ReadT on a
 * pool task and waits for a continuation that calls ReadTime1Compleat on success or fault. A
 * cancellation or a failed wait sends CloseDialog1 through MessagingCenter. The timer is then
 * started again and BlockingQueue.jobDone is set to release the worker.
 */
using System;
using System.Threading.Tasks;
using LorvaVik.Drivers;
using Autofac;
using Xamarin.Forms;

namespace LorvaVik.Queues.Jobs
{
    public class JobTime : aJob
    {

        protected Object argument;


        void Start()
        {
            Protocol proto = App.container.Resolve<Protocol>();                     
            // Stopped for the length of this job and restarted at the end, so no timer tick queues
            // a JobTimer while the read runs.
            App.mainQueue.StopTimer();
            App.logger.Info("Запрос времени");



            Action act = () =>
            {
                proto.ReadT();
            };

                      
            var task = Task.Factory.StartNew(act);

            bool neednextstepbreak = false;
           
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
                    proto.ReadTime1Compleat();
                }
                else if (t.IsCanceled)
                {

                    // Cancellation skips ReadTime1Compleat and leads to the CloseDialog1 message.
                    neednextstepbreak = true;
                    Console.WriteLine("IsCanceled");
                }
                else
                {
                    proto.ReadTime1Compleat();                   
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
                // Only a fault of the continuation itself, such as ReadTime1Compleat throwing,
                // lands here.
                neednextstepbreak = true;
                foreach (var innerException in aggregateException.InnerExceptions)
                Console.WriteLine(innerException.Message);
            }


            if (neednextstepbreak)
            {
                Xamarin.Forms.MessagingCenter.Send<object>(this, EventPoolEnum.EventPoolAllowedEvents.CloseDialog1.ToString());
            }

            // Restarted on every path that reaches here, including after a break.
            App.mainQueue.startTimer();
            BlockingQueue.jobDone.Set();
        }

        public JobTime()
        {
            ActionWrappers_ = Start;
        }

        public JobTime(Object _argument)
        {
            this.argument = _argument;
            ActionWrappers_ = Start;
        }
    }
}
