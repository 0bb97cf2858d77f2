/*
 * Drives the cribbage peg board. Each player has two pegs: the back peg at the previous score and
 * the front peg at the current score, and they leapfrog as points are scored. Scoring runs
 * BeginScoreUpdate, ApplyScoreUpdate and EndScoreUpdate in that order, sharing the movingPeg and
 * staticPeg fields. The Board property and SyncPegsToBoard instead snap the pegs straight to the
 * GameBoard's scores. After pegs move, the glowing holes behind each lead peg, the pegs' draw
 * order and the skunk lines are brought back in step.
 */
using Cribbage;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Score holder for one peg; setting score pushes the old value into previousScore, which
/// AnimatePegToScore uses as the start hole.
/// </summary>
public class Peg : MonoBehaviour
{
	public int playerId;
	public int score
	{
		get { return m_score; }
		set
		{
			// Scores above 121 log an error but are still stored.
			if(value > 121) { Debug.LogError("yo"); }

			previousScore = m_score;
			m_score = value;
		}
	}
	public int previousScore
	{
		get { return m_previousScore; }
		set { m_previousScore = value; }
	}

	private int m_previousScore;
	private int m_score;
}

public class PegBoardController : MonoBehaviour
{
	public PlayerScoreIndicator[] playerScoreIndicators;

	public Transform player1PegPrefab;
	public Transform player2PegPrefab;
	public Sprite[] pegHoleGlowSprites;
	/// <summary>
	/// Hole positions per player, indexed by score plus one; indices 0 and 1 are the starting
	/// holes.
	/// </summary>
	public Vector3[] player1Positions;
	public Vector3[] player2Positions;
	public Vector3 winningPegPosition;

	public SkunkLine doubleSkunkLine;
	public SkunkLine skunkLine;

	[Header("Sounds")]
	public string pegMoveSound = "pegMove";
	public string pegMovedPastPlayerSound = "pegMovedPastPlayer";
	public string pegMovedPastOpponentSound = "pegMovedPastOpponent";
	public string pegMovePlayerAheadSound = "pegMovePlayerAhead";

	private GameBoard board;

	/// <summary>
	/// Index 0 is the back peg and index 1 the front peg; EndScoreUpdate swaps them after each
	/// move.
	/// </summary>
	private Peg[] player1Pegs = new Peg[2];
	private Peg[] player2Pegs = new Peg[2];

	private List<Peg> allPegs;
	private List<Image>[] pegHoleHilights;

	private Peg movingPeg;
	private Peg staticPeg;

	/// <summary>
	/// Creates two pegs per player at the first two holes; with both scores at 0, no hilights are
	/// made.
	/// </summary>
	void Awake()
	{
		pegHoleHilights = new List<Image>[2];
		for(int i = 0; i < pegHoleHilights.Length; i++)
			{ pegHoleHilights[i] = new List<Image>(); }

		allPegs = new List<Peg>();
		
		
		for(int i = 0; i < player1Pegs.Length; i++)
		{
			Transform p1 = Instantiate(player1PegPrefab);
			p1.SetParent(transform, false);
			p1.localPosition = player1Positions[i];
			player1Pegs[i] = p1.GetComponent<Peg>();
			player1Pegs[i].playerId = 0;
			allPegs.Add(player1Pegs[i]);

			Transform p2 = Instantiate(player2PegPrefab);
			p2.SetParent(transform, false);
			p2.localPosition = player2Positions[i];
			player2Pegs[i] = p2.GetComponent<Peg>();
			player2Pegs[i].playerId = 1;
			allPegs.Add(player2Pegs[i]);
		}

		pegPositionsUpdated();
	}

	public GameBoard Board
	{
		get { return board; }
		// Assigning snaps every peg to the new board at once, so the value must be non-null.
		set
		{
			board = value;
			RefreshBoard();
		}
	}

	/// <summary>
	/// Score s sits in hole s + 1, e.g. score 5 uses index 6, and score 0 uses index 1, beside the
	/// starting hole at index 0.
	/// </summary>
	private int pegIndexForScore(int score)
	{
		return score + 1;
	}

