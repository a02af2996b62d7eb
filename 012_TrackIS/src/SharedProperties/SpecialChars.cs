namespace TrackIS.SharedProperties
{
    public class SpecialChars
    {
        public static char EOT = (char)3; //0x03 End of Text, used as message terminator
    }
}
