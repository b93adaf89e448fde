/*
 * Carries a rank, a score count and a success flag as event arguments.
 */
using System;

namespace BrataRen.Framework.Services.GameService
{   
    public class RankContainer : EventArgs
    {
        /// <summary>
        /// Without the optional arguments, a rank counts one score and a successful query. The
        /// setters are internal, so outside the assembly the values are fixed after construction.
        /// </summary>
        public RankContainer(int rank, int scores = 1, bool valid = true)
        {
            Rank = rank;
            TotalScores = scores;
            QuerySuccessful = valid;
        }

        public int Rank { get; internal set; }
        public bool QuerySuccessful { get; internal set; }
        public int TotalScores { get; internal set; }


    }

}
