/*
 * Queued job that calls the protocol's ReadTime_2 directly on the worker thread; unlike JobTime it
 * neither stops nor restarts MainQueue's timer and reports no completion.
 */
using System;
using LorvaVik.Drivers;
using Autofac;

namespace LorvaVik.Queues.Jobs
{
    public class JobTime1 : aJob
    {

        protected Object argument;


        /// <summary>
        /// This Start does not call BlockingQueue.jobDone.Set itself.
        /// </summary>
        void Start()
        {
            Protocol proto = App.container.Resolve<Protocol>();

            proto.ReadTime_2();

        }



        public JobTime1()
        {
            ActionWrappers_ = Start;
        }

        public JobTime1(Object _argument)
        {
            this.argument = _argument;
            ActionWrappers_ = Start;
        }
    }
}
