using System;

namespace LorvaVik.Queues
{
    /// <summary>
    /// A unit of work for the main queue; aJob is its base.
    /// </summary>
    public interface IJob
    {
    }
}
