/*
 * Serializable chart entry pairing a color with a percent value.
 */
using System;
using UnityEngine;

[Serializable]
public struct ChartDatum
{
	public Color color;

	public float percent;
}
