using System;
using LorvaVik.Drivers;
using Autofac;

namespace LorvaVik.Queues.Jobs
{
    /// <summary>
    /// The periodic poll: sends Ping on the shared Protocol. Its worker completion sends JobPing
    /// and releases the queue.
    /// </summary>
    public class JobTimer : aJob
    {

        protected Object argument;


        void Start()
        {
            Protocol proto = App.container.Resolve<Protocol>();

            proto.Ping();
        }

        public JobTimer(Object _argument)
        {
            this.argument = _argument;
            ActionWrappers_ = Start;
        }
    }
}
