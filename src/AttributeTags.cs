/*
 * Two empty PropertyAttribute markers for tagging difficulty and unlock-id fields.
 */
using UnityEngine;

public class DifficultyAttribute : PropertyAttribute {}

public class UnlockIdAttribute : PropertyAttribute {}
