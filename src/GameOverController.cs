/*
 * Plays the end-of-game sequence for a finished board. Show loads the mode's prefab and hands it
 * the board and a completion callback, and Start sets animator flags from the result. The animator
 * then reports each state by name to UpdateState. For most states, UpdateState spawns that state's
 * prefab, waits for it to call back, and fires the continue trigger to advance. The "TallyDone"
 * state reloads the inventory and then invokes the completion callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Cribbage;

public class GameOverController : PresentableCanvas
{
    [Header("Extended Prefabs")]
    public Transform skunkPrefab;
    public Transform doubleSkunkPrefab;

    [Header("Result Prefabs")]
    public Transform winPrefab;
    public Transform losePrefab;
    
    [Header("Tally Prefabs")]
    public Transform tallyPrefab;
    public Transform tallyWithXPBonusPrefab;

    [Header("Other Prefabs")]
    public Transform gameSummaryPrefab;

    public bool debugMode = false;

    private GameBoard gameBoard;
    private Action completionHandler;
    private Animator animator;

    //Challenges
    static Dictionary<string, int> abd;

    /// <summary>
    /// Modes other than the three listed leave path null. The fields are set right after
    /// Instantiate, before Unity runs Start on the new object, so Start can read gameBoard.
    /// </summary>
    public static void Show(GameBoard gameBoard, System.Action completionHandler)
    {
        string path = null;

        switch(gameBoard.Configuration.GameMode)
        {
            case GameMode.Classic:
            path = "Prefabs/GameOver_Classic";
            break;

            case GameMode.Muggins:
            path = "Prefabs/GameOver_Muggins";
            break;

            case GameMode.Shotgun:
            path = "Prefabs/GameOver_Shotgun";
            break;
        }

        
        GameObject prefab = (GameObject)Resources.Load(path, (typeof(GameObject)));
        GameObject go = Instantiate(prefab);
        GameOverController gc = go.GetComponent<GameOverController>();

        gc.gameBoard = gameBoard;
        gc.completionHandler = completionHandler;
    }

    void Start()
    {
        animator = GetComponent<Animator>();

        // Skunk flags are only set for a win, so after a loss they keep the animator's defaults.
        if(gameBoard.iWon)
        {
            animator.SetBool("Bool-Skunk", gameBoard.IsSkunk);
            animator.SetBool("Bool-DoubleSkunk", gameBoard.IsDoubleSkunk);
        }

        animator.SetBool("Bool-Win", gameBoard.iWon);
        animator.SetBool("Bool-BonusTally", gameBoard.Statistics.xpBonus > 0);

        // Starts the animator moving; each later step comes back through UpdateState.
        animator.SetTrigger("Trig-Continue");

        AnalyticsManager.Log_Game_GameOver(gameBoard, false, gameBoard.BestHandScore);
    }

    public void UpdateState(string state)
    {
		// Forces normal game speed, since the animations and WaitForSeconds delays started from
		// here are scaled by Time.timeScale.
		Time.timeScale = 1.0f;
        switch(state)
        {
        	case "Skunk":
            StartCoroutine(ShowAnimationPrefab(skunkPrefab, () =>
                { animator.SetTrigger("Trig-Continue"); }));
            break;

        	case "DBLSkunk":
            StartCoroutine(ShowAnimationPrefab(doubleSkunkPrefab, () =>
                { animator.SetTrigger("Trig-Continue"); }));
            break;

        	case "Win":
                StartCoroutine(ShowAnimationPrefab(winPrefab, () =>
                { animator.SetTrigger("Trig-Continue"); }));
            break;

        	case "Lose":
                StartCoroutine(ShowAnimationPrefab(losePrefab, () =>
                { animator.SetTrigger("Trig-Continue"); }));
            break;

        	case "GameSummary":
                StartCoroutine(ShowAnimationPrefab(gameSummaryPrefab, () =>
                { animator.SetTrigger("Trig-Continue"); }));
            break;

            case "Tally":
                StartCoroutine(ShowAnimationPrefab(tallyPrefab, () =>
                { animator.SetTrigger("Trig-Continue"); }));
            break;

            case "BonusTally":
                StartCoroutine(ShowAnimationPrefab(tallyWithXPBonusPrefab, () =>
                { animator.SetTrigger("Trig-Continue"); }));
            break;

            
            // Final state: no prefab, just the inventory reload followed by the completion
            // handler.
            case "TallyDone":
            StartCoroutine(LoadNewInventory(completionHandler));
            break;


            default:
            Debug.LogError("Unknown game over state: " + state);
            break;
        }
    }

    /// <summary>
    /// Waits at most about one second for the reload callback. The error string is ignored, so the
    /// handler runs whether the reload succeeded, failed or timed out. For example, a reload taking
    /// three seconds leaves the overlay up for only one second.
    /// </summary>
    private IEnumerator LoadNewInventory(System.Action handler)
    {
        float timeout = Time.time + 1.0f;
        ActivityOverlay overlay = ActivityOverlay.Show();
        bool done = false;

        PlayFabManager.ReloadInventory((string error) =>
            { done = true; });

        while(!done && timeout > Time.time) { yield return null; }

        overlay.Dismiss();
        if(handler != null) { handler(); }
    }

    /// <summary>
    /// Spawns the prefab under this canvas and yields each frame until its GameOverAnimation
    /// reports completion, which destroys the instance and then runs onCompleted. The prefab must
    /// carry a GameOverAnimation whose animation eventually calls Complete, or this coroutine never
    /// ends.
    /// </summary>
    private System.Collections.IEnumerator ShowAnimationPrefab(Transform prefab, System.Action onCompleted = null)
    {
        bool isComplete = false;

        try
        {
            if(debugMode) { Debug.Log("GO: Creating instance for " + prefab.name); }
            Transform t = Instantiate(prefab);
            // Passing false keeps the prefab's local layout instead of preserving its world
            // position.
            t.SetParent(transform, false);
            t.GetComponent<GameOverAnimation>().gameBoard = gameBoard;
            t.GetComponent<GameOverAnimation>().onCompleted = () =>
                {
                    isComplete = true;
                    DestroyObject(t.gameObject);
                    if(onCompleted != null) { onCompleted(); }
                };
        }
        catch(System.Exception e)
        {
            Debug.LogException(e);
            throw e;
        }

        while(!isComplete) { yield return null; }
    }

    /// <summary>
    /// Persisted in local storage; an absent value reads as 0, and Convert.ToInt32 accepts whatever
    /// numeric type was stored.
    /// </summary>
    private int ConsecutiveChargingCount
    {
        get
        {
            object o = StorageManager.LocalValue("go:consecutiveChargingChallenge");
            if(o == null) { return 0; }
            return System.Convert.ToInt32(o);
        }
        set
        {
            StorageManager.SetLocalValue("go:consecutiveChargingChallenge", value);
        }
    }
}
