/*
 * A list of timestamp strings together with an integer count.
 */
using System.Collections.Generic;

namespace TrackIS.SharedMethods.Domain
{
    public class TimelineData
    {
        public List<string> Timestamps { get; set; }
        public int Count { get; set; }
    }
}
