using System.Collections.Generic;
using Cribbage;

/// <summary>
/// A category 8 perk: it is active by itself in the game modes it supports.
/// </summary>
public class PerkCat8 : PerkBase, IAutoActive
{
	public List<GameMode> SupportedGameTypes = new List<GameMode>();
}
