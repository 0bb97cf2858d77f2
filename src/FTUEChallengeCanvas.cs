/*
 * Runs a first-time challenge popup: starting it sets a local flag and plays a dismiss trigger on
 * any league update, while its handlers act on the first active challenge, collecting it or
 * readying it before opening classic game setup.
 */
using UnityEngine;


using Cribbage;

using DG.Tweening;

public class FTUEChallengeCanvas : MonoBehaviour
{
    private Animator animator;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    private void Start()
    {
        StorageManager.SetLocalFlag("challengeFTUE", true);
        NotificationManager.AddObserver("leagueUpdated", delegate (Notification notification)
        {
            animator.SetTrigger("Trig-PopupDismissed");
        });
    }

    private void OnDestroy()
    {
        NotificationManager.RemoveObserver(this);
    }

    public void CollectChallenge()
    {
        // Indexing assumes at least one active challenge.
        var challenge = ChallengeManager.ActiveChallenges[0];
        if (challenge.state == ChallengeState.Completed)
        {
            ChallengeManager.Collect(challenge);
        }
        else
        {
            Debug.LogError("Tried to collect challenge in state: " + challenge.state);
        }
    }

    public void StartNewGame()
    {
        var challenge = ChallengeManager.ActiveChallenges[0];
        // These are separate ifs, so each sees the state the previous call left: a Charged
        // challenge that moves to Charging, then Available, is started in one call.
        if (challenge.state == ChallengeState.Charged)
        {
            challenge.StartCharging();
        }
        if (challenge.state == ChallengeState.Charging)
        {
            challenge.CompleteRecharge(0);
        }
        if (challenge.state == ChallengeState.Available)
        {
            challenge.Start();
        }

        var cfg = GameConfiguration.DefaultForGameType(GameMode.Classic);
        cfg.Difficulty = 1;

        ConfigurationDialog.Show(cfg, false, delegate (GameConfiguration chosen)
        {
            // Built from the configuration the dialog returns, not cfg.
            GameBoard board = new GameBoard(chosen);
            AppController.StartGame(board);
        });
    }
}
