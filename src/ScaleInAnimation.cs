/*
 * At start, grows the object's local scale linearly over duration seconds, from startScale to the
 * scale it was placed with.
 */
using UnityEngine;
using System.Collections;

public class ScaleInAnimation : MonoBehaviour
{
    [SerializeField]
    Vector3 startScale = Vector3.zero;

    [SerializeField]
    float duration = 1f;

    IEnumerator Start()
    {
        Vector3 endScale = transform.localScale;
        Vector3 delta = endScale - startScale;
        float progress = 0f;

        while (progress < 1f)
        {
            progress += Time.deltaTime / duration;
            transform.localScale = startScale + (delta * progress);
            yield return null;
        }

        // The last loop step can push progress past 1, so this sets the exact end scale.
        transform.localScale = endScale;
    }
}
