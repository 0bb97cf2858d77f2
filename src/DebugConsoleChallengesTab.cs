/*
 * A behaviour whose Start and Update methods are both empty.
 */
using UnityEngine;

public class DebugConsoleChallengesTab : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {
    }
}
