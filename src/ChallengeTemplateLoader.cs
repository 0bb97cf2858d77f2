/*
 * At start, creates one button under this transform for each challenge template, and gives each
 * button its template and the shared generated-challenge panel.
 */
using UnityEngine;

public class ChallengeTemplateLoader : MonoBehaviour
{
    public Transform challengePrefab;
    public DebugConsoleGeneratedChallengePanel generatedPanel;

    private void Start()
    {
        Challenge[] templates = ChallengeManager.GetChallengeTemplates();
        foreach (Challenge template in templates)
        {
            Transform newButton = Instantiate(challengePrefab);
            // Passing false keeps the prefab's local layout instead of preserving its world
            // position.
            newButton.SetParent(transform, false);
            RandomChallengeButton button = newButton.GetComponent<RandomChallengeButton>();
            button.challengeTemplate = template;
            button.generatedPanel = generatedPanel;
        }
    }
}
