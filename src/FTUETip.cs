using UnityEngine;

/// <summary>
/// Plain dialog with no behaviour of its own.
/// </summary>
public class FTUETip : DialogController
{
}
