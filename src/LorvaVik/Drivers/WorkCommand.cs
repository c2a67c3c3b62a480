/*
 * Lists the work command kinds, numbered implicitly by their position.
 */
namespace LorvaVik.Drivers
{
    public enum WorkCommand
    {
        Satrtup, Settings, SPD, RSUM, CA1, PING,
        WriteCA0,WriteSPD,WriteSUM,WriteCA1,
        ReadT,WriteT,ReadT_2,ConnectOnly,PING_2,BRM,Close,
    }
}
