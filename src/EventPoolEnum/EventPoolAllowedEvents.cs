/*
 * Enumerates the allowed event kinds as one flat list.
 */
namespace EventPoolEnum
{
    public enum EventPoolAllowedEvents
    {
        /// <summary>
        /// Values are implicit and follow list order from zero, so inserting or reordering a member
        /// renumbers every member after it.
        /// </summary>
        LogMSG, USBCommand, BlueToothCommand, ConnectionSettings, BarsDisconnect, SendRequest,
        JobConnect, JobBase, JobSPD, JobRsum,  JobCA1, JobPing,
        ConnetionBreak, HasChanged,
        JobWBase, JobWSPD, JobWSum, JobWCA1, JobTime,JobWTime, JobTime1, JobTime2,JobTime_2,JobConnectOnly,
        TryCount, JobPing_2,JobBase_0,JobPing_0,JobWBase_0,  JobBRM, JobClose,
        CurrentWorkBreak, CloseDialog, CloseDialog1,         JobTime3, APP_DESTROY
    }
}
