/*
 * Read-only profile of a player: display name, country, and string maps of ID mappings and
 * segments.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerProfileData
{
	/// <summary>
	/// The dictionaries are stored as given, without copying, so later changes the caller makes to
	/// them show through.
	/// </summary>
	public PlayerProfileData(string displayName, string country, Dictionary<string, string> idMappings, Dictionary<string, string> segments)
	{
		DisplayName = displayName;
		Country = country;
		IDMappings = idMappings;
		Segments = segments;
	}

	public string DisplayName { get; private set; }
	public string Country { get; private set; }
	public Dictionary<string, string> IDMappings { get; private set; }
	public Dictionary<string, string> Segments { get; private set; }
}
