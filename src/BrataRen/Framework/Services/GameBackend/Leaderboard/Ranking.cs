/*
 * Holds one leaderboard entry: rank, player name, score, status ID, an optional social user, and
 * whether the entry is the current player.
 */
using System;
using BrataRen.Framework.Services.GameBackend.Social;

namespace BrataRen.Framework.Services.GameBackend.Leaderboard
{
	public class Ranking : IComparable<Ranking>
	{
		public Ranking (
			int rank,
			String playerName,
			int score,
			int statusID,
			bool itIsMe = false)
		{
			this.Rank = rank;
			this.PlayerName = playerName;
			this.Score = score;
			this.StatusID = statusID;
			this._itIsMe = itIsMe;
		}
		
		public int Rank {
			get;
			set;
		}
		
		public String PlayerName {
			get;
			set;
		}
		
		public int Score {
			get;
			set;
		}
		
		public int StatusID {
			get;
			set;
		}
		
		public ISocialUser SocialUser {
			get;
			set;
		}
		
		private bool _itIsMe = false;
		public bool ItIsMe {
			get{ return _itIsMe; }
		}

		public int CompareTo (Ranking otherRanking)
		{
			// Compares the other entry to this one, so sorting puts higher scores first: scores 50
			// and 80 sort as 80, 50. A null argument throws.
			return otherRanking.Score.CompareTo (Score);
		}
	}
}
