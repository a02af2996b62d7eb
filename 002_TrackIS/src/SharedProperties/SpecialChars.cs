/*
 * Holds one mutable static char field, EOT, set to the control character U+0003.
 */
namespace TrackIS.SharedProperties
{
    public class SpecialChars
    {
        public static char EOT = '\u0003';
    }
}
