/*
 * Queue job whose action is empty; it leaves BlockingQueue.jobDone unset.
 */
using LorvaVik.Drivers;
using Autofac;

namespace LorvaVik.Queues.Jobs
{
    public class JobDisconnect : aJob
    {

        void jDisconnect()
        {
        }

        public JobDisconnect()
        {
            ActionWrappers_ = jDisconnect;
        }
    }
}
