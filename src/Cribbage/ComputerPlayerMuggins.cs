/*
 * Computer opponent for the muggins variant. In the MugHand and MugCrib stages it decides at
 * random whether to claim points missed in the last count; in other stages it defers to the base
 * ComputerPlayer.
 */
using Cribbage;
using Random = UnityEngine.Random;
using Mathf = UnityEngine.Mathf;
using CardLibrary;
using Newtonsoft.Json;

namespace Cribbage
{
	[JsonObject(MemberSerialization.OptIn)]
	public class ComputerPlayerMuggins : ComputerPlayer
	{
		#region Private Methods

		/// <summary>
		/// Called when the game loads or is restored.
		/// </summary>
		[JsonConstructor]
		protected ComputerPlayerMuggins()
		{
		}

		#endregion
		#region Internal Methods

		/// <summary>
		/// Called when the game is 'freshly' started
		/// </summary>
		/// <param name="board"></param>
		internal ComputerPlayerMuggins(GameBoard board)
			: base(board)
		{
		}

		private bool ShouldMug(MugginsGameBoard board)
		{
			if (board.CountMove.MissedPoints > 0)
			{
				// The chance is min(0.99, difficulty / 8) scaled by missed / 2 + 0.5. Difficulty 4
				// with 1 missed point gives 0.5 × 1 = 0.5; with 3 missed points it gives 1.0.
				float chanceMug = Mathf.Min(0.99f, this.DifficultyLevel / 8f);
				chanceMug *= (board.CountMove.MissedPoints / 2f) + 0.5f;
				if (Random.Range(0.0f, 1.0f) < chanceMug)
				{
					return true;
				}
			}

			return false;
		}

		public override Move GetBestMove(GameBoard board)
		{
			if (board.Stage == GameStage.MugHand || board.Stage == GameStage.MugCrib)
			{
				var mugginsBoard = board as MugginsGameBoard;
				if (ShouldMug(mugginsBoard))
				{
					return mugginsBoard.GetMugMove();
				}

				return mugginsBoard.GetNoMugMove();
			}
			return base.GetBestMove(board);
		}

		#endregion

	}
}
