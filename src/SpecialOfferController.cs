/*
 * On wake, instantiates the assigned offer prefab and places it as the first child of this object,
 * keeping its local layout values.
 */
using UnityEngine;

public class SpecialOfferController : MonoBehaviour
{
    public Transform specialOffer;

    void Awake()
    {
        Transform offer = Instantiate(specialOffer);
        offer.SetParent(this.transform, false);
        offer.SetAsFirstSibling();

    }
}
