/*
 * Callback signature that receives one Cribbage move.
 */
using Cribbage;

public delegate void GameContainerMoveDelegate(Move move);
