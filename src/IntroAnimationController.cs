/*
 * Sets the intro-completed flag in LocalUserSessings when this object is destroyed.
 */
using UnityEngine;

public class IntroAnimationController : MonoBehaviour
{
    void OnDestroy()
    {
        LocalUserSessings.IntroAnimationCompleted = true;
    }
}
