/*
 * Plays a short removal effect and then destroys the game object. The block moves one unit along
 * its local negative z and switches to the GameController's fading material, keeping the same
 * texture offset. Over eleven steps of about 0.02 seconds each, it grows slightly while its alpha
 * drops from 1 to 0.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Fades and destroys the gameObject after a few seconds
/// </summary>
public class FadeAndDestroy : MonoBehaviour {
	
  void Start () {
    StartCoroutine(fadeOut());
  }

  private IEnumerator fadeOut() {
    transform.Translate(0,0,-1, Space.Self);
    Vector2 offset = renderer.material.mainTextureOffset;
    GameController gameController = (GameController)FindObjectOfType(typeof(GameController));
    renderer.material = gameController.fadingBlockMaterial;
    renderer.material.mainTextureOffset = offset;
    Vector3 scale = transform.localScale;
    int STEPS = 10;
    for (int i = 0; i <= STEPS; i++) {
      float t = ((float)i / STEPS);
      transform.localScale = scale + new Vector3(t,t,t)*0.04f;
      renderer.material.color = new Color(1,1,1,1-t);
      yield return new WaitForSeconds(.02f);
    }
    Destroy(gameObject);
  }

}
