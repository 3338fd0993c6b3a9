/*
 * Destroys its GameObject 1.1 seconds after starting.
 */
using UnityEngine;
using System.Collections;

public class TimeDestroy : MonoBehaviour {
	
	IEnumerator Start () {

		yield return new WaitForSeconds(1.1f);
		Destroy(gameObject);
	}
	

}
