/*
 * Spins the object each frame by speed degrees per second around each axis, starting from the
 * rotation it has at Start.
 */
using UnityEngine;

public class RotateAnimation : MonoBehaviour
{
    Vector3 rotation;

    [SerializeField]
    Vector3 speed = new Vector3(0, 0, 360);

    void Start()
    {
        rotation = transform.localRotation.eulerAngles;
    }

    void Update()
    {
        rotation += speed * Time.deltaTime;
        transform.localRotation = Quaternion.Euler(rotation);
    }
}
