/*
 * Keeps a profile button's picture, first name, level text and XP bar in step with sign-in and
 * level state. Start fills everything once, then subscribes to three notifications that each
 * refresh part of it, and OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserProfileButton : MonoBehaviour {

	public Image 	profileImage;
	public Text 	profileName;
	public Text     profileLevel;
	public Slider   levelProgressBar;

	void Start () 
	{
		UpdateProfile ();

		NotificationManager.AddObserver ("FacebookUserStateUpdated", delegate(Notification obj) {
			UpdateProfile();
		});

		NotificationManager.AddObserver ("LevelUpdated", delegate(Notification notification) {
			UpdateLevel();
		});

		NotificationManager.AddObserver("ExperienceUpdated"
			, delegate(Notification notification) {
				UpdateExperience();
			});
	}

	private void UpdateProfile()
	{
		// The picture and name change only while signed in and otherwise keep their previous
		// contents, but level and XP still refresh.
		if (FacebookManager.IsSignedIn) {
			if (profileImage != null) {
				profileImage.sprite = FacebookManager.ProfileSprite;
			}
			if( profileName != null) {
				profileName.text = FacebookManager.CurrentUser.first_name;
			}
		}
		UpdateLevel();
		UpdateExperience();
	}

	void UpdateExperience() 
	{
		float awardedXP = LevelManager.awardedXP;
		float requiredXP = LevelManager.xpThreshold;
		levelProgressBar.value = awardedXP / requiredXP;
	}

	void UpdateLevel()
	{
		profileLevel.text = LevelManager.level.ToString();
	}

	void OnDestroy() 
	{
		NotificationManager.RemoveObserver (this);
	}
}
