/*
 * Contract through which a game container forwards moves, round-summary completion and exit
 * requests.
 */
using Cribbage;

public interface GameContainerDelegate
{
	void GameContainerMakeMove(Move move);

	void GameContainerRoundSummaryFinished();

	void GameContainerExitGame();
}
