/*
 * Checks that SearchString assignments keep RecentSearches newest first, at most ten, moving a
 * repeated term to the front, and that HL7Index text shows the field one-based.
 */
using Xunit;

namespace QuickViewHL7.Tests
{
    public class RulesTests
    {
        [Fact]
        public void RecentSearchesAreNewestFirstMoveAnOldEntryToTheFrontAndKeepTen()
        {
            var context = new SearchContext();
            foreach (string term in new[] { "a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k" })
                context.SearchString = term;
            Assert.Equal(10, context.RecentSearches.Count);
            Assert.Equal("k", context.RecentSearches[0]);
            // Eleven terms went in, so the oldest, "a", was dropped.
            Assert.Equal("b", context.RecentSearches[9]);

            // A repeat of "e" moves it forward without a duplicate, so ten remain.
            context.SearchString = "e";
            Assert.Equal(new[] { "e", "k", "j", "i", "h", "g", "f", "d", "c", "b" }, context.RecentSearches);
        }

        [Fact]
        public void IndexTextShowsFieldOneBasedAndDropsTheRestForAWholeSegment()
        {
            Assert.Equal("2.4(r0).1", new HL7Index(2, 3, 1, 0).ToString());
            Assert.Equal("2", new HL7Index(2, -1, 1, 0).ToString());
            Assert.Equal("2.5", new HL7Index(2, 4, -1, -1).ToString());
        }
    }
}
