using System;

namespace BrataRen.Framework.Services
{
	/// <summary>
	/// Game stats by key: set, counted up, and watched.
	/// </summary>
	public interface IGameStatsService : IService
	{
		void TrackStat(string i_statKey, Action<string, Object> i_callback);
		void Update(string i_statKey, Object i_value);
		void Increment(string i_statKey, int i_incrementValue);
	}
}
