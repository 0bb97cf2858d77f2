/*
 * A component with no members that makes a CanvasScaler required on its GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasScaler))]
public class CanvasScalerModifier : MonoBehaviour
{

}
