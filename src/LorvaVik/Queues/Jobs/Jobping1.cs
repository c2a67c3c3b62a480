/*
 * Queue job whose Start resolves the container's Protocol and calls Ping_2 directly on the queue
 * worker, without setting BlockingQueue.jobDone itself.
 */
using System;
using LorvaVik.Drivers;
using Autofac;

namespace LorvaVik.Queues.Jobs
{
    /// <summary>
    /// Sends Ping_2 on the shared Protocol.
    /// </summary>
    public class Jobping1 : aJob
    {

        protected Object argument;


        void Start()
        {
            Protocol proto = App.container.Resolve<Protocol>();

            proto.Ping_2();
        }



        public Jobping1()
        {
            ActionWrappers_ = Start;
        }

        public Jobping1(Object _argument)
        {
            // Kept only on this job; unlike JobConnect, Start does not copy it onto the Protocol.
            this.argument = _argument;
            ActionWrappers_ = Start;
        }
    }
}
