/*
 * Board variant that starts every player on 90 points, with 89 as the previous score, and supplies
 * fixed card strings for scripted deals. After a deal, play passes to the next player and goes to
 * CutDeck. After each count play advances, and the dealer's count sets CountDone.
 */
using UnityEngine;
using CardLibrary;
using Newtonsoft.Json;

namespace Cribbage
{
	[JsonObject(MemberSerialization.OptIn)]
	public class ShotgunGameBoard : GameBoard
	{
		[JsonConstructor]
		protected ShotgunGameBoard() {}

		public ShotgunGameBoard (GameConfiguration config) : base(config) {
			for (int i=0; i < Configuration.PlayerCount; i++) {
				PreviousScores [i] = 89;
				CurrentScores [i] = 90;
			}
			BoardOverrides.ApplyOverridesToBoard(this);
		}

	protected override string GoldenHandPlayerFirstDeal {
		get {
			return "10S,KD,4C,7H";
		}
	}
	protected override string GoldenHandOpponentFirstDeal {
		get {
			return "7C,8C,KD,10D";
		}
	}

	protected override string GoldenHandFTUEDealCards {
		get {
			return "JH,5S,5C,5D";
		}
	}

	protected override string GoldenHandFTUETopCard {
		get {
			return "5H";
		}
	}


	protected override void DealMoveCompleted (DealMove move) {
			moveToNextPlayer (move.Player);
			UpdateStage(GameStage.CutDeck);
		}
		
		protected override void CountMoveComplete(CountMove move) {
			if (move.Player == DealerId) {
				UpdateStage(GameStage.CountDone);
			}
			moveToNextPlayer();
		}
	}
}
