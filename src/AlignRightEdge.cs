using UnityEngine;

/// <summary>
/// Sets the script's transform's x-coordinate 
/// so that it is at the right edge of the main camera's view port.
/// This script then self-destructs.
/// </summary>
public class AlignRightEdge : MonoBehaviour {

  void Start() {
    // Screen.width is the right edge in pixels; only the resulting world x is kept.
    Vector3 pos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0.0f, 0.0f));
    Vector3 newPos = transform.position;
    newPos.x = pos.x;
    transform.position = newPos;
    Destroy(this);
  }
}
