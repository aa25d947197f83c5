/*
 * Orders strings in natural order. Both strings are split into alternating runs of digits and
 * non-digits, and the runs are compared pairwise: digit runs by integer value, other runs as
 * strings. The first unequal pair decides. If every pair is equal, the length difference decides.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Alsanor.Adv5.Core
{
    /// <summary>
    /// Alphanumeric comparer.
    /// </summary>
    public class AlphanumericComparer : IComparer<string>
    {
        /// <summary>
        /// Compare the specified s1 and s2.
        /// </summary>
        /// <param name="s1">S1.</param>
        /// <param name="s2">S2.</param>
        public int Compare(string s1, string s2)
        {
            // A null on either side compares as equal to everything and returns 0.
            if (s1 == null)
            {
                return 0;
            }

            if (s2 == null)
            {
                return 0;
            }

            int len1 = s1.Length;
            int len2 = s2.Length;
            int marker1 = 0;
            int marker2 = 0;

            // Each pass consumes one run from each string, so the two markers advance together run
            // by run.
            while (marker1 < len1 && marker2 < len2)
            {
                char ch1 = s1 [marker1];
                char ch2 = s2 [marker2];

                // Fresh buffers are made on every pass and sized to the whole string, so any run
                // fits.
                char[] space1 = new char[len1];
                int loc1 = 0;

                char[] space2 = new char[len2];
                int loc2 = 0;

                do
                {
                    space1 [loc1++] = ch1;
                    marker1++;

                    if (marker1 < len1)
                    {
                        ch1 = s1 [marker1];
                    }
                    else
                    {
                        break;
                    }
                } 
                while (char.IsDigit (ch1) == char.IsDigit (space1 [0]));

                do
                {
                    space2 [loc2++] = ch2;
                    marker2++;

                    if (marker2 < len2)
                    {
                        ch2 = s2 [marker2];
                    }
                    else
                    {
                        break;
                    }
                } 
                while (char.IsDigit (ch2) == char.IsDigit (space2 [0]));

                string str1 = new string (space1);
                string str2 = new string (space2);

                int result;

                // A numeric comparison needs both runs to start with digits, so a digit run
                // against a letter run falls to the string comparison. Example: the runs 2 and 10
                // compare as integers, putting 2 first, where a character comparison would put 10
                // first.
                if (char.IsDigit (space1 [0]) && char.IsDigit (space2 [0]))
                {
                    // A digit run too large for int makes int.Parse throw OverflowException.
                    int thisNumericChunk = int.Parse (str1);
                    int thatNumericChunk = int.Parse (str2);

                    result = thisNumericChunk.CompareTo (thatNumericChunk);
                }
                else
                {
                    // String.CompareTo uses the current culture's rules, not ordinal order.
                    result = str1.CompareTo (str2);
                }

                if (result != 0)
                {
                    return result;
                }
            }

            // Reached only when every compared run pair was equal; the shorter string then sorts
            // first.
            return len1 - len2;
        }
    }
}
