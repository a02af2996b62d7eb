/*
 * Holds a tag's EPC, its name and a decimal read score.
 */
namespace TrackIS.SharedMethods.Domain
{
    public class TagProperties
    {

        public string TagEPC { get; set; }
        public string TagName { get; set; }
        public decimal TagReadScore { get; set; }
    }
}
