/*
 * Removes its game object as soon as it wakes if any special offer is available.
 */
using UnityEngine;

public class HideIfSpecialOfferAvailable : MonoBehaviour
{
    void Awake()
    {
        if (SpecialOfferManager.HasAvailableOffers)
        {
            DestroyObject(gameObject);
        }
    }
}
