/*
 * These tests call the static MergeAndSumByTagName directly, without a running service. Entries
 * with the same TagName collapse into one, with EPCs joined by ", ", counts summed, and scores
 * summed and then scaled. Null input gives an empty list.
 */
using TrackIS.Service.Net;
using TrackIS.SharedMethods;
using Xunit;

namespace TrackIS.Service.Tests
{
    public class TagAnalysisTests
    {
        [Fact]
        public void MergeAndSumByTagName_MergesEpcsOfOneNameWithBonusAndMarksTheBest()
        {
            var results = new List<TAGAnalyseResult>
            {
                new TAGAnalyseResult { TagName = "Box", TagEPC = "E1", TagReadScore = 10m, CountInTimeFrame = 3 },
                new TAGAnalyseResult { TagName = "Box", TagEPC = "E2", TagReadScore = 5m, CountInTimeFrame = 2 },
                new TAGAnalyseResult { TagName = "Pallet", TagEPC = "E3", TagReadScore = 20m, CountInTimeFrame = 4, BestTagInFrame = true },
            };

            List<TAGAnalyseResult> merged = TrackISWindowsService.MergeAndSumByTagName(results);

            TAGAnalyseResult box = merged.Single(tag => tag.TagName == "Box");
            Assert.Equal("E1, E2", box.TagEPC);
            Assert.Equal(5, box.CountInTimeFrame);
            // Box has two EPCs: (10 + 5) × 2.4 = 36.
            Assert.Equal((10m + 5m) * 2.4m, box.TagReadScore);
            Assert.True(box.BestTagInFrame);
            // The best flag is decided by the merge, not carried over: Pallet came in flagged with
            // 20 and leaves unflagged next to Box's 36.
            Assert.False(merged.Single(tag => tag.TagName == "Pallet").BestTagInFrame);
            Assert.Empty(TrackISWindowsService.MergeAndSumByTagName(null));
        }
    }
}
