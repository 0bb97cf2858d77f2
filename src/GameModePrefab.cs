/*
 * Inspector-serializable pair mapping a game mode to a prefab.
 */
using UnityEngine;
using Cribbage;

[System.Serializable]
public class GameModePrefab
{
	public GameMode gameMode;
	public RectTransform prefab;
}
