/*
 * Marks a scored move as a Go; it carries no card or other data of its own.
 */
using CardLibrary;
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace Cribbage
{
    [JsonObject(MemberSerialization.OptIn)]
    public class GoMove : ScoredMove
    {
        public GoMove()
        {
            Type = MoveType.Go;
        }
    }
}
