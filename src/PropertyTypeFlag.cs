/*
 * Byte flags where GameAndActor (3) equals Game (1) combined with Actor (2).
 */
using System;

[Flags]
public enum PropertyTypeFlag : byte
{
	None,
	Game,
	Actor,
	GameAndActor
}
