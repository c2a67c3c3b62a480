/*
 * Queued job that resolves the Protocol and calls ReadRsum synchronously on the worker thread;
 * after it returns the worker waits on BlockingQueue.jobDone until that event is set.
 */
using System;
using LorvaVik.Drivers;
using Autofac;

namespace LorvaVik.Queues.Jobs
{
    public class JobRsum : aJob
    {

        protected Object argument;


        /// <summary>
        /// This Start does not call BlockingQueue.jobDone.Set itself.
        /// </summary>
        void Start()
        {

            Protocol proto = App.container.Resolve<Protocol>();
            proto.ReadRsum();

        }



        public JobRsum()
        {
            ActionWrappers_ = Start;
        }

        public JobRsum(Object _argument)
        {
            this.argument = _argument;
            ActionWrappers_ = Start;
        }
    }
}
