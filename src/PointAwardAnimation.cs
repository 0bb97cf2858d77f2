/*
 * Shows a "+N XP" label that counts down to zero over animationDuration seconds while an optional
 * sound plays. DidStart fires once in Start, before the countdown rate is computed.
 */
using UnityEngine;
using UnityEngine.UI;
using GameExtensions;
using System.Collections;
using System.Collections.Generic;
using System;

public class PointAwardAnimation : MonoBehaviour
{
  public float animationDuration = 2;
  public Text pointsAwardedLabel;

  AudioSource pointSound;
  float m_pointsAwarded;

  [HideInInspector]
  public event Action<PointAwardAnimation> DidStart;
  
  public float pointsAwarded
  {
    get { return m_pointsAwarded; }
    set
    {
      m_pointsAwarded = value;
      UpdatePointsAwarded();
    }
  }

  void UpdatePointsAwarded()
  {
    pointsAwardedLabel.text = "+ " + pointsAwarded.ToString("F0") + " XP";
  }
  
  void Start()
  {
    UpdatePointsAwarded();
    
    if (DidStart != null)
    {
      DidStart(this);
      // Clearing the event means its handlers run only once.
      DidStart = null;
    }
    
    pointSound = GetComponent<AudioSource>();
    
    StartCoroutine(AnimatePoints());
  }
  
  IEnumerator AnimatePoints()
  {
    // The rate is fixed at the start of the countdown: 100 points over 2 s gives 50 per second.
    var pointsPerSecond = pointsAwarded / animationDuration;

    if (pointSound != null)
    {
      pointSound.Play();
    }
    
    while (true)
    {
      yield return null;
      
      pointsAwarded -= pointsPerSecond * Time.deltaTime;
      // The clamp makes the last frame land exactly on 0, which ends the loop and stops the sound.
      pointsAwarded = Mathf.Max(pointsAwarded, 0);
      
      UpdatePointsAwarded();
      
      if (pointsAwarded == 0)
        break;
    }

    if (pointSound != null)
    {
      pointSound.Stop();
    }
  }
}
