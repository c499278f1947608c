/*
 * Sets a starting yaw, random between 0 and 360 degrees when requested, then turns the object
 * about its local up axis by a fixed step every frame.
 */
using System;
using UnityEngine;

public class SimpleRotate : MonoBehaviour
{

    public bool startRandomAngle;
    public float startingAngle;
    public float rotationDegreesPerSecond = 1f;

    void Start()
    {
        if (startRandomAngle)
            startingAngle = UnityEngine.Random.Range(0f, 360f);
        transform.eulerAngles = Vector3.up * startingAngle;
    }

    void Update()
    {
        transform.Rotate(0f, rotationDegreesPerSecond, 0f);
    }
}
