using System.Collections.Generic;
using System.Linq;

namespace BrataRen.MergeDragons.Saving
{
	/// <summary>
	/// The chains of objects, each keyed by its chain's English name and ordered by chain position,
	/// and which objects the player has ever had.
	/// </summary>
	public class DiscoveryChain
	{
		public static Dictionary<string, DiscoveryChain> DiscoveryChains = new Dictionary<string, DiscoveryChain>();
		public static HashSet<string> Discovered = new HashSet<string>();

		public string ChainLocID;
		public List<MatchObjectDefinition> Chain = new List<MatchObjectDefinition>();

		public int ChainSize
		{
			get { return Chain.Count; }
		}

		public static void BuildChains(IEnumerable<MatchObjectDefinition> definitions)
		{
			DiscoveryChains = definitions
				.Where(d => !string.IsNullOrEmpty(d.ChainLocID))
				.GroupBy(d => d.ChainLocID)
				.ToDictionary(g => LanguageManager.GetEnglish(g.Key), g => new DiscoveryChain { ChainLocID = g.Key, Chain = g.OrderBy(d => d.ChainPosition).ToList() });
		}

		public static void Discover(MatchObjectDefinition definition)
		{
			Discovered.Add(definition.PrefabName);
		}

		/// <summary>
		/// True once any object of the breed's chain has been had.
		/// </summary>
		public static bool IsDiscoveredBreed(string breedId)
		{
			return DiscoveryChains.Values.Any(c => c.ChainLocID == breedId && c.Chain.Any(d => Discovered.Contains(d.PrefabName)));
		}
	}
}
