/*
 * At start, replaces this Image's sprite with the profile picture when the user is signed in.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfileImage : MonoBehaviour {

    void Start() {
        if (FacebookManager.IsSignedIn) {
            this.GetComponent<Image>().sprite = FacebookManager.ProfileSprite;
        }
    }
}
