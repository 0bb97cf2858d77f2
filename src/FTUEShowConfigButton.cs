using UnityEngine;
using UnityEngine.UI;

public class FTUEShowConfigButton : MonoBehaviour
{
	// Use this for initialization
	void Start ()
  {
    var btn = GetComponent<Button> ();
    btn.onClick.AddListener (ShowConfig);
  }

  void ShowConfig ()
  {
    // Opens the configuration screen for a fresh Classic game.
    var config = new Cribbage.GameConfiguration (Cribbage.GameMode.Classic);
    AppController.ShowConfiguration (config);
  }
}
