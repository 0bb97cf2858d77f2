/*
 * Holds an ordered list of PlayingCard objects and treats the end of the list as the top, so
 * dealing, LastCard and RemoveLastCard all work from the last index. Contains, Remove and
 * IndexOfCard match on UniqueId before falling back to list equality, so separate objects that
 * share an id count as one card. Instances can come from a shared ObjectPool through Get, which
 * registers an allocator and a clearing cleanup on first use; callers hand them back with Release.
 * Only the list is serialized.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace CardLibrary
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CardCollection : IEnumerable<PlayingCard>, ICollection<PlayingCard>
    {
        IEnumerator IEnumerable.GetEnumerator() { return cards.GetEnumerator(); }

        [JsonProperty]
		List<PlayingCard> cards;
		
		/// <summary>
		/// JSON deserialization and the copy constructor both start here. Copy, LastCards and the
		/// pool allocator also call it. The capacity of 6 is only a starting size; the list grows
		/// past it.
		/// </summary>
		[JsonConstructor]
		CardCollection() {
			cards = new List<PlayingCard>(6);
		}
		
		/// <summary>
		/// Builds new PlayingCard objects from each source card, unlike Add(CardCollection), which
		/// shares the same objects between both collections.
		/// </summary>
		public CardCollection(CardCollection toCopy)
			: this() {
				
			foreach (PlayingCard card in toCopy.cards) {
				cards.Add(new PlayingCard(card));
			}
        }

        /// <summary>
        /// Static, so the pool is registered once for all instances.
        /// </summary>
        static bool hasRegistered = false; 

		public int Count {
			get { return cards.Count; }
		}
		
		public PlayingCard this[int i] {
			get { return cards[i]; }
		}
		
		public IEnumerator<PlayingCard> GetEnumerator() {
			return cards.GetEnumerator();
		}
        
		/// <summary>
		/// Null when the collection is empty.
		/// </summary>
		public PlayingCard LastCard {
			get {
				if (cards.Count > 0) {
					return cards[cards.Count - 1];
				}
				
				return null;
			}
		}

		public CardCollection Copy() {
			CardCollection retVal = new CardCollection();
			foreach (PlayingCard card in cards) {
				retVal.cards.Add(card.Copy());
			}
			return retVal;
		}

		#region ICollection<PlayingCard> implementation
		

		public void CopyTo (PlayingCard[] array, int arrayIndex)
		{
			cards.CopyTo(array, arrayIndex);
		}
		
		/// <summary>
		/// Removes and returns the top (last) card, or null when empty.
		/// </summary>
		public PlayingCard DealCard() {
			PlayingCard retVal = null;
			if (cards.Count > 0) {
				retVal = DealCardAtIndex(Count - 1);
			}
			return retVal;
		}
		
		/// <summary>
		/// Only an empty collection returns null; otherwise index must be in range, or
		/// List.RemoveAt's indexer throws.
		/// </summary>
		public PlayingCard DealCardAtIndex(int index) {
			if (cards.Count > 0) {
				PlayingCard retVal = cards[index];
				cards.RemoveAt(index);
				return retVal;
			}
			return null;
		}
		
		/// <summary>
		/// Returns the top count cards, top first, without removing them; for A,B,C and count 2 the
		/// result is C,B. The cards are shared, and a count above Count throws.
		/// </summary>
		public CardCollection LastCards(int count) {
			CardCollection retVal = new CardCollection();
			
			for (int i=0; i < count; i++) {
				retVal.Add(this[Count - 1 - i]);
			}
			
			return retVal;
		}
		
		public int GetRankCount(int rank) {
			int count = 0;
			foreach (PlayingCard card in cards) {
				if (card.Rank == rank) {
					++count;
				}
			}
			return count;
		}
		
		/// <summary>
		/// Distinct ranks in ascending order; ranks 5,3,5,1 give [1,3,5].
		/// </summary>
		public int[] GetRanks() {
			List<int> retVal = new List<int>();
			foreach (PlayingCard card in cards) {
				if (!retVal.Contains(card.Rank)) {
					retVal.Add(card.Rank);
				}
			}
			
			retVal.Sort();
			
			return retVal.ToArray();
		}
		
		public bool Contains (PlayingCard card)
		{
			//We do this loop to fix a bug we had that if we had two cards with the same suit and rank
			//An c# object comparison would say they weren't the same object
			for (int i=0;i < cards.Count;i++) {
				var collectionCard = cards[i];
				if (collectionCard.UniqueId == card.UniqueId) {
					return true;
				}
			}
			return cards.Contains(card);
		}
		
		/// <summary>
		/// Fisher–Yates shuffle: Random.Range(int,int) excludes its maximum, so j runs from i to
		/// Count-1. Letting a card stay put keeps every order equally likely. The last position
		/// needs no pass.
		/// </summary>
		public void Shuffle ()
		{
			if (cards.Count == 0) return; 
			for (int i=0;i < cards.Count - 1;i++) {
				int j = UnityEngine.Random.Range(i, cards.Count);
				
				if (j == i) {
					continue;
				}
				
				PlayingCard temp = cards[i];
				cards[i] = cards[j];
				cards[j] = temp;
			}

		}

		public void Add(PlayingCard card) {
			cards.Add(card);
		}
		
		public void Insert(int index, PlayingCard card) {
			cards.Insert(index, card);
		}
		
		public void Add(CardCollection collection) {
			foreach (PlayingCard card in collection) {
				cards.Add(card);
			}
		}

		public void Add(List<PlayingCard> list) {
			foreach (PlayingCard card in list) {
				cards.Add(card);
			}
		}
		
		/// <summary>
		/// Any value other than SuitRank falls through to rank-then-suit order.
		/// </summary>
		public void Sort(CardSort sort) {
			switch (sort) {
			default:
				Sort(PlayingCard.CompareCardsRankSuit);
				break;
			case CardSort.SuitRank:
				Sort(PlayingCard.CompareCardsSuitRank);
				break;
			}
		}

        public void Sort(Comparison<PlayingCard> comparison) {
            cards.Sort(comparison);
        }

		public void RemoveAllCards()
		{
			cards.Clear();
		}

        public void Clear() {
            cards.Clear();
        }

		public bool IsReadOnly {
			get {
				return false;
			}
		}

		/// <summary>
		/// Removes only the first card whose id matches, then tries plain equality; false when
		/// neither finds it.
		/// </summary>
		public bool Remove (PlayingCard card)
		{
			//We do this loop to fix a bug we had that if we had two cards with the same suit and rank
			//An c# object comparison would say they weren't the same object
			for (int i=0;i < cards.Count;i++) {
				var collectionCard = cards[i];
				if (collectionCard.UniqueId == card.UniqueId) {
					cards.RemoveAt(i);
					return true;
				}
			}
			if (cards.Contains(card)) {
				cards.Remove(card);
				return true;
			}
			return false;
		}
		
		public bool Remove (CardCollection cardsToRemove)
		{
			bool retVal = false;
			foreach (PlayingCard card in cardsToRemove) {
				// Remove is called before the ||, so removals continue after retVal becomes true.
				retVal = Remove(card) || retVal;
			}
			return retVal;
		}
		
		/// <summary>
		/// The collection must not be empty: with no cards, RemoveAt(-1) throws.
		/// </summary>
		public PlayingCard RemoveLastCard() {
			PlayingCard retVal = LastCard;
			
			cards.RemoveAt(cards.Count - 1);
			
			return retVal;
		}
		#endregion

		/// <summary>
		/// Reference match first, then id match, so copies are found too, then an equal card; -1
		/// when absent.
		/// </summary>
		public int IndexOfCard(PlayingCard card) {
			// Checks the exact object first, so it wins over an earlier card that merely shares
			// its id.
			int index = cards.FindIndex(c => ReferenceEquals(c, card));
			if (index >= 0) {
				return index;
			}
			//We do this loop to fix a bug we had that if we had two cards with the same suit and rank
			//An c# object comparison would say they weren't the same object
			for (int i=0;i < cards.Count;i++) {
				var collectionCard = cards[i];
				if (collectionCard.UniqueId == card.UniqueId) {
					return i;
				}
			}
			
			return cards.IndexOf(card);
		}

        public override string ToString ()
        {
            return string.Format ("[CardCollection: Count={0}, {1}]", Count, Newtonsoft.Json.JsonConvert.SerializeObject(cards, Newtonsoft.Json.Formatting.Indented));
        }
        
		/// <summary>
		/// Splits on commas without trimming and appends a new card per piece; returns this for
		/// chaining.
		/// </summary>
		public CardCollection AddPlayingCardsFromString(string s)
        {
            string[] cardNames = s.Split(",".ToCharArray());
			
            foreach (string card in cardNames) {
                PlayingCard currentCard = new PlayingCard(card);
                Add(currentCard);
            }
			
			return this;
        }
		
		/// <summary>
		/// Joins each card's Identifier with commas, with no trailing separator.
		/// </summary>
		public string StringRepresentation
		{
			get {
				var sb = new System.Text.StringBuilder();
				
				for (int i=0;i < cards.Count;i++) {
					var card = cards[i];
					
					if (i > 0) {
						sb.Append (',');
					}
					
					sb.Append (card.Identifier);
				}
				
				return sb.ToString();
			}
		}
        

		static void RegisterPool() {
			if (!hasRegistered) {
				ObjectPool.RegisterPool<CardCollection> (CollectionAllocator, PoolCleanup);
				hasRegistered = true;
			}
		}
		
		static object CollectionAllocator() {
			return new CardCollection();
		}
		
		/// <summary>
		/// Clears released collections, so pooled instances come back without cards from their last
		/// user.
		/// </summary>
		static void PoolCleanup(object o) {
			(o as CardCollection).Clear();
		}

		/// <summary>
		/// Collections from here should go back through Release when done, as ComputerPlayer does
		/// with its scratch hands.
		/// </summary>
		public static CardCollection Get() {
			RegisterPool();
            return ObjectPool.GetPooledObject<CardCollection>();
        }

        public void Release() {
            ObjectPool.ReleasePooledObject<CardCollection>(this);
        }
    }

}
