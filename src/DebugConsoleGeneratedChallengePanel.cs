/*
 * Shows a random challenge generated from a chosen template as indented JSON, and can activate it.
 * SetChallenge stores the template and generates at once, Refresh makes a new one from the same
 * template, and ActivateChallenge uses the latest generated one.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;
using UnityEngine.UI;

public class DebugConsoleGeneratedChallengePanel : MonoBehaviour
{
    public Text jsonLabel;

    private Challenge challengeTemplate;
    private Challenge generatedChallenge;

    private void Start()
    {
        jsonLabel.text = string.Empty;
    }

    public void SetChallenge(Challenge challenge)
    {
        challengeTemplate = challenge;
        Refresh();
    }

    public void Refresh()
    {
        if (challengeTemplate != null)
        {
            generatedChallenge = ChallengeManager.CreateRandomChallenge(challengeTemplate);
            // StringEnumConverter writes enums as names rather than numbers.
            jsonLabel.text = JsonConvert.SerializeObject(generatedChallenge, Formatting.Indented, new StringEnumConverter());
        }
    }

    public void ActivateChallenge()
    {
        if (generatedChallenge != null)
        {
            ChallengeManager.ActivateGeneratedChallenge(generatedChallenge);
        }
    }
}
