/*
 * Shows one A/B test's name and its current bucket, and moves that test to its next bucket when
 * the bucket button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugABTestControl : MonoBehaviour
{
    public Text testNameLabel;
    public Button testBucketButton;

    private string m_testName;
    public string testName
    {
        get
        {
            return m_testName;
        }
        set
        {
            m_testName = value;
            TestUpdated();
        }
    }

    private void TestUpdated()
    {
        this.testNameLabel.text = testName;
        // The bucket is read back from ABTestManager on every refresh, so the button caption shows
        // whatever bucket the manager holds now.
        this.testBucketButton.transform.GetComponentInChildren<Text>().text = ABTestManager.GetTestBucket(testName).ToString();
    }

    void Start ()
    {
        this.testBucketButton.onClick.AddListener(MoveToNextTestBucket);
        this.TestUpdated();
    }

    void MoveToNextTestBucket()
    {
        ABTestManager.MoveToNextBucket(testName);
        this.TestUpdated();
    }
}
