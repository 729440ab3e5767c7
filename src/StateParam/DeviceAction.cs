/*
 * Lists the actions a device takes; N_A is zero, the default.
 */
namespace Controllayer.StateParam
{
    public enum DeviceAction
    {
        N_A,
        STOP,
        RUN,
        PAUSE,
    }
}
