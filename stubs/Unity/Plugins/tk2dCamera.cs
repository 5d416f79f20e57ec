// Stand-in for tk2dCamera (2D Toolkit plug-in): a holder of the Unity Camera on the same object.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
    public Camera ScreenCamera
    {
        get
        {
            var c = GetComponent<Camera>();
            return c != null ? c : gameObject.AddComponent<Camera>();
        }
    }
}
