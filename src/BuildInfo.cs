/*
 * Asset storing long and short version strings plus a build number.
 */
using UnityEngine;

public class BuildInfo : ScriptableObject {

    public string longVersion;
    public string shortVersion;
    public int buildNumber;

}
