/*
 * Shows one game mode's card under this object, choosing an active, locked or purchase prefab from
 * the mode's unlock and purchase status. A locked or purchasable card subscribes to the unlock or
 * purchase notification and rebuilds itself when its status changes, destroying the card instance
 * it showed before. MainMenuController sets gameMode right after instantiation, before Start
 * builds the first card.
 */
using UnityEngine;
using PlayFab.ClientModels;
using Cribbage;

public class MainMenuCard : MonoBehaviour
{
    public enum State
    {
        Active,
        Locked,
        Purchasable,
    }

    [HideInInspector]
    public GameMode gameMode;

    public RectTransform lockedPrefab;
    public GameModePrefab[] activePrefabs;
    public GameModePrefab[] purchasePrefabs;

    RectTransform card;

    // Use this for initialization
    void Start()
    {
        LoadCard();
    }

    public State currentState
    {
        get
        {
            // Modes that are neither unlockable nor purchasable are active. A purchased mode is
            // active whether or not it is unlocked, and otherwise the unlock is checked before the
            // purchase.
            if (!UnlockManager.IsUnlockable(gameMode) && !PurchaseManager.IsPurchasable(gameMode))
            {
                return State.Active;
            }

            if (PurchaseManager.IsPurchased(gameMode))
            {
                return State.Active;
            }

            if (!UnlockManager.IsUnlocked(gameMode))
            {
                return State.Locked;
            }

            if (!PurchaseManager.IsPurchased(gameMode))
            {
                return State.Purchasable;
            }

            return State.Active;
        }
    }

    void LoadCard()
    {
        RectTransform prefab = null;

        // Calls RemoveObserver for this card before the switch may add a new subscription, since
        // every rebuild triggered from a handler passes through here again.
        NotificationManager.RemoveObserver(this);

        switch (currentState)
        {
            case State.Active:
                prefab = FindPrefab(gameMode, activePrefabs);
                break;
            case State.Locked:
                prefab = lockedPrefab;

                NotificationManager.AddObserver("itemUnlocked", (n) =>
                {
                    // Rebuilds only once this mode's state has left Locked, so unlock
                    // notifications that do not change it are ignored.
                    if (currentState != State.Locked)
                    {
                        LoadCard();
                    }
                });
                break;
            case State.Purchasable:
                prefab = FindPrefab(gameMode, purchasePrefabs);

                NotificationManager.AddObserver("purchaseCompleted", (n) =>
                {
                    var item = n.data as CatalogItem;

                    if (item == null)
                    {
                        return;
                    }

                    // The sound plays for any purchased catalog item, but the card is rebuilt only
                    // when the item maps to this card's mode.
                    SoundManager.PlaySound("purchaseWithCoins");

                    if (PurchaseManager.GetGameMode(item) == gameMode)
                    {
                        LoadCard();
                    }
                });
                break;
            default:
                break;
        }

        // The chosen prefab must carry a GameModeButton, which receives this card's mode; it
        // replaces the one shown before.
        if (card != null)
        {
            Destroy(card.gameObject);
        }
        card = Instantiate(prefab);
        card.GetComponent<GameModeButton>().gameMode = gameMode;
        card.SetParent(transform, false);
        card.localPosition = Vector3.zero;
    }

    RectTransform FindPrefab(GameMode gameMode, GameModePrefab[] prefabs)
    {
        // Returns the prefab of the first entry whose mode matches, or null when none does.
        for (int i = 0; i < prefabs.Length; i++)
        {
            if (prefabs[i].gameMode == gameMode)
            {
                return prefabs[i].prefab;
            }
        }
        return null;
    }

    void OnDestroy()
    {
        NotificationManager.RemoveObserver(this);
    }
}
