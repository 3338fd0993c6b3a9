/*
 * Tracks which of the nine letters of the word have been collected, showing each on a sprite that
 * is gray until set. Start maps the nine letter block types to word positions and grays every
 * sprite. Either setLetter overload lights one sprite and marks its flag, then testWordComplete
 * checks all nine. On the first full set it starts the celebration coroutine and notifies the
 * GameController. The complete flag blocks repeat triggers until clearLetters resets it, which the
 * celebration does when it ends. letterSprites needs at least nine entries in word order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShapetrixWord : MonoBehaviour {
	
	const string shapetrix = "shapetrix";
	public UISprite[] letterSprites;
	Dictionary<Block.BlockType,int> letterMap = new Dictionary<Block.BlockType, int>();
	/// <summary>
	/// One flag per letter, indexed like letterSprites and the word.
	/// </summary>
	bool[] letterStates = new bool[9];
	
	bool complete = false;
	
	// Use this for initialization
	void Start () {
	
		letterMap[Block.BlockType.LetterS] = 0;
		letterMap[Block.BlockType.LetterH] = 1;
		letterMap[Block.BlockType.LetterA] = 2;
		letterMap[Block.BlockType.LetterP] = 3;
		letterMap[Block.BlockType.LetterE] = 4;
		letterMap[Block.BlockType.LetterT] = 5;
		letterMap[Block.BlockType.LetterR] = 6;
		letterMap[Block.BlockType.LetterI] = 7;
		letterMap[Block.BlockType.LetterX] = 8;
		
		clearLetters();
	
	}
	
	// Update is called once per frame
	void Update () {
		
		if(Input.GetKeyDown(KeyCode.T)) {
			setLetter('s');
			setLetter('h');
			setLetter('a');
			setLetter('p');
			setLetter('e');
			setLetter('t');
			setLetter('r');
			setLetter('i');
			setLetter('x');
		}
	}
	
	public void clearLetters() {
		
		for(int i = 0 ; i < letterStates.Length ; ++i) {
			letterStates[i] = false;
			// A char plus a string concatenates, so index 0 gives "s_gray".
			letterSprites[i].spriteName = shapetrix[i] + "_gray";
		}
		
		complete = false;
	}
	
	/// <summary>
	/// Block types missing from letterMap are ignored.
	/// </summary>
	public void setLetter(Block.BlockType blockType) {
		
		if(letterMap.ContainsKey(blockType)) {
			
			int letterIndex = letterMap[blockType];
			UISprite letter = letterSprites[letterIndex];
			letter.spriteName = shapetrix[letterIndex].ToString();
			letterStates[letterIndex] = true;
			
			testWordComplete();
		}
		
	}
	
	public void setLetter(char s) {
		
		int i = 0;
		// The word has no repeated letters, so the first match is the only position for s.
		for(i = 0 ; i < shapetrix.Length ; ++i) {
			if(shapetrix[i] == s)
				break;
		}
		
		UISprite letter = letterSprites[i];
		letter.spriteName = s.ToString();
		letterStates[i] = true;
		
		testWordComplete();
	}
	
	/// <summary>
	/// Runs three sweeps that blink each letter gray and back (3 × 9 × 0.1 s = 2.7 s), then two 0.2
	/// s alternating patterns, then two gray/lit flashes of 0.4 s each, and finally clears the
	/// word.
	/// </summary>
	public IEnumerator cycleLetterCelebrationCo() {
		
		for(int k = 0 ; k < 3 ; ++k) {
			for(int i = 0 ; i < shapetrix.Length ; ++i) {
				letterSprites[i].spriteName = shapetrix[i].ToString() + "_gray";
				yield return new WaitForSeconds(0.05f);
				letterSprites[i].spriteName = shapetrix[i].ToString();
				yield return new WaitForSeconds(0.05f);
			}
		}

		for(int k = 0 ; k < 2 ; ++k) {
			for(int i = 0 ; i < shapetrix.Length ; ++i) {
				// (k+i) % 2 makes a checkerboard: when k is 0 even positions are lit, and when k
				// is 1 odd positions are lit.
				string suf = ((k+i) % 2) == 0 ? string.Empty : "_gray";
				letterSprites[i].spriteName = shapetrix[i].ToString() + suf;
			}
			
			yield return new WaitForSeconds(0.2f);
		}

		for(int k = 0 ; k < 2 ; ++k) {
			for(int i = 0 ; i < shapetrix.Length ; ++i) {
				letterSprites[i].spriteName = shapetrix[i].ToString() + "_gray";
			}
			
			yield return new WaitForSeconds(0.2f);
			
			for(int i = 0 ; i < shapetrix.Length ; ++i) {
				letterSprites[i].spriteName = shapetrix[i].ToString();
			}

			yield return new WaitForSeconds(0.2f);
		}
		
		clearLetters();
	}
	
	void testWordComplete() {
		
		// Keeps the celebration and the GameController notice to once per round.
		if(complete)
			return;
		
		bool allLettersSet = true;
		for(int i = 0 ; i < letterStates.Length ; ++i) {
			if(!letterStates[i]) {
				allLettersSet = false;
				break;
			}
		}
		
		if(allLettersSet) {
			complete = true;
			StartCoroutine(cycleLetterCelebrationCo());
			
			// This needs a GameController in the scene.
			GameController gc = (GameController)FindObjectOfType(typeof(GameController));
			gc.onShapetrixWordComplete();
		}
		
	}
	
}
