/*
 * A singleton, kept across scene loads, that builds card controllers from prefabs in Resources and
 * creates a face object for each card. controllerForCard picks the golden or the regular card
 * prefab. The face prefab is loaded from "Cards/" plus the card's Identifier and cached by that
 * key. Faces are destroyed when released. The static methods rely on Awake having set shared,
 * except ReleaseCardFace, which skips the call when no instance exists.
 */
using UnityEngine;
using System.Collections.Generic;
using CardLibrary;

public class CardFactory : MonoBehaviour {

	public bool debugMode = false;

	public static CardFactory shared;

	Dictionary<string, PlayingCardFace> cardFacePool = new Dictionary<string, PlayingCardFace>();

    /// <summary>
    /// Cached per card identifier. A load that fails is stored as null and tried again on the next
    /// request, because the lookup treats null as missing.
    /// </summary>
    Dictionary<string, GameObject> prefabCache = new Dictionary<string, GameObject>();

    Sprite defaultCardBack;

    int cardFaceCount = 0;
   
    Sprite m_goldCardBack;

    Sprite goldCardBack {
        get {
            if (m_goldCardBack == null)
            {
                m_goldCardBack = Resources.Load<Sprite>("Sprites/Card-FrontBlankGold");
            }
            return m_goldCardBack;
        }
    }

    GameObject m_cardPrefab;
    GameObject cardPrefab {
        get {
            if (m_cardPrefab == null) {
                m_cardPrefab = (GameObject)Resources.Load("Cards/Card", typeof(GameObject));
            }
            return m_cardPrefab;
        }
    }

    GameObject m_goldenCardPrefab;
    GameObject goldenCardPrefab { 
        get {
            if ( m_goldenCardPrefab == null) 
                m_goldenCardPrefab = (GameObject) Resources.Load("Cards/GoldCard", typeof(GameObject));
            return m_goldenCardPrefab;
        }
    }
    // Use this for initialization
    void Awake () {
		// DontDestroyOnLoad keeps this instance and its caches alive across scene changes.
		shared = this;
		DontDestroyOnLoad(gameObject);
	}

	public static void Clear() {
		shared._Clear();
	}
	/// <summary>
	/// Detaches each pooled face before destroying it, because Destroy only takes effect at the end
	/// of the frame; the pool is emptied afterwards.
	/// </summary>
	void _Clear() {
		foreach (string cardName in cardFacePool.Keys) {
			PlayingCardFace cardFace = cardFacePool[cardName];
			if ( cardFace != null ) {
                cardFace.transform.parent = null;
				DestroyObject(cardFace.gameObject);
			}
		}
        cardFacePool.Clear();
	}

	public static Sprite DefaultCardBack {
		set {
            shared.defaultCardBack = value;
		}
	}

	

	public static PlayingCardFace FaceForCard(PlayingCard card) {
		return shared._FaceForCard(card);
	}


    public static void ReleaseCardFace( PlayingCardFace cardFace ) {
            if ( shared != null )
                shared._ReleaseCardFace(cardFace);
	}
    void _ReleaseCardFace( PlayingCardFace cardFace ) {
        DestroyObject(cardFace.gameObject);
    }
    /// <summary>
    /// Builds a new instance on every call. Golden cards get their base image replaced by the gold
    /// sprite, and the counter advances only in debug mode.
    /// </summary>
    PlayingCardFace _FaceForCard(PlayingCard card) {
		PlayingCardFace cardFace = null;
		string key = card.Identifier;
        if (cardFace == null) {
            // An override for the faces to come from a prefab
            GameObject prefab = prefabCache.ContainsKey(key) ? prefabCache[key] : null;
            if ( prefab == null ) {
                prefab = (GameObject) Resources.Load("Cards/" + key, typeof(GameObject));
                prefabCache[key] = prefab;
            }
            GameObject go = Instantiate(prefab);
            cardFace = go.GetComponent<PlayingCardFace>();
            cardFace.identifier = key;
            if (card.isGolden)
            {
                cardFace.GetComponent<PlayingCardFace>().SetBaseImage(goldCardBack);
            }
            if ( debugMode)
                Debug.Log ("# Faces created: " + ++cardFaceCount);
        }
		return cardFace;
	}

    /// <summary>
    /// Card is assigned before BringToFront. The default back sprite replaces the prefab's back
    /// only when one has been set, which the golden variant below never does.
    /// </summary>
    CardController createControllerForCard(PlayingCard card) {

        GameObject cardPrefabObj = cardPrefab;
		GameObject go = Instantiate(cardPrefabObj);
		CardController gameCard = go.GetComponent<CardController>();
        gameCard.Card = card;
		gameCard.BringToFront();
		if ( defaultCardBack != null )
			gameCard.cardBack.sprite = defaultCardBack;
		return gameCard;
	}
    CardController createControllerForGoldenCard(PlayingCard card)
    {

        GameObject cardPrefabObj = goldenCardPrefab;
        GameObject go = Instantiate(cardPrefabObj);
        CardController gameCard = go.GetComponent<CardController>();
        gameCard.Card = card;
        gameCard.BringToFront();
        return gameCard;
    }

    public static CardController controllerForCard(PlayingCard card) {
        if (card.isGolden)
        {
            return shared.createControllerForGoldenCard(card);
        }
        return shared.createControllerForCard(card);
    }
}
