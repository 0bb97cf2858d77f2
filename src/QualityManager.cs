/*
 * Adjusts the Unity quality level, and as a last resort the screen resolution, based on the
 * measured frame rate. Each Update estimates frames per second as 1 / Time.smoothDeltaTime and
 * counts consecutive frames above maxFrameRate or below minFrameRate. Once a counter passes
 * switchThreshold, the quality level is raised or lowered. At the lowest level, a longer run of
 * slow frames steps the resolution down instead. Awake and Update do nothing in the editor or on
 * Android.
 */
using UnityEngine;

public class QualityManager : MonoBehaviour
{
    /// <summary>
    /// With the defaults, a rate between 25 and 30 fps resets both counters, so the level holds
    /// steady in that band.
    /// </summary>
    public float maxFrameRate = 30f;
    public double minFrameRate = 25.0;
    [Range(5,60)]
    public int switchThreshold = 10;

    int upCounter;
    int downCounter;

    int minimumWidth;

    int resolutionStepWidth;
    int resolutionStepHeight;

    #region - Unity

    void Awake()
    {
        if (Application.isEditor) return;
        if (Application.platform == RuntimePlatform.Android) return;
        DontDestroyOnLoad(this.gameObject);

        LogCurrentQuality();

        var currentResolution = Screen.currentResolution;
        // Steps are one eighth of the startup resolution, and the width floor is five eighths. For
        // example, 1920×1080 gives 240×135 steps and a minimum width of 1200.
        resolutionStepWidth = currentResolution.width / 8;
        resolutionStepHeight = currentResolution.height / 8;
        minimumWidth = currentResolution.width * 5 / 8;
        Debug.Log("Resolution Steps: " + resolutionStepWidth + "x" + resolutionStepHeight);
    }

    void LogCurrentQuality () {
        int index = QualitySettings.GetQualityLevel();
        Debug.Log("QualitySettings: " + QualitySettings.names[index]);
    }

    void Update()
    {
        if(Application.isEditor) return;
        if (Application.platform == RuntimePlatform.Android) return;

        // Only try to increase when not already at the highest level
        if (QualitySettings.GetQualityLevel() != QualitySettings.names.Length -1)
        {
            if(1f/Time.smoothDeltaTime > maxFrameRate)
            {
                upCounter++;
                // Using a counter so the framerate has to pass the threshold consistently before switching to avoid spikes and dips
                if(upCounter > switchThreshold)
                {
                    Debug.Log("QualitySettings.IncreaseLevel");
                    QualitySettings.IncreaseLevel(true);
                    LogCurrentQuality();
                    upCounter = -3;
                    // If the quality is changed, we are dealing with a slow framerate, so there is an extra reset of the up counter to be safe
                }
            }else
            {
                upCounter = 0;
            }
        }

        // Lowering is checked on every frame, including the frame right after a raise in this same
        // Update.
        if(1f/Time.smoothDeltaTime < minFrameRate)
        {
            downCounter++;
            if(downCounter > switchThreshold)
            {

                if(QualitySettings.GetQualityLevel() != 0)
                {
                    Debug.Log("QualitySettings.DecreaseLevel");
                    QualitySettings.DecreaseLevel(true);
                    LogCurrentQuality();
                    downCounter = -3;
                }else if (downCounter > switchThreshold*4)
                {
                    DecreaseResolution();
                    downCounter = -3;
                }
            }
        }else
        {
            downCounter = 0;
        }
    }

    void DecreaseResolution()
    {
        var currentResolution = Screen.currentResolution;
        if (currentResolution.width <= minimumWidth)
        {
            return;
        }
        Debug.Log("DecreaseResolution");
        // Each step subtracts one step size but never goes below half the current Screen size. At
        // 1920 wide with 240 steps, the width goes 1680, 1440, 1200, and then the floor check
        // stops it.
        currentResolution.width = Mathf.Max(currentResolution.width - resolutionStepWidth, Screen.width / 2);
        currentResolution.height = Mathf.Max(currentResolution.height - resolutionStepHeight, Screen.height / 2);

        Screen.SetResolution(currentResolution.width, currentResolution.height, true, 30);

        var ratio = (float)currentResolution.width / Screen.width;
        Debug.Log("Resolution: " + ratio);

        // Quality is then set to the middle index (for example, 3 of 6 levels), so both counters
        // can move it again at the new resolution.
        QualitySettings.SetQualityLevel(QualitySettings.names.Length / 2, true);
    }

    #endregion
}
