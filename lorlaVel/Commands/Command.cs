namespace lorlaVel.Commands
{
    /// <summary>
    /// Base of the request objects sent to lorlaVel services.
    /// </summary>
    public class Command
    {
    }
}
