/*
 * Declares three enumerations with no explicit values, so each member's number is its position
 * counting from zero, ending with Unknown, Reserved and Alarm.
 */
namespace dalridor
{
    public enum _Mode
    {
        SymmetricActive,
        SymmetricPassive,
        Client,
        Server,
        Broadcast,
        Unknown
    }

    public enum _Stratum
    {
        Unspecified,
        PrimaryReference,
        SecondaryReference,
        Reserved
    }

    public enum _LeapIndicator
    {
        NoWarning,
        LastMinute61,
        LastMinute59,
        Alarm
    }
}
