/*
 * Serializable pair linking a league type to the prefab used for it, so arrays of these can be
 * filled in the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class LeaguePrefab
{
    public LeagueType league;
    public RectTransform prefab;
}
