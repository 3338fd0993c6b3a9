/*
 * Cycles its Block through every type, one step each quarter second, until StopCycling is called;
 * the coroutine is started by name so that it can be stopped by name.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Attached to block prefab.
/// </summary>
public class WildBlock : MonoBehaviour {

  private Block block;

  void Start() {
    block = gameObject.GetComponent<Block>();
    StartCoroutine("cycleTypes");
  }

  public void StopCycling() {
    StopCoroutine("cycleTypes");
  }

  private IEnumerator cycleTypes() {
    for (;;) {
      yield return new WaitForSeconds(0.25f);
      block.cycleBlockType();
    }
  }

}
