using UnityEngine;

public class SpecialOfferController : MonoBehaviour
{
    public Transform specialOffer;

    /// <summary>
    /// Puts an instance of the offer prefab as the first child, so it appears before any other
    /// children.
    /// </summary>
    void Awake()
    {
        Transform specialOfferControllerTransform = null;

        specialOfferControllerTransform = Instantiate(specialOffer);
        specialOfferControllerTransform.SetParent(this.transform, false);
        specialOfferControllerTransform.SetAsFirstSibling();

    }
}
