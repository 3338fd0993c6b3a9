/*
 * Shows slides at full screen height with a 3:4 aspect, centered horizontally, and advances one
 * per click. After the last, it re-enables game input, destroys itself and starts a new game.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour {
	
	public Texture2D[] frames;
	int step = 0;
	float xOffset;
	float drawWidth;
	
	// Use this for initialization
	void Start () {
		float slideAspect = 0.75f;
		float screenAspect = (float)Screen.width / Screen.height;
		// Example: 1920x1080 gives 0.75 / 1.778 ≈ 0.422, so drawWidth ≈ 810 and xOffset ≈ 555.
		float widthFraction = slideAspect / screenAspect;
		drawWidth = widthFraction * Screen.width;
		
		xOffset = (Screen.width - drawWidth) / 2.0f;
	}
	
	// Update is called once per frame
	void Update () {
		
		if(Input.GetMouseButtonDown(0)) {
			step++;
			if(step >= frames.Length) {
			  	GameController gc = (GameController)FindObjectOfType(typeof(GameController));
				gc.enableInput();
				Destroy(this.gameObject);
				
				gc.startNewGame();
			}
		}
	
	}
	
	void OnGUI() {
		
		// Once the final click pushes step to frames.Length, nothing is drawn.
		if(step < frames.Length)
			GUI.DrawTexture(new Rect(xOffset, 0, drawWidth, Screen.height), frames[step]);
	}
	
}
