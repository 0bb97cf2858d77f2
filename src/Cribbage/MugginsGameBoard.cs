/*
 * Adds a muggins phase to the base board: after each count, a mug stage lets another player claim
 * points the counter missed. CountMoveComplete records the counter's missed points and moves to
 * MugHand or MugCrib. A MugMove or NoMugMove then arrives through ApplyMoveInternal, and
 * MugRoundComplete returns play to counting or to CountDone. Per-player missed and mugged totals
 * are serialized arrays sized by player count, while mug counts live in the inherited properties
 * dictionary under "mugCounts".
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;
using UnityEngine.Assertions;
using CardLibrary;
using Newtonsoft.Json;

namespace Cribbage
{
[JsonObject(MemberSerialization.OptIn)]
public class MugginsGameBoard : GameBoard
{
	[JsonProperty]
	protected int[] totalMissedHandPoints;

	[JsonProperty]
	protected int[] totalMissedCribPoints;

	[JsonProperty]
	protected int[] totalMuggedHandPoints;

	[JsonProperty]
	protected int[] totalMuggedCribPoints;
	
	[JsonConstructor]
	protected MugginsGameBoard() {}

	public MugginsGameBoard (GameConfiguration config) 
		: base(config)
	{
		totalMissedHandPoints = new int[configuration.PlayerCount];
		totalMissedCribPoints = new int[configuration.PlayerCount];
		totalMuggedHandPoints = new int[configuration.PlayerCount];
		totalMuggedCribPoints = new int[configuration.PlayerCount];
		BoardOverrides.ApplyOverridesToBoard(this);
	}

	/// <summary>
	/// Saved boards without mugged totals get zeroed arrays sized by the configured player count.
	/// </summary>
	[OnDeserialized]
	internal void OnDeserializedMethod(StreamingContext context) {
		if (totalMuggedHandPoints == null || totalMuggedHandPoints.Length == 0) {
			totalMuggedHandPoints = new int[configuration.PlayerCount];
		}
		if (totalMuggedCribPoints == null || totalMuggedCribPoints.Length == 0) {
			totalMuggedCribPoints = new int[configuration.PlayerCount];
		}
	}
	
	public int[] TotalMissedHandPoints {
		get { return totalMissedHandPoints; }
	}

	public int[] TotalMissedCribPoints {
		get { return totalMissedCribPoints; }
	}
	
	public int[] TotalMuggedHandPoints {
		get { return totalMuggedHandPoints; }
	}

	public int[] TotalMuggedCribPoints {
		get { return totalMuggedCribPoints; }
	}
	
	public bool IsMugStage {
		get {
			return Stage == GameStage.MugHand || Stage == GameStage.MugCrib;
		}
	}
	
	/// <summary>
	/// Created on first read with one zero per player and stored, so later reads and increments
	/// share the same list.
	/// </summary>
	public List<int> PlayerMugCount {
		get {
			
			object obj = null;
			if (!properties.TryGetValue("mugCounts", out obj)) {
				List<int> newList = new List<int>();
				for (int i = 0;i < Configuration.PlayerCount;i++) {
					newList.Add(0);
				}
				properties["mugCounts"] = newList;
				obj = newList;
			}
			
			return (List<int>)obj;
		}
	}
	
	void IncrementPlayerMugCount(int playerId) {
		PlayerMugCount[playerId]++;
	}

	/// <summary>
	/// The CountCards stage checks the player's hand; every other stage checks the crib.
	/// </summary>
	public override int CountMistakes(int player) {
		int mistakes = 0;
		if (Stage == GameStage.CountCards) {
			mistakes = CountMistakesForHand(playerHands[player]);
		}
		else {
			mistakes = CountMistakesForHand(cribCards);
		}

		return mistakes;
	}

	public bool PlayerCanMug() {

		// Mugging requires muggins enabled, a count move that is neither a mug nor an accept, and
		// a mug stage. Single games allow it only against the AI; other games allow it against
		// anyone but the local player id.
		if (Configuration.Muggins && countMove != null && countMove.Type != MoveType.Mug && countMove.Type != MoveType.Accept && IsMugStage) {
			if (Configuration.Type == GameType.Single) {
		
				return TypeForPlayer(countMove.Player) == PlayerType.AI;
			}
			else {

				return (countMove.Player != configuration.PlayerId);
			}
		}
		return false;
	}
	
	void ApplyMugMove(MugMove move) {
		// Claims not above what the counter took award nothing. Say the counter took 6 of a true
		// 10: a claim of 10 gives the mugger 4, and a claim of 8 gives 2 and sets PointAdjustment
		// to 8. A claim of 12 records an over-count of 2, and with 4 missed points the mugger gets
		// 2 with a penalty of -2.
		if (move.Points > countMove.Points) {
			int totalPoints = countMove.TotalPoints;
			if (move.Points == totalPoints) {
				//The player muggin the move thinks the other player missed a total of their points, so the mugger gets all the points.
				move.Points = countMove.TotalPoints - countMove.Points;
				
				IncrementPlayerMugCount(move.Player);
			}
			else if (move.Points < totalPoints) {
				//The player muggin the move thinks the other player missed less than a total of their points.  
				//The mugger gets the points up to the amount missed, the players current move as well as new count gets updated
				
				move.Points = move.Points - countMove.Points; 
				move.PointAdjustment =  totalPoints - move.Points;
				IncrementPlayerMugCount(move.Player);
			}
			else {
				//The player muggin the move thinks the other player missed more than a total of their points.  
				//The mugger gets -2 points, and the players current adjusted to the missed amount, so the normal count move scoring can complete
				move.MugOverCount = move.Points - totalPoints;
				
				if (countMove.MissedPoints >= 2) {
					move.Points = countMove.MissedPoints - 2;
					move.Penalty = -2;
				}
				else if (countMove.MissedPoints == 1) {
					move.Points = 0;
					move.Penalty = -1;
				}
				else {
					move.Points = 0;
					move.Penalty = 0;

				}
			}
			
			// Only positive awards reach the mugged totals and AddPoints.
			if (move.Points > 0) {
				if (move.isCrib) {
					totalMuggedCribPoints[move.Player] += move.Points;
				}
				else {
					totalMuggedHandPoints[move.Player] += move.Points;
				}
				AddPoints(move);
			}
		}
		MugRoundComplete();
	}
	
	void ApplyNoMugMove(NoMugMove move) {
		MugRoundComplete();
	}
	
	/// <summary>
	/// After the crib, counting ends. After a hand, the dealer becomes current, moving to CountCrib
	/// if the dealer just counted or to CountCards otherwise.
	/// </summary>
	void MugRoundComplete() {
		if (Stage == GameStage.MugCrib) {
			UpdateStage(GameStage.CountDone);
		}
		else {
			if (countMove.Player == DealerId) {
				SetCurrentPlayer(DealerId);
				UpdateStage(GameStage.CountCrib);
			}
			else {
				SetCurrentPlayer(DealerId);
				UpdateStage(GameStage.CountCards);
			}
		}
	}
	
	/// <summary>
	/// The first call for a count moves to a mug stage. A call made during a mug stage advances to
	/// the next hand, to the crib count with the crib player current, or to CountDone with the
	/// dealer current.
	/// </summary>
	protected override void CountMoveComplete(CountMove move) {
		if (move.isCrib) {
			totalMissedCribPoints[move.Player] += move.MissedPoints;
		}
		else {
			totalMissedHandPoints[move.Player] += move.MissedPoints;
		}
		
		if (!IsMugStage) {
			moveToNextPlayer();
			
			if (countMove.isCrib) {
				UpdateStage(GameStage.MugCrib);
			}
			else {
				UpdateStage(GameStage.MugHand);
			}
		}
		else {
			if (Stage == GameStage.MugHand) {
				if (move.Player != cribPlayer) {
					UpdateStage(GameStage.CountCards);
				}
				else {
					SetCurrentPlayer(cribPlayer);
					
					UpdateStage(GameStage.CountCrib);
				}
			}
			else if (Stage == GameStage.MugCrib){
				UpdateStage(GameStage.CountDone);
				moveToNextPlayer(DealerId);
			}
			else {
				
				Debug.LogError("Unsupported stage: " + Stage);
			}
		}
	}

	protected override void ApplyMoveInternal(Move move) {
		if (move.Type == MoveType.Mug) {
			ApplyMugMove(move as MugMove);
		}
		else if (move.Type == MoveType.NoMug) {
			ApplyNoMugMove(move as NoMugMove);
		}
		else {
			base.ApplyMoveInternal(move);
		}
	}
	
	/// <summary>
	/// The default claim is the full true total of the count: missed points plus claimed points.
	/// </summary>
	public MugMove GetMugMove() {
		return new MugMove() {
			Player = CurrentPlayer,
			Explanation = countMove.Explanation,
			Cards = countMove.Cards,
			Points = countMove.MissedPoints + countMove.Points,
			isCrib = countMove.isCrib,
		};
	}

	public NoMugMove GetNoMugMove() {
		return new NoMugMove() {
			Player = CurrentPlayer,
		};
	}
}
}
