/*
 * Gives each card a state (face down by default) and a string id, both saved through opt-in JSON.
 * New cards take ids from a static counter: it is seeded once at random, then incremented for each
 * card, so cards made in one run get consecutive numbers. The copy constructor keeps the source's
 * id.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace CardLibrary
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Card
    {
        [JsonProperty]
        CardState currentState = CardState.FaceDown;

        [JsonProperty]
        string uniqueId;
        public static long lastSeed = 0;

        public Card() {
            uniqueId = NewGuid();
        }

        public Card(Card copy) {
            currentState = copy.currentState;
            uniqueId = copy.uniqueId;
        }

        public CardState CurrentState {
            get { return currentState; } 
            set { currentState = value; }
        }

        public string UniqueId {
            get { return uniqueId; }
            set { uniqueId = value; }
        }
        string NewGuid() {
            if (lastSeed == 0) {
                lastSeed = UnityEngine.Random.Range(1,int.MaxValue);

            }
            lastSeed++;
            return lastSeed.ToString();
        }

    }
    class CardAccessLayer {
        public CardAccessLayer() {
        }
    }

}
