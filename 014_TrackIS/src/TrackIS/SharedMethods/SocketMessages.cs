namespace TrackIS.SharedMethods
{
    public class SpecialChars
    {
        /// <summary>
        /// Value 3 is ASCII ETX, which this code uses as the end marker of a socket message.
        /// </summary>
        public static char EOT = (char)3; //end of text
    }

    public class SocketMessages
    {
        //INFO: socket messages for communication between Aggregator and Service
        public const string ConnectionSuccess = "<ConnectionSuccess>";
        public const string AggregatorStopped = "<AggregatorStopped>";
        public const string PulseTrue = "<PulseTrue>";
        public const string PulseFalse = "<PulseFalse>";
    }
}
