using System;
using LorvaVik.Drivers;
using Autofac;

namespace LorvaVik.Queues.Jobs
{
    /// <summary>
    /// Sets the controller's clock to the phone's time, then reads it back: Write_Time and
    /// WriteTimeCompleat, then ReadT and ReadTime1Compleat. The read runs only after the write's
    /// completion handler returned normally.
    /// </summary>
    public class JobWTime : aJob
    {

        void Start()
        {
            Protocol proto = App.container.Resolve<Protocol>();
            App.mainQueue.StopTimer();
            App.logger.Info("Запись времени");

            bool neednextstepbreak = false;
            try
            {
                try { proto.Write_Time(); }
                catch (Exception ex) { Console.WriteLine(ex.Message); }
                proto.WriteTimeCompleat();

                try { proto.ReadT(); }
                catch (Exception ex) { Console.WriteLine(ex.Message); }
                proto.ReadTime1Compleat();
            }
            catch (Exception ex)
            {
                neednextstepbreak = true;
                Console.WriteLine(ex.Message);
            }

            if (neednextstepbreak)
            {
                Xamarin.Forms.MessagingCenter.Send<object>(this, EventPoolEnum.EventPoolAllowedEvents.CloseDialog1.ToString());
            }

            // As JobTime ends: polling goes on whatever the outcome.
            App.mainQueue.startTimer();
            BlockingQueue.jobDone.Set();
        }

        public JobWTime()
        {
            ActionWrappers_ = Start;
        }
    }
}