	private void RefreshBoard()
	{
		for(int i = 0; i < 2; i++)
		{
			Peg[] pegs = (i == 0 ? player1Pegs : player2Pegs);
			Vector3[] positions = (i == 0 ? player1Positions : player2Positions);

			int prev = board.GetPreviousScoreForPlayer(i);
			int cur = board.GetCurrentScoreForPlayer(i);
			int prevIndex = pegIndexForScore(prev);
			int curIndex = pegIndexForScore(cur);

			pegs[0].transform.localPosition = positions[prevIndex];
			// A current score past the last hole, such as the winning score, goes to the winning
			// position.
			if(curIndex < positions.Length)
			{
				pegs[1].transform.localPosition = positions[curIndex];
			}
			else
			{
				pegs[1].transform.localPosition = winningPegPosition;
			}

			// Set after positioning so each peg's score matches its hole; the setter also
			// overwrites previousScore.
			pegs[0].score = prev;
			pegs[1].score = cur;

			playerScoreIndicators[i].Score = cur;
		}

		pegPositionsUpdated();
		UpdateSkunkLines();
	}

	private int playerPegCount
	{
		get
		{
			// A four-player game uses two pegging sides, so it counts as 2.
			if(board.Configuration.PlayerCount == 4) { return 2; }
			return board.Configuration.PlayerCount;
		}
	}

	/// <summary>
	/// Compares back pegs with PreviousScores and front pegs with CurrentScores, logging only the
	/// first mismatch.
	/// </summary>
	private bool isBoardOutOfSync
	{
		get
		{
			if(player1Pegs[0].score != board.PreviousScores[0])
			{
				Debug.Log(player1Pegs[0].score + "!=" + board.PreviousScores[0]);
				return true;
			}
			if(player1Pegs[1].score != board.CurrentScores[0])
			{
				Debug.Log(player1Pegs[1].score + "!=" + board.CurrentScores[0]);
				return true;
			}
			if(player2Pegs[0].score != board.PreviousScores[1])
			{
				Debug.Log(player2Pegs[0].score + "!=" + board.PreviousScores[1]);
				return true;
			}
			if(player2Pegs[1].score != board.CurrentScores[1])
			{
				Debug.Log(player2Pegs[1].score + "!=" + board.CurrentScores[1]);
				return true;
			}

			return false;
		}
	}

	public void SyncPegsToBoard()
	{
		if(board != null && isBoardOutOfSync)
		{
			Debug.LogWarning("Board re-sync in progress");
			RefreshBoard();
		}
	}

	/// <summary>
	/// For each player, keeps one hilight per hole behind the leading peg, covering scores 1 up to
	/// score - 1. A lead of 5 gives 4 hilights, and a lead of 0 or 1 gives none. It then re-sorts
	/// every peg by position and moves each to the end of the sibling list, so the pegs draw over
	/// the hilights.
	/// </summary>
	private void pegPositionsUpdated()
	{
		for(int i = 0; i < pegHoleHilights.Length; i++)
		{
			List<Image> pegHoleHilights = this.pegHoleHilights[i];
			Peg[] pegs = (i == 0 ? player1Pegs : player2Pegs);
			// On a tie the front peg is used.
			Peg p = (pegs[0].score > pegs[1].score ? pegs[0] : pegs[1]);

			//Add 'missing' hilights
			while(p.score - 1 > pegHoleHilights.Count)
				{ AddPegHilightForPlayer(i); }

			//Remove unneeded hilights
			while((pegHoleHilights.Count > 0) && (p.score <= pegHoleHilights.Count))
					{ RemoveHilightForPlayer(i); }
		}

		// Pegs later in the sorted list render on top, so lower pegs are drawn over higher ones.
		allPegs.Sort(PegComparison);
		foreach(Peg p in allPegs)
			{ p.transform.SetAsLastSibling(); }
	}

	/// <summary>
	/// Orders by descending y, and by ascending x when y is equal; e.g. (3, 10) comes before (1,
	/// 4), and (1, 4) before (2, 4).
	/// </summary>
	private int PegComparison(Peg p1, Peg p2)
	{
		if(p1.transform.localPosition.y == p2.transform.localPosition.y)
			{ return p1.transform.localPosition.x.CompareTo(p2.transform.localPosition.x); }
		return p2.transform.localPosition.y.CompareTo(p1.transform.localPosition.y);
	}

	/// <summary>
	/// Only scored moves apply: any move with points, or a count even when it scores zero.
	/// </summary>
	private bool ShouldApplyMove(Move move)
	{
		ScoredMove sm = move as ScoredMove;
		if (sm == null)
			return false;

		if(sm.Points > 0)
			return true;
		if(sm.Type == MoveType.Count)
			return true;

		return false;
	}

