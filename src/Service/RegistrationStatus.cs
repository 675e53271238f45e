/*
 * Registration progress states; a default value reads as Unregistered.
 */
namespace TELVAREN.BravaFen.Runner.Service
{
    public enum RegistrationStatus
    {
        Unregistered,
        Registering,
        Registered,
        Error
    }
}
