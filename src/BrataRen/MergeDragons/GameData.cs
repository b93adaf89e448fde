/*
 * Fills the static game data tables in a fixed order. Daily chest definitions load only while none
 * exist yet.
 */
using BrataRen.MergeDragons.DragonBook;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// Game data loaded from the sheets at start.
	/// </summary>
	public static class GameData
	{
		/// <summary>
		/// Starts as an empty array, so readers before Load see no breeds instead of null.
		/// </summary>
		public static DragonBreed[] breeds = new DragonBreed[0];

		public static void Load()
		{
			MatchObjectDefinition.LoadDefinitions();
			EnemyDefinition.LoadEnemyDefs();
			if (DailyChestDefinition.Definitions.Count == 0)
			{
				DailyChestDefinition.LoadDailyChestDefinitions();
			}
			breeds = DragonBreedLoader.Load(DragonBreedLoader.FILE_MAIN, DragonBreedLoader.FILE_EVENT);
		}
	}
}
