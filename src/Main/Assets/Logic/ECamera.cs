/*
 * Serializable pairing of a Camera with a guiCamera flag, both set by the constructor.
 */
using UnityEngine;

[System.Serializable]
public class ECamera
{
  public Camera camera;
  public bool guiCamera;

  public ECamera(Camera cam, bool gui)
  {
    camera = cam;
    guiCamera = gui;
  }
}
