/*
 * Represents a card as an integer rank and a suit, with group, played and golden flags, and
 * converts between that and a short text form such as "10H" or "QS". The string constructor and
 * Identifier map to and from each other for the letter ranks A, J, Q, K and the suit letters D, C,
 * H, S. The copy constructor and Copy clone every field this class stores. The static comparers
 * return -1, 0 or 1 and fit Comparison<PlayingCard>, so they can be passed to a list sort. Only
 * JsonProperty fields are serialized, and Json.NET rebuilds cards through the protected
 * parameterless constructor.
 */
using System;
using Newtonsoft.Json;

namespace CardLibrary
{
    [System.Diagnostics.DebuggerDisplayAttribute("Rank = {rank}, Suit = {suit}")]
    [JsonObject(MemberSerialization.OptIn)]
    public class PlayingCard : Card
    {
        /// <summary>
        /// Group, played and golden start cleared, and the rank is stored without any range check.
        /// </summary>
        public PlayingCard(int cardRank, PlayingCardSuit cardSuit)
        {
            rank = cardRank;
            suit = cardSuit;
            group = 0;
            played = false;
            isGolden = false;
        }

        /// <summary>
        /// Parses text whose last character is the suit letter and whose remaining characters are
        /// the rank, so "10H" gives rank 10 of Hearts and "QS" gives rank 12 of Spades. An empty
        /// string throws on the index. A rank that is not K, Q, J, A or a number throws from
        /// int.Parse. Group, played and golden keep their default values.
        /// </summary>
        public PlayingCard(string cardString)
        {
            char suitChar = cardString[cardString.Length - 1];
            // Rank is a property that we need to parse out before
            // setting. This takes the remaining characters
            string rankString = cardString.Substring(0, cardString.Length - 1);
            switch (suitChar)
            {
                case 'D': suit = PlayingCardSuit.Diamonds; break;
                case 'C': suit = PlayingCardSuit.Clubs; break;
                case 'H': suit = PlayingCardSuit.Hearts; break;
                // Any letter other than D, C or H, including 'S', falls back to Spades.
                default: suit = PlayingCardSuit.Spades; break;
            }
            // Now convert the parsed rank string to its int equivilent
            switch (rankString)
            {
                case "K": rank = 13; break;
                case "Q": rank = 12; break;
                case "J": rank = 11; break;
                case "A": rank = 1; break;
                // Numeric ranks are parsed as written, so "10" gives 10, and the result is not
                // range-checked.
                default: rank = int.Parse(rankString); break;
            }
        }

        /// <summary>
        /// Hands the source to the base Card copy constructor, then copies the fields this class
        /// declares.
        /// </summary>
        public PlayingCard(PlayingCard toCopy) : base(toCopy)
        {
            rank = toCopy.rank;
            suit = toCopy.suit;
            played = toCopy.played;
            group = toCopy.group;
            isGolden = toCopy.isGolden;
        }

        /// <summary>
        /// Json.NET creates an empty card through this constructor, then fills the JsonProperty
        /// fields.
        /// </summary>
        [JsonConstructorAttribute]
        protected PlayingCard()
        {
        }


        [JsonProperty]
        private int rank;

        [JsonProperty]
        private PlayingCardSuit suit;

        [JsonProperty]
        private int group;

        [JsonProperty]
        private bool played;
        
        [JsonProperty]
        public bool isGolden;

        #region Properties
        public int Rank
        {
            get { return rank; }
            set { rank = value; }
        }
        
        public PlayingCardSuit Suit
        {
            get { return suit; }
            set { suit = value; }
        }
        
        public int Group
        {
            get { return group; }
            set { group = value; }
        }
        
        public bool Played
        {
            get { return played; }
            set { played = value; }
        }
        #endregion

        public PlayingCard Copy()
        {
            return new PlayingCard(this);
        }

        #region Comparison
        /// <summary>
        /// Compares plain integers, so an ace (1) sorts below a two and a king (13) sorts highest.
        /// </summary>
        public static int CompareRank(int r1, int r2)
        {
            if (r1 == r2)
            {
                return 0;
            }
            else if (r1 < r2)
            {
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// Uses the underlying enum values, so suit order follows PlayingCardSuit's numbering, not
        /// the suit letters.
        /// </summary>
        public static int CompareSuit(PlayingCardSuit s1, PlayingCardSuit s2)
        {
            if (s1 == s2)
            {
                return 0;
            }
            else if (s1 < s2)
            {
                return -1;
            }

            return 1;
        }
    
        /// <summary>
        /// Rank decides first and suit only breaks ties, so a 5 of any suit sorts before a 6 of any
        /// suit.
        /// </summary>
        public static int CompareCardsRankSuit(PlayingCard a, PlayingCard b)
        {
            int cr = CompareRank(a.Rank, b.Rank);
            if (cr == 0)
            {
                cr = CompareSuit(a.Suit, b.Suit);
            }

           return cr;
        }

        /// <summary>
        /// Suit decides first and rank breaks ties, which keeps all cards of one suit together.
        /// </summary>
        public static int CompareCardsSuitRank(PlayingCard a, PlayingCard b)
        {
            int cs = CompareSuit(a.Suit, b.Suit);
            if (cs == 0)
            {
                cs = CompareRank(a.Rank, b.Rank);
            }

            return cs;
        }
        #endregion

        #region Object Overrides
        public override int GetHashCode ()
        {
            return base.GetHashCode ();
        }

        /// <summary>
        /// Two cards are equal when rank and suit match, and group, played and golden are ignored.
        /// Because the check requires the exact type, an instance of a subclass never equals a
        /// PlayingCard.
        /// </summary>
        public override bool Equals (object o)
        {		
            if( o != null && o.GetType () == typeof(PlayingCard) )
            {
                PlayingCard card = ( PlayingCard )o;
                return (( card.Rank == Rank ) && ( card.Suit == Suit ));
            }
            return( false );		
        }
        #endregion
   
        /// <summary>
        /// Builds the text form that the string constructor reads back. For example, rank 1 of
        /// Clubs gives "AC" and rank 10 of Hearts gives "10H". A suit outside the four cases keeps
        /// the space as its letter.
        /// </summary>
        public string Identifier
        {
            get {
                string rank = null;
                switch (Rank)
                {
                    case 13: rank = "K"; break;
                    case 12: rank = "Q"; break;
                    case 11: rank = "J"; break;
                    case 1: rank = "A"; break;
                    default: rank = Rank.ToString(); break;
                }

                char suit = ' ';
                switch (Suit)
                {
                    case PlayingCardSuit.Clubs: suit = 'C'; break;
                    case PlayingCardSuit.Diamonds: suit = 'D'; break;
                    case PlayingCardSuit.Hearts: suit = 'H'; break;
                    case PlayingCardSuit.Spades: suit = 'S'; break;
                }

                return string.Format("{0}{1}", rank, suit);
            }
        }

        /// <summary>
        /// Debug text that includes group and played, which Equals ignores.
        /// </summary>
        public override string ToString ()
        {
            return string.Format ("[PlayingCard: Rank={0}, Suit={1}, Group={2}, Played={3}]", Rank, Suit, Group, Played);
        }
   }
}