	#region update and apply moves

	/// <summary>
	/// Moves the back peg onto the board's previous score for the player without swapping the pegs,
	/// then calls handler after the jump.
	/// </summary>
	public void ApplyZeroPointCount(int playerId, System.Action handler = null)
	{
		Peg[] pegs = (playerId == 0 ? player1Pegs : player2Pegs);
		movingPeg = pegs[0];
		staticPeg = pegs[1];

		movingPeg.previousScore = movingPeg.score;
		movingPeg.score = board.PreviousScores[playerId];

		StartCoroutine(ApplyZeroPointCountCoroutine(handler));
	}

	private IEnumerator ApplyZeroPointCountCoroutine(System.Action handler = null)
	{
		yield return StartCoroutine(AnimatePegToScore(movingPeg));
		movingPeg = null;

		if(handler != null) { handler(); }
	}

	/// <summary>
	/// Must come before ApplyScoreUpdate and EndScoreUpdate: the back peg is the one that will
	/// move, and the front peg stays put.
	/// </summary>
	public void BeginScoreUpdate(int playerId)
	{
		Peg[] pegs = (playerId == 0 ? player1Pegs : player2Pegs);
		movingPeg = pegs[0];
		staticPeg = pegs[1];
	}

	public void ApplyScoreUpdate(int targetScore, System.Action handler = null)
	{
		// Caps at 121, e.g. 125 becomes 121.
		targetScore = Mathf.Min(targetScore, 121);
		StartCoroutine(ApplyScoreUpdateCoroutine(targetScore, handler));
	}

	private IEnumerator ApplyScoreUpdateCoroutine(int targetScore, System.Action handler)
	{
		movingPeg.previousScore = movingPeg.score;
		movingPeg.score = targetScore;

		// Two pegs may not share a hole; the exception ends the coroutine, so handler is not
		// called.
		if(staticPeg.score == movingPeg.score)
			{ throw new System.Exception(); }

		playerScoreIndicators[movingPeg.playerId].Score = targetScore;

		yield return StartCoroutine(AnimatePegToScore(movingPeg));
		if(handler != null) { handler(); }
	}

	/// <summary>
	/// Hops the peg through every hole from its previous score to its new one. For example, 10 to
	/// 15 visits indices 11 to 16: six stops of 0.1 s each. Hilights and draw order refresh after
	/// each hop, and the skunk lines refresh once the peg lands. A peg whose score is unchanged
	/// neither moves nor animates.
	/// </summary>
	private IEnumerator AnimatePegToScore(Peg peg)
	{
		Vector3[] positions = (peg.playerId == 0 ? player1Positions : player2Positions);

		int startIndex = pegIndexForScore(peg.previousScore);
		int endIndex = pegIndexForScore(peg.score);

		if(startIndex != endIndex)
		{
			peg.GetComponent<Animator>().SetTrigger("Trig-Jump");

			float stepDuration = 0.5f / (endIndex - startIndex);
			for(int i = startIndex; i <= endIndex; i++)
			{
				Vector3 p;
				// Holes past the last position use the winning position.
				if(i < positions.Length)
				{
					p = positions[i];
				}
				else
				{
					p = winningPegPosition;
				}
				peg.transform.localPosition = p;

				yield return new WaitForSeconds(stepDuration);
				pegPositionsUpdated();
			}

			peg.GetComponent<Animator>().SetTrigger("Trig-Land");
			UpdateSkunkLines();
		}
	}

	/// <summary>
	/// The moved peg becomes the front peg and the old front peg becomes the back peg. This needs
	/// BeginScoreUpdate first, since movingPeg is otherwise null.
	/// </summary>
	public void EndScoreUpdate()
	{
		Peg[] pegs = (movingPeg.playerId == 0 ? player1Pegs : player2Pegs);
		pegs[0] = pegs[1];
		pegs[1] = movingPeg;

		movingPeg = null;
	}
	#endregion

	#region hilights

