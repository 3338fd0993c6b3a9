using UnityEngine;

/// <summary>
/// Sets the script's transform's x-coordinate 
/// so that it is at the left edge of the main camera's view port.
/// This script then self-destructs.
/// </summary>
public class AlignLeftEdge : MonoBehaviour {

  void Start() {
    Vector3 pos = Camera.main.ScreenToWorldPoint(new Vector3(0.0f, 0.0f, 0.0f));
    Vector3 newPos = transform.position;
    newPos.x = pos.x;
    transform.position = newPos;
    // Removes only this component; the GameObject keeps its new position.
    Destroy(this);
  }
}
