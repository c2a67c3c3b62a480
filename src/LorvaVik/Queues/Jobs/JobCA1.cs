/*
 * Queued job that resolves the Protocol and runs ReadCA1 directly on the worker thread, with no
 * pool task or completion call; after it returns the worker stays blocked on BlockingQueue.jobDone
 * until that event is set.
 */
using System;
using LorvaVik.Drivers;
using Autofac;

namespace LorvaVik.Queues.Jobs
{
    public class JobCA1 : aJob
    {

        protected Object argument;


        /// <summary>
        /// This Start does not call BlockingQueue.jobDone.Set itself.
        /// </summary>
        void Start()
        {
            
            Protocol proto = App.container.Resolve<Protocol>();

            proto.ReadCA1();
        }



        public JobCA1()
        {
            ActionWrappers_ = Start;
        }

        public JobCA1(Object _argument)
        {
            this.argument = _argument;
            ActionWrappers_ = Start;
        }
    }
}