	private void AddPegHilightForPlayer(int playerId)
	{
		List<Image> pegHoleHilights = this.pegHoleHilights[playerId];
		Vector3[] positions = (playerId == 0 ? player1Positions : player2Positions);

		// Hilights are plain UI images at half scale using the player's glow sprite. The hilight
		// added when n already exist sits at index n + 2, the hole for score n + 1.
		GameObject go = new GameObject("hilight", new System.Type[] { typeof(CanvasRenderer), typeof(Image) });
		go.transform.SetParent(transform, false);
		go.transform.localPosition = positions[pegHoleHilights.Count + 2];

		Image im = go.GetComponent<Image>();
		go.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		im.sprite = pegHoleGlowSprites[playerId];

		pegHoleHilights.Add(im);
	}

	/// <summary>
	/// Removes the newest hilight, the one furthest along the track.
	/// </summary>
	private void RemoveHilightForPlayer(int playerId)
	{
		List<Image> pegHoleHilights = this.pegHoleHilights[playerId];
		if(pegHoleHilights.Count > 0)
		{
			int n = pegHoleHilights.Count - 1;
			Destroy(pegHoleHilights[n].gameObject);
			pegHoleHilights.RemoveAt(n);
		}
	}
	#endregion

	#region skunk

	/// <summary>
	/// True when the player's leading peg was at or behind the opponent's current score and peg now
	/// passes it. For example, with a lead of 40 and an opponent at 45, a peg at 50 gives true and
	/// a peg at 45 gives false.
	/// </summary>
	private bool WillPassOpponent(int playerIndex, Peg peg)
	{
		// With two sides, (i + 1) % 2 maps 0 to 1 and 1 to 0.
		int opponentIndex = (playerIndex + 1) % 2;
		Peg[] myPegs = (playerIndex == 0 ? player1Pegs : player2Pegs);
		int initialScore = Mathf.Max(myPegs[0].score, myPegs[1].score);
		int finalOpponentScore = board.GetCurrentScoreForPlayer(opponentIndex);

		return (initialScore <= finalOpponentScore && peg.score > finalOpponentScore);
	}

	private int ScoreForOpponent(int playerIndex)
	{
		int opponentIndex = (playerIndex + 1) % 2;
		int finalOpponentScore = board.GetCurrentScoreForPlayer(opponentIndex);

		return finalOpponentScore;
	}
	#endregion

	/// <summary>
	/// Lights a line for a player who is past it while the other is still at or below it: 60 for
	/// doubleSkunkLine and 90 for skunkLine. For example, 65 to 58 lights Player1 on the double
	/// skunk line, while 65 to 61 turns it off. Does nothing if either line is unassigned.
	/// </summary>
	private void UpdateSkunkLines()
	{
		if (doubleSkunkLine == null || skunkLine == null)
			return;

		if (board.CurrentScores[0] > 60 && board.CurrentScores[1] <= 60)
			doubleSkunkLine.State = SkunkLine.LineState.Player1;
		else if (board.CurrentScores[1] > 60 && board.CurrentScores[0] <= 60)
			doubleSkunkLine.State = SkunkLine.LineState.Player2;
		else
			doubleSkunkLine.State = SkunkLine.LineState.Off;

		if (board.CurrentScores[0] > 90 && board.CurrentScores[1] <= 90)
			skunkLine.State = SkunkLine.LineState.Player1;
		else if (board.CurrentScores[1] > 90 && board.CurrentScores[0] <= 90)
			skunkLine.State = SkunkLine.LineState.Player2;
		else
			skunkLine.State = SkunkLine.LineState.Off;
	}

	/// <summary>
	/// Scales only the editor gizmos below, not the pegs.
	/// </summary>
	public float positionScale = 1.0f;
	/// <summary>
	/// Editor markers for hole positions: blue for player 1, red for player 2, cyan for the winning
	/// hole.
	/// </summary>
	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.blue;
		foreach(Vector3 v in player1Positions)
			{ Gizmos.DrawSphere(transform.TransformPoint(v * positionScale), 0.075f); }

		Gizmos.color = Color.red;
		foreach(Vector3 v in player2Positions)
			{ Gizmos.DrawSphere(transform.TransformPoint(v * positionScale), 0.075f); }

		Gizmos.color = Color.cyan;
		Gizmos.DrawSphere(transform.TransformPoint(winningPegPosition * positionScale), 0.075f);
	}

	/// <summary>
	/// Pairs a move with a score.
	/// </summary>
	private class PendingMove
	{
		public Move move;
		public int score;

		public PendingMove(Move move, int score)
		{
			this.move = move;
			this.score = score;
		}
	}
}
