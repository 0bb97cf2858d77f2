/*
 * Carries a board into an animation; Complete fires onCompleted.
 */
using UnityEngine;
using Cribbage;

public class GameOverAnimation : MonoBehaviour
{
    public System.Action onCompleted;
    public GameBoard gameBoard;

    public void Complete()
    {
        onCompleted();
    }
}
