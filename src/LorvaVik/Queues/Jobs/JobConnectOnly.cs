/*
 * Queued job that gives its argument to the resolved Protocol and calls Connect on the worker
 * thread, with no task chain and no completion call.
 */
using System;
using LorvaVik.Drivers;
using Autofac;

namespace LorvaVik.Queues.Jobs
{
    public class JobConnectOnly : aJob
    {

        protected Object argument;


        void Start()
        {


            Protocol proto = App.container.Resolve<Protocol>();
            // Stays null for a job built with the parameterless constructor.
            proto.argument = this.argument;
            proto.Connect();
        }


        public JobConnectOnly()
        {
            ActionWrappers_ = Start;
        }

        public JobConnectOnly(Object _argument)
        {

            this.argument = _argument;
            ActionWrappers_ = Start;
        }
    }
}
