/*
 * Runs the end-of-game XP tally. Start takes the board from the GameOverAnimation on the same
 * object, fills the result labels and wires the LevelSlider callbacks. Animator states then call
 * StartTotalPointCharge and StartBonusPointCharge, which animate the slider while a looping charge
 * sound plays and the total label follows the progress fraction. A watched rewarded video adds
 * another charge of totalXp. Dismiss closes only after the slider reports it has finished; before
 * that it speeds time up tenfold.
 */
using UnityEngine;
using GameExtensions;
using Cribbage;
using UnityEngine.UI;
using System;

[RequireComponent(typeof(GameOverAnimation))]
public class GameOverTally : MonoBehaviour
{
  public LevelSlider levelSlider;
  
  public Text[] gamePointsLabels;
  public Text[] gameTitleLabels;
  public Text[] skunkPointsLabels;
  public Text[] skunkTitleLabels;
  public Text[] xpBonuslabels;
  
  public TallyLabel totalPointsLabel;
  
  public Button rewardedVideoButton;

  public AudioClip chargingSoundLoop;
  VideoAdResult videoAdResult;
  
  Cribbage.GameBoard gameBoard;
  AudioSource audioSource;
  Animator animator;
  /// <summary>
  /// Level shown before this game's XP; each level-up increments it first, so the dialog receives
  /// the newly reached level.
  /// </summary>
  long startingLevel;
  /// <summary>
  /// Set true by onAddPointsFinished and cleared by StartDoublePointCharge; Dismiss closes only
  /// while it is true.
  /// </summary>
  bool canDismiss;
  
  void Start()
  {
    animator = GetComponent<Animator>();
    var anim = GetComponent<GameOverAnimation>();
    gameBoard = anim.gameBoard;
    
    startingLevel = gameBoard.Statistics.previousLevel;
    
    audioSource = GetComponent<AudioSource>();
    // StopAudio only clears loop, so the clip finishes its current pass and then stops.
    audioSource.loop = true;
    audioSource.clip = chargingSoundLoop;
    
    levelSlider.statistics = gameBoard.Statistics;
    levelSlider.onLevelUp = () =>
    {
      StopAudio();

      // increment before displaying
      startingLevel++;

      // Undoes the tenfold speed-up Dismiss may have applied, so the level-up dialog runs at
      // normal speed.
      Time.timeScale = 1;
      LevelUpDialog.Show(startingLevel, gameBoard, () =>
      {
        // Releases the slider coroutine, which waits for this call before moving on to the next
        // level.
        levelSlider.LevelUpComplete();
      });
    };
    
    levelSlider.onAddPointsFinished = () =>
    {
      StopAudio();
      canDismiss = true;

      Time.timeScale = 1;
    };
    
    InitializeLabels();

    if (AppController.TimedXPBonusEnabled)
    {
      animator.SetBool("Bool-Has2XPerk", gameBoard.Statistics.xpBonus > 0);
    }

    // When the button is hidden, videoAdResult keeps its default value and no reporting choice is
    // made here.
    if (AppController.IsActiveGameFirst || AdManager.HasIncentivizedAd(AdManager.RewardedAdLocation.XPBonusOffer) == false)
    {
      rewardedVideoButton.gameObject.SetActive(false);
    }
    else
    {
      // Starts as Rejected so a dismiss without watching still reports the offer; NotOffered
      // skips reporting.
      videoAdResult = VideoAdResult.Rejected;

      rewardedVideoButton.gameObject.SetActive(true);
      rewardedVideoButton.onClick.AddListener(WatchVideoAd);
    }
  }

  private void InitializeLabels()
  {
    gameTitleLabels.Each(item =>
    {
      item.text = gameBoard.iWon ? "Win" : "Lose";
    });

    skunkTitleLabels.Each(item =>
    {
      item.text = gameBoard.IsDoubleSkunk ? "Double Skunk" : "Skunk";
    });

    gamePointsLabels.Each(item =>
    {
      item.text = string.Format("{0} xp", gameBoard.Statistics.xp);
    });
    
    skunkPointsLabels.Each(item =>
    {
      item.text = string.Format("{0} xp", gameBoard.Statistics.skunkBonus);
    });
    
    xpBonuslabels.Each(item =>
    {
      item.text = string.Format("{0} xp", gameBoard.Statistics.xpBonus);
    });

    totalPointsLabel.points = 0;
  }
  
  public void StartTotalPointCharge()
  {
    // Unlike the other two charges, this one does not pass points to LevelManager.
    var totalPoints = gameBoard.Statistics.totalXp;
    
    levelSlider.AddPoints(totalPoints, 1.5f, (pctDone) =>
    {
      StartAudio();
      // The slider reports fraction done, so with totalXp 200 and pctDone 0.5 the label shows 100;
      // StartAudio runs every frame but only starts the clip when it is not playing.
      totalPointsLabel.points = (long)(totalPoints * pctDone);
    });
  }

  public void StartBonusPointCharge()
  {
    // The charge builds on the shown total: label 200, pointsToAdd 200, pctDone 0.25 gives 250.
    var initialPoints = totalPointsLabel.points;
    var pointsToAdd = gameBoard.Statistics.totalXp;

    // Experience goes to LevelManager before the animation, and the slider's level-up check reads
    // LevelManager.level.
    LevelManager.AddExperience(pointsToAdd, null);
    
    levelSlider.AddPoints(pointsToAdd, 1.5f, (pctDone) =>
    {
      StartAudio();
      totalPointsLabel.points = (long)(initialPoints + pointsToAdd * pctDone);
    });
  }
  
  private void StartDoublePointCharge(long pointsToAdd)
  {
    var initialPoints = totalPointsLabel.points;
    // Closing waits again until this charge has finished.
    canDismiss = false;
    
    LevelManager.AddExperience(pointsToAdd, null);
    
    levelSlider.AddPoints(pointsToAdd, 1.5f, (pctDone) =>
    {
      StartAudio();
      totalPointsLabel.points = (long)(initialPoints + pointsToAdd * pctDone);
    });
  }

  public void WatchVideoAd()
  {
    // On success the button is hidden, a second charge of totalXp starts and Accepted is recorded;
    // on failure Failed is recorded for Dismiss to report.
    AdManager.ShowIncentivizedAd(AdManager.RewardedAdLocation.XPBonusOffer, (success, count) => {
      if (success)
      {
        rewardedVideoButton.gameObject.SetActive(false);
        StartDoublePointCharge(gameBoard.Statistics.totalXp);
        videoAdResult = VideoAdResult.Accepted;
        rewardedVideoButton.interactable = false;
      }
      else
      {
        videoAdResult = VideoAdResult.Failed;
      }
    });
  }

  void StartAudio()
  {
    audioSource.loop = true;
    if (audioSource.isPlaying == false)
    {
      audioSource.Play();
    }
  }

  void StopAudio()
  {
    audioSource.loop = false;
  }
  
  public void Dismiss()
  {
    if (canDismiss)
    {
      // Reports the outcome of the offer unless it was never offered.
      if (videoAdResult != VideoAdResult.NotOffered)
      {
        AnalyticsManager.CVA_DoubleXP_Offered(videoAdResult.ToString());
      }

      animator.SetTrigger("Trig-Dismiss");
    }
    else
    {
      // While a charge is still running, a tap fast-forwards it; the slider callbacks set the time
      // scale back to 1.
      Time.timeScale = 10;
    }
  }
}
