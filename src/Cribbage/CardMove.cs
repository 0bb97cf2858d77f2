/*
 * Records a scored move that plays one card, tagged as a card-play move as soon as it is
 * constructed.
 */
using CardLibrary;
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace Cribbage
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CardMove : ScoredMove
    {
        /// <summary>
        /// Opt-in serialization writes this private field to JSON, not the Card property.
        /// </summary>
        [JsonProperty]
        private PlayingCard card;

        public CardMove()
        {
            Type = MoveType.CardPlay;
        }

        public PlayingCard Card
        {
            get { return card; }
            set { card = value; }
        }
    }
}
