/*
 * Queued job running the protocol's ReadSPD directly on the worker thread, with no pool task, no
 * error handling of its own and no completion call.
 */
using System;
using LorvaVik.Drivers;
using Autofac;

namespace LorvaVik.Queues.Jobs
{
    public class JobSPD : aJob
    {

        protected Object argument;


        /// <summary>
        /// This Start does not call BlockingQueue.jobDone.Set itself.
        /// </summary>
        void Start()
        {

            Protocol proto = App.container.Resolve<Protocol>();

            proto.ReadSPD();
        }



        public JobSPD()
        {
            ActionWrappers_ = Start;
        }

        public JobSPD(Object _argument)
        {
            this.argument = _argument;
            ActionWrappers_ = Start;
        }
    }
}
