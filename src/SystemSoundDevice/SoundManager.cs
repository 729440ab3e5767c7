/*
 * Enumerations for audio device state, session disconnect reasons and session state; the device
 * states are distinct bits 1, 2, 4 and 8, while the other two count from zero.
 */
namespace SystemSoundDevice
{
    public enum AudioDeviceState
    {
        Active = 1,
        Disabled = 2,
        NotPresent = 4,
        Unplugged = 8
    }

    public enum AudioSessionDisconnectReason
    {
        DisconnectReasonDeviceRemoval,
        DisconnectReasonServerShutdown,
        DisconnectReasonFormatChanged,
        DisconnectReasonSessionLogoff,
        DisconnectReasonSessionDisconnected,
        DisconnectReasonExclusiveModeOverride
    }

    public enum AudioSessionState
    {
        Inactive,
        Active,
        Expired
    }
}
