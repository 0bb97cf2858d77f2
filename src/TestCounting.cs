/*
 * On start, fills a card collection from a comma-separated card string and logs the best count
 * CountingUtilities returns for it.
 */
using CardLibrary;
using UnityEngine;

public class TestCounting : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        CardCollection individual = CardCollection.Get();
        individual.AddPlayingCardsFromString("10H,5C,6S,7D,8H,9C");

        int score = CountingUtilities.BestOfFourCount(individual, null);

        Debug.Log("Best count: " + score);
    }

}
