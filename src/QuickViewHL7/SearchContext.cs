/*
 * Keeps most-recent-first histories of search and replace strings, plus match-case and regex
 * flags. The current search or replace value is just the head of its list, so reading it never
 * changes state, while assigning it moves or inserts the value at the front and trims the list.
 * Only the two lists carry XML array names; the current values follow from them. Copy fills in a
 * missing list before duplicating both.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace QuickViewHL7
{
    public class SearchContext
    {
        [System.Xml.Serialization.XmlArray("RecentSearches")]
        public List<string> RecentSearches;

        [System.Xml.Serialization.XmlArray("RecentReplaces")]
        public List<string> RecentReplaces;

        /// <summary>
        /// Caps both histories, not only searches.
        /// </summary>
        int MaxRecentSearches = 10;      

        public string SearchString
        {
            get
            {
                if (RecentSearches == null || RecentSearches.Count < 1)
                    return "";
                return RecentSearches[0];
            }
            set
            {
                if (RecentSearches == null)
                {
                    RecentSearches = new List<string>();
                    RecentSearches.Add(value);
                }
                else
                {
                    // Example: with [a,b,c], assigning "c" gives index 2, which is removed and
                    // then reinserted at the front, making [c,a,b]. Assigning "a" gives index 0
                    // and leaves the list unchanged. An unknown value gives -1, so nothing is
                    // removed and it is inserted at the front.
                    int index = RecentSearches.FindIndex(s => s == value);
                    if (index > 0)
                        RecentSearches.RemoveAt(index);
                    if (index != 0)
                    {
                        RecentSearches.Insert(0, value);
                        if (RecentSearches.Count > MaxRecentSearches)
                        {
                            // Only one entry can be over the cap per assignment, but this trims
                            // any excess, such as a longer deserialized list.
                            RecentSearches.RemoveRange(MaxRecentSearches, RecentSearches.Count - MaxRecentSearches);
                        }
                    }
                }
            }
        }

        public string ReplaceValue
        {
            get
            {
                if (RecentReplaces == null || RecentReplaces.Count < 1)
                    return "";
                return RecentReplaces[0];
            }
            set
            {
                if (RecentReplaces == null)
                {
                    RecentReplaces = new List<string>();
                    RecentReplaces.Add(value);
                }
                else
                {
                    int index = RecentReplaces.FindIndex(s => s == value);
                    if (index > 0)
                        RecentReplaces.RemoveAt(index);
                    if (index != 0)
                    {
                        RecentReplaces.Insert(0, value);
                        if (RecentReplaces.Count > MaxRecentSearches)
                            RecentReplaces.RemoveRange(MaxRecentSearches, RecentReplaces.Count - MaxRecentSearches);
                    }
                }
            }
        }

        bool matchCase;
        bool useRegex;

        public bool MatchCase
        {
            get { return matchCase; }
            set { matchCase = value; }
        }
        public bool UseRegex
        {
            get { return useRegex; }
            set { useRegex = value; }
        }

        public SearchContext()
        {

        }

        /// <summary>
        /// The original is changed first: a null list becomes a one-entry list holding "". That
        /// gives the list copies below a non-null source.
        /// </summary>
        public SearchContext Copy()
        {
            if (RecentSearches == null)
                SearchString = "";
            if (RecentReplaces == null)
                ReplaceValue = "";

            SearchContext o = new SearchContext();
            // The new lists mean later edits to either object's history do not reach the other.
            o.RecentSearches = new List<string>(RecentSearches);
            o.RecentReplaces = new List<string>(RecentReplaces);
            o.MatchCase = MatchCase;
            o.UseRegex = UseRegex;
            return o;
        }
    }
}
