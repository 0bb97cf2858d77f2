/*
 * Adds no members and behaves exactly as its DialogController base.
 */
using UnityEngine;

public class animationAutoDismiss : DialogController {


}
