/*
 * Animates XP onto a level progress bar. Start reads the previous level and XP from statistics, so
 * statistics must be assigned first. AddPoints runs a coroutine that fills the bar round by round,
 * and each round ends at the threshold or when the points run out. When the bar is full and
 * LevelManager is at a higher level, it calls onLevelUp and waits for LevelUpComplete before
 * moving to the next level. onAddPointsFinished fires at the end.
 */
using UnityEngine;
using UnityEngine.UI;
using GameExtensions;
using System;
using System.Collections;

public class LevelSlider : MonoBehaviour
{
  public Text levelLabel;
  public Text totalPointsLabel;
  public Slider levelProgressBar;
  
  [HideInInspector]
  public GameOverStatistics statistics;
  
  public Action onLevelUp;
  public Action onAddPointsFinished;
  
  float threshold;
  long currentLevel;
  float currentXP;
  bool levelUpComplete;
  
  void Start()
  {
    currentLevel = statistics.previousLevel;
    
    currentLevel = statistics.previousLevel;
    threshold = LevelManager.ThresholdForLevel((int)currentLevel);
    currentXP = statistics.previousXP;
    
    UpdateXP();
  }
  
  public void UpdateXP()
  {
    levelLabel.text = currentLevel.ToString();
    levelProgressBar.value = currentXP / threshold;
    totalPointsLabel.text = string.Format("{0}/{1}", currentXP.ToString("F0"), threshold.ToString("F0"));
  }
  
  public void AddPoints(float points, float duration, Action<float> updateHandler)
  {
    StartCoroutine(AnimateSlider(points, duration, updateHandler));
  }

  float currentPoints
  {
    get { return levelProgressBar.value * threshold; }
  }
  
  IEnumerator AnimateSlider(float points, float duration, Action<float> updateHandler)
  {
    var pctDone = 0f;
    var pointsRemaining = points;
    // Spreads the duration across all rounds by point count: 300 points over 1.5 s gives 0.005 s
    // per point. When points is 0 the loop never runs and only onAddPointsFinished fires.
    var durationPerPoint = duration / points;

    while (pointsRemaining > 0)
    {
      var startTime = Time.time;
      // A round adds the smaller of the remaining points and the room left to the threshold:
      // threshold 500, XP 400 and 300 points give a round of 100, then a round of 200.
      var pointsToAdd = Mathf.Min(pointsRemaining, threshold - currentXP);

      pointsRemaining -= pointsToAdd;

      var roundDuration = durationPerPoint * pointsToAdd;
      var roundPct = pointsToAdd / points;
      var from = currentXP;
      var to = currentXP + pointsToAdd;

      // Zero happens when the bar is already full; the handler is told 1 and the animation ends
      // without a level-up.
      if (roundDuration == 0)
      {
        updateHandler(1);
        break;
      }

      while (true)
      {
        yield return null;
      
        // delta can pass 1 on the last frame; Lerp clamps to the target, and the handler value is
        // capped at 1.
        var delta = (Time.time - startTime) / roundDuration;

        currentXP = Mathf.Lerp(from, to, delta);

        UpdateXP();

        updateHandler(Mathf.Min(1, pctDone + roundPct * delta));
        
        if (delta >= 1) break;
      }

      // After a round of 100 out of 300 points, pctDone is 1/3.
      pctDone = 1f - pointsRemaining / points;
      
      if (pointsRemaining > 0 || currentXP == threshold)
      {
        // If LevelManager is not ahead, the bar stays full, and the next round adds 0 points and
        // ends the loop.
        if (currentLevel < LevelManager.level)
        {
          levelUpComplete = false;
          onLevelUp();

          while (! levelUpComplete)
          {
            yield return null;
          }
          
          currentLevel++;
          currentXP = 0;
          threshold = LevelManager.ThresholdForLevel((int)currentLevel);
          UpdateXP();
        }
      }
    }

    onAddPointsFinished();
  }

  public void LevelUpComplete()
  {
    levelUpComplete = true;
  }
}
