/*
 * Base for queued jobs; the worker invokes ActionWrappers_, which each constructor sets.
 */
using System;

namespace LorvaVik.Queues
{
    public abstract class aJob: IJob
    {
        public Action<Object> ActionWrappers;
        public Action ActionWrappers_;

        protected aJob()
        {
        }
    }
}
