/*
 * Four fixed marker strings, each wrapped in angle brackets, kept as compile-time constants.
 */
namespace TrackIS.SharedProperties
{
    public class SocketMessages
    {
        public const string ConnectionSuccess = "<ConnectionSuccess>";
        public const string AggregatorStopped = "<AggregatorStopped>";
        public const string PulseTrue = "<PulseTrue>";
        public const string PulseFalse = "<PulseFalse>";
    }
}
