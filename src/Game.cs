using UnityEngine;

/// <summary>
/// The running game: what state it is in and the level being played.
/// </summary>
public class Game : MonoBehaviour
{
	public static Game Instance { get; private set; }

	public static GameStateID GameState { get; set; }

	public Level CurrentLevel;

	void Awake()
	{
		Instance = this;
	}
}

public enum GameStateID
{
	LoadingLevel,
	WorldMap,
	InLevel
}
