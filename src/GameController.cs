/*
 * Runs a seven-column block-matching game in Unity: it drops blocks into lanes, lets the player
 * drag whole columns or swap neighbouring blocks with the mouse, clears runs of three or more of
 * one type, and tracks score, level and fall speed. Update spawns a block whenever none is falling
 * and readyForNewBlock is set. onBlockLand, when handed a landed block, runs makeGlobalMatches and
 * then checkIfReadyForNewBlock to re-arm spawning. The columns array, ordered by lane, is the
 * shared grid that every lookup, run search and swap reads. swapColumns must keep that order in
 * step with each Column's columnId and GameObject name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameController : MonoBehaviour
{
	/// <summary>
	/// Gates the GameCircle leaderboard calls in setGameOver and showLeaderboard.
	/// </summary>
	public bool AMAZON = true;
	public GameObject blockPrefab;
	/// <summary>
	/// setFallSpeed computes baseFallSpeed + levelSpeedIncrease * (level - 1); for example base 2
	/// and increase 0.5 give 3 at level 3.
	/// </summary>
	public float baseFallSpeed;
	public float levelSpeedIncrease;
	
	// menu panels
	public GameObject mainMenuPanel;
	public GameObject pauseMenuPanel;
	public GameObject gameOverPanel;
	public GameObject tutorialPrefab;
	public GameObject pauseButton;

	// ngui
	public UILabel scoreLabel;
	public UILabel levelLabel;
	public GameObject nguiUiBlocker;
	
	// shapetrix word
	public ShapetrixWord shapetrixWord;
	
	// audio
	public AudioSource letterMatchAudio;
	public AudioSource shapeMatchAudio;
	public AudioSource shapetrixCompleteAudio;
	public AudioSource blockLandAudio;
	/// <summary>
	/// Silences land and match sounds while many blocks move at once: the opening drop and the
	/// celebration clear. Particles still spawn while it is set.
	/// </summary>
	bool blockAudioMute = false;
	
	// particles
	public GameObject particles10;
	public GameObject particles20;
	
	// sprites
	public UISprite levelUpBanner;
	public UISprite shapetrixBanner;
	
	public Block nextBlock;
	/// <summary>
	/// The player-controlled block; null between its landing and the next spawn, which Update only
	/// performs while this is null.
	/// </summary>
	Block fallingBlock;
	/// <summary>
	/// Indexed by lane, not by original column object; swapColumns reorders the entries as columns
	/// are dragged.
	/// </summary>
	Column[] columns = new Column[numColumns];
	
	GameObject draggedColumn;
	/// <summary>
	/// Lane of the column being dragged, or of the column holding the dragged block; updated after
	/// every column swap so later swap thresholds use the new lane.
	/// </summary>
	int draggedColumnId;
	GameObject draggedBlock;
	bool readyForNewBlock = true;
	
	/// <summary>
	/// Guards against overlapping swap animations; Update ignores new clicks and the animate
	/// methods refuse to start while it is true.
	/// </summary>
	public bool swappingBlocks;
	public Material fadingBlockMaterial;
	
	// constants
	const int numColumns = 7;
	
	// status vars
	Vector3 lastMouse = new Vector3(0,0,0);
	/// <summary>
	/// Screen pixels between two adjacent lanes, measured in Start and used to turn a mouse delta
	/// into lane widths.
	/// </summary>
	float columnWidthPixels = 1;
	/// <summary>
	/// Starts true so Update does nothing until startNewGameCo has finished building the board.
	/// </summary>
	bool gameOver = true;
	int level = 1;
	
	// wild blocks
	public int wildFrequency;
	/// <summary>
	/// spawnBlock decrements this and makes a block wild once it goes negative, then resets it to
	/// wildFrequency - 1. With wildFrequency 5 it starts at 4 and the fifth preview block spawned
	/// becomes wild.
	/// </summary>
	int wildCountdown;
	
	// score vars
	int score;
	int targetScore;
	/// <summary>
	/// Completed words, each worth 200 points; setGameOver uses it to split the total into base and
	/// bonus.
	/// </summary>
	int bonusCount;
	
	// disable input when UI occupies screen
	public bool inputDisabled = false;

	void Start ()
	{
		// Projects lanes 0 and 1 through the main camera; the difference in screen x is one lane
		// width in pixels.
		float x1 = Camera.main.WorldToScreenPoint (new Vector3 (getColumnPosition (1), 0, 0)).x;
		float x0 = Camera.main.WorldToScreenPoint (new Vector3 (getColumnPosition (0), 0, 0)).x;
		columnWidthPixels = x1 - x0;
		
		wildCountdown = wildFrequency - 1;
		
		// Columns are found by the names Column0 to Column6, so the scene must use those names at
		// start.
		for(int i = 0; i < columns.Length; i++)
			columns[i] = getColumnGo (i).GetComponent<Column>();
		
		// showMainMenu also sets gameOver and unpauses, so the game idles behind the menu.
		showMainMenu ();
		
		if (AMAZON)
		{
		}
		
		// Banners stay invisible until a pulse coroutine flashes them.
		levelUpBanner.alpha = 0;
		shapetrixBanner.alpha = 0;
	}

	/// <summary>
	/// The first press on a device (no tutorial key saved) only shows the tutorial and records the
	/// key; later presses start the game.
	/// </summary>
	public void startNewGame()
	{
		if(inputDisabled)
			return;
		
		if( !PlayerPrefs.HasKey("tutorial") )
		{
			showTutorial();
			PlayerPrefs.SetInt("tutorial", 1);
		}
		else
		{
			// StopCoroutine with a string only stops coroutines started with the string form,
			// which is why the matching StartCoroutine call also uses the name.
			StopCoroutine ("startNewGameCo");
			// Stops Update from spawning or reading input while the board is rebuilt.
			gameOver = true;
			StartCoroutine("startNewGameCo");
		}
	}

	IEnumerator startNewGameCo()
	{
		blockAudioMute = true;
	
		if(fallingBlock != null)
			Destroy (fallingBlock.gameObject);
		
		if(nextBlock != null)
			Destroy (nextBlock.gameObject);
		
		// remove all blocks
		for(int i = 0; i < columns.Length; i++)
			columns[i].clearBlocks();
		
		// Also destroys any Block still in the scene that the columns did not hold.
		Block[] blocks = (Block[]) FindObjectsOfType(typeof(Block));
		for(int i = 0; i < blocks.Length; i++)
			Destroy (blocks[i].gameObject);
		
		wildCountdown = wildFrequency - 1;

		// reset vars
		nextBlock = null;
		fallingBlock = null;
		draggedBlock = null;
		draggedColumn = null;
		// Restarting from the pause menu would otherwise leave time frozen and stall the
		// WaitForSeconds calls below.
		Time.timeScale = 1;
		setScore (0);
		// Zeroed before setLevel(1) so the first target becomes 300.
		targetScore = 0;
		setLevel(1);
		bonusCount = 0;

		// turn off menu panels
		hideMainMenu ();
		hidePauseMenu ();
		hideGameOver ();
		
		// clear letters from shapetrix word
		shapetrixWord.clearLetters();
		
		// Fast temporary speed for the opening drop; setFallSpeed after the wait restores the
		// level speed.
		Block.fallSpeed = 10;
		
		// Starting type is 0 to 13; the sequence below then visits all values 0 to 14.
		int blockTypeId = Random.Range (0, 14);
		
		// build 18 blocks for new game
		for(int i = 0; i < 18; i++)
		{
			int colId = i % numColumns;
			Vector3 spawnPosition = new Vector3(getColumnPosition (colId), 10, 0);
			GameObject go = (GameObject) Instantiate(blockPrefab, spawnPosition, Quaternion.Euler(90f, 180f, 0f));
			
			Block block = go.GetComponent<Block>();
			block.init (columns[colId]);
			block.startDropping();
			
			// get versitile sequence of block types
			blockTypeId-=8;

			// Subtracting 8 modulo 15 gives a sequence such as 3, 10, 2, 9, 1, 8, 0, 7, 14.
			// Neighbouring blocks in a row differ by 8 mod 15, and blocks placed in the same
			// column (seven apart) differ by 4 mod 15, so no two adjacent starting blocks share a
			// type.
			if (blockTypeId < 0)
				blockTypeId+=15;

			block.setBlockType (blockTypeId);
			// Staggers the drops so blocks land one after another.
			yield return new WaitForSeconds(.065f);
		}
		
		// nextBlock is null here, so this only creates the preview block; Update promotes it once
		// gameOver is cleared.
		spawnBlock();
		
		// wait for blocks to finish landing
		yield return new WaitForSeconds(2.5f);
		blockAudioMute = false;

		setFallSpeed ();

		gameOver = false;

		readyForNewBlock = true;
	}

	/// <summary>
	/// Fades from 1 toward 0 in 40 steps of 0.03 s, about 1.2 s in all, then forces 0; scaled time
	/// means it freezes while paused.
	/// </summary>
	IEnumerator pulseLevelUpBanner()
	{
		for(int i = 0; i < 40; i++)
		{
			levelUpBanner.alpha = 1 - (i/40f);
			yield return new WaitForSeconds(.03f);
		}

		levelUpBanner.alpha = 0;
	}

	IEnumerator pulseShapetrixBanner()
	{
		for(int i = 0; i < 40; i++)
		{
			shapetrixBanner.alpha = 1 - (i/40f);
			yield return new WaitForSeconds(.03f);
		}
		
		shapetrixBanner.alpha = 0;
	}

	void setLevel(int l)
	{
		level = l;
		levelLabel.text = l.ToString ();
		
		// targetScore is cumulative within a game (startNewGameCo resets it), so each level adds
		// 300 times the new level on top of the previous target. For example, starting from 0,
		// level 1 gives 300, level 2 gives 900 and level 3 gives 1800.
		targetScore += 300 * level;

		setFallSpeed ();
	}

	void setFallSpeed()
	{
		float speed = baseFallSpeed + levelSpeedIncrease * (level - 1);
		Block.fallSpeed = speed;
	}

	/// <summary>
	/// A single call raises at most one level; if the score also passes the next target, the level
	/// rises again on the following call. For example, going from 250 to 1000 at level 1 reaches
	/// level 2 with target 900.
	/// </summary>
	public void addScore(int points)
	{
		setScore (score+points);
		if (score >= targetScore) 
		{
			StartCoroutine (pulseLevelUpBanner ());
			setLevel (level+1);
		}
	}
	
	void setScore(int score)
	{
		this.score = score;
		// The n0 format adds group separators and drops decimals using the current culture.
		scoreLabel.text = string.Format("{0:n0}", score);
	}

	void hideMainMenu()
	{
		StartCoroutine (hideMainMenuCo ());
	}
	
	/// <summary>
	/// Fades the panel alpha from 1 to 0 over 11 steps of 0.03 s, then deactivates it.
	/// </summary>
	IEnumerator hideMainMenuCo()
	{
		// long way 'round to get the panel alpha for tweening
		UIPanelAlpha pa = mainMenuPanel.GetComponent<UIPanelAlpha>();
		int STEPS = 10;
		for(int i = 0; i <= STEPS; i++)
		{
			float t = i / (float)STEPS;
			pa.alpha = 1 - t;
			yield return new WaitForSeconds(.03f);
		}
		
		NGUITools.SetActive (mainMenuPanel, false);
	}

	public void showMainMenu()
	{
		if(inputDisabled)
			return;
			
		StartCoroutine (showMainMenuCo());
	}
	
	/// <summary>
	/// Alpha is reset first because hideMainMenuCo leaves it at 0. Waiting one frame with null
	/// still advances at a time scale of 0, so this also works when called from the pause menu.
	/// </summary>
	IEnumerator showMainMenuCo()
	{
		UIPanelAlpha pa = mainMenuPanel.GetComponent<UIPanelAlpha>();
		pa.alpha = 1;
		
		NGUITools.SetActive (mainMenuPanel, true);
		yield return null;
		
		hidePauseMenu ();
		hideGameOver ();
		unpause ();
		gameOver = true;
	}

	public void hidePauseMenu()
	{
		NGUITools.SetActive (pauseMenuPanel, false);	
		NGUITools.SetActive (pauseButton, true);
	}

	public void showPauseMenu()
	{
		if(inputDisabled)
			return;
		
		NGUITools.SetActive (pauseMenuPanel, true);	
		NGUITools.SetActive (pauseButton, false);
	}

	public void hideGameOver()
	{
		NGUITools.SetActive (gameOverPanel, false);	
	}

	public void showGameOver()
	{
		NGUITools.SetActive (gameOverPanel, true);	
	}

	/// <summary>
	/// Time.timeScale 0 halts physics time and every WaitForSeconds coroutine here, including the
	/// swap and banner animations.
	/// </summary>
	public void pause()
	{
		Time.timeScale = 0;
		showPauseMenu ();
	}

	public void unpause()
	{
		if(inputDisabled)
			return;
		
		Time.timeScale = 1;
		hidePauseMenu ();
	}
	
	/// <summary>
	/// Mouse flow: a press raycasts to pick a block or a column, holding drags it and triggers
	/// swaps at lane thresholds, and release snaps a dragged column into place and checks for
	/// matches.
	/// </summary>
	void Update ()
	{
		if (gameOver || inputDisabled)
			return;
		
		if(fallingBlock == null && readyForNewBlock)
		{
			spawnBlock();
			readyForNewBlock = false;
		}
		
		if(Input.GetMouseButtonDown(0))
		{
			if(!swappingBlocks)
			{
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				
				RaycastHit hitInfo;
				if(Physics.Raycast(ray, out hitInfo))
				{
					Block clickedBlock = hitInfo.collider.gameObject.GetComponent<Block>();
					if(clickedBlock != null)
					{
						if(fallingBlock == clickedBlock)
						{
							// Clicking the falling block speeds it up until the next setFallSpeed
							// call.
							Block.fallSpeed = 14;
						}
						else
						{
							
							draggedBlock = clickedBlock.gameObject;
							// A block's parent object carries the Column it sits in.
							draggedColumnId = clickedBlock.transform.parent.gameObject.GetComponent<Column>().columnId;				
							lastMouse = Input.mousePosition;

						}
					}

					// The same hit is also tested for a Column, so a press can start a column
					// drag.
					Column clickedColumn = hitInfo.collider.gameObject.GetComponent<Column>();
					if( clickedColumn != null) 
					{
						draggedColumn = clickedColumn.gameObject;
						draggedColumnId = clickedColumn.columnId;
						clickedColumn.onStartDrag();
						
						lastMouse = Input.mousePosition;

					}
				}
			}
		}
		else if(Input.GetMouseButton (0))
		{
			// look for swaps
			if(draggedColumn != null)
			{
				// Converts the mouse delta to lane widths; with 80 pixels per lane, a 40 pixel
				// move shifts the column by 0.5.
				float pixelDiff = Input.mousePosition.x - lastMouse.x;
				float swapDiff = pixelDiff / columnWidthPixels;
				float newX = draggedColumn.transform.position.x + swapDiff;

				// Clamped to lanes 0 to 6. lastMouse only advances when not clamped, so the
				// pointer must come back past the edge point before the column moves again.
				if(newX < 0)
					newX = 0;
				else if(newX > columns.Length-1)
					newX = columns.Length-1;
				else
					lastMouse = Input.mousePosition;

				// set x pos to smoothed mouse pos
				draggedColumn.transform.position = new Vector3(newX, 0, draggedColumn.transform.position.z);

				// check for column swap
				// dragging column
				if(draggedColumn.transform.position.x > getColumnPosition (draggedColumnId) + .55f)
				{
					if(draggedColumnId != numColumns-1)
					{
						// swap dragged column with right column
						swapColumns (draggedColumnId, draggedColumnId+1);
						draggedColumnId = draggedColumnId+1;
					}
				}
				else if(draggedColumn.transform.position.x < getColumnPosition (draggedColumnId) - .55f)
				{
					if(draggedColumnId != 0)
					{
						// swap dragged column with left column
						swapColumns (draggedColumnId, draggedColumnId-1);
						draggedColumnId = draggedColumnId-1;
					}
				}
			}
			// look for big block swaps
			else if(draggedBlock != null)
			{
				// Block drags compare the world mouse position with the lane centre and the
				// block's height. Horizontal tests win over vertical ones, and draggedBlock is
				// cleared after one attempt so each press swaps at most once.
				lastMouse = Input.mousePosition;
				
				float mouseX = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
				float mouseY = Camera.main.ScreenToWorldPoint(Input.mousePosition).y;

				if(mouseX > getColumnPosition (draggedColumnId) + .55f)
				{
					if(draggedColumnId != numColumns-1)
					{
						// swap block with right
						int row = draggedBlock.GetComponent<Block>().getStackHeight ();
						animateSwapBlocksHorizontal (draggedColumnId, row);
						draggedBlock = null;						
					}
				}
				else if(mouseX < getColumnPosition (draggedColumnId) - .55f)
				{
					if(draggedColumnId != 0)
					{
						// swap block with left
						int row = draggedBlock.GetComponent<Block>().getStackHeight ();
						// The swap methods exchange col with col + 1 (or row with row + 1), so a
						// left or downward swap passes the lower index.
						animateSwapBlocksHorizontal (draggedColumnId-1, row);
						draggedBlock = null;						

					}
				}
				else if(mouseY > draggedBlock.transform.position.y + .55f)
				{
					// swap blocks with above
					int row = draggedBlock.GetComponent<Block>().getStackHeight ();
					animateSwapBlocksVertical (draggedColumnId, row);
					draggedBlock = null;						
				}
				else if(mouseY < draggedBlock.transform.position.y - .55f)
				{
					// swap block with below
					int row = draggedBlock.GetComponent<Block>().getStackHeight ();
					animateSwapBlocksVertical (draggedColumnId, row-1);
					draggedBlock = null;						
				}
				
			}
		}
		else if(Input.GetMouseButtonUp (0))
		{
			// On release the column snaps to its lane centre; if no match clears, spawning may
			// resume.
			draggedBlock = null;
			// operation over, snap column to correct lane
			if (draggedColumn != null)
			{
				draggedColumn.transform.position = new Vector3(getColumnPosition (draggedColumnId), 0, 0);
				draggedColumn.GetComponent<Column>().onStopDrag ();
				draggedColumn = null;
				
				bool matched = makeGlobalMatches ();
				if (!matched)
					checkIfReadyForNewBlock();
			}
		}
	}
	
	/// <summary>
	/// Promotes the preview block to the falling block, then creates a new preview at height 10 in
	/// a random lane.
	/// </summary>
	void spawnBlock()
	{
		// activate next block
		if (nextBlock != null) 
		{
			setFallSpeed ();
			nextBlock.startDropping();
			fallingBlock = nextBlock;
			fallingBlock.gameObject.GetComponent<Collider>().enabled = true;
		}

		// create next block
		int colId = Random.Range (0, numColumns);
		Vector3 spawnPosition = new Vector3(getColumnPosition (colId), 10, 0);
		GameObject go = (GameObject) Instantiate(blockPrefab, spawnPosition, Quaternion.Euler(90f, 180f, 0f));

		nextBlock = go.GetComponent<Block>();
		nextBlock.init (columns[colId]);
		nextBlock.setRandomType();
		
		
		wildCountdown--;
		if(wildCountdown < 0) 
		{
			wildCountdown = wildFrequency-1;
			nextBlock.gameObject.AddComponent<WildBlock>();
		}
		
		// prevent clicking on next block without letting it drop first
		nextBlock.gameObject.GetComponent<Collider>().enabled = false;
	}

	/// <summary>
	/// Swaps the ids, the names (so getColumnGo keeps finding columns by lane) and the array
	/// entries. It then places the displaced column at lane c1; the dragged column stays under the
	/// mouse.
	/// </summary>
	void swapColumns(int c1, int c2)
	{
		columns[c1].columnId = c2;
		columns[c2].columnId = c1;
		
		columns[c1].gameObject.name = "Column"+c2;
		columns[c2].gameObject.name = "Column"+c1;
		
		Column temp = columns[c2];
		columns[c2] = columns[c1];
		columns[c1] = temp;
		
		GameObject go = getColumnGo (c1);
		go.transform.position = new Vector3(getColumnPosition(c1), 0, 0);
		
		// After the array swap, these reassign the falling and next blocks to whichever column now
		// occupies their lane, so they stay where they are.
		if(fallingBlock != null && fallingBlock.column == columns[c1])
			fallingBlock.setColumn(columns[c2]);
		else if(fallingBlock != null && fallingBlock.column == columns[c2])
			fallingBlock.setColumn(columns[c1]);
		
		if(nextBlock.column == columns[c1])
			nextBlock.setColumn(columns[c2]);
		else if(nextBlock.column == columns[c2])
			nextBlock.setColumn(columns[c1]);
		
		// If the column now under the falling block is already stacked above it, the block moves
		// to the other lane along with its original column instead of overlapping the stack.
		if(fallingBlock != null && fallingBlock.column == columns[c1] && columns[c1].getTopCoord() > fallingBlock.transform.position.y)
		{
			fallingBlock.column = columns[c2];
			Vector3 pos = fallingBlock.transform.position;
			pos.x = getColumnPosition(c2);
			fallingBlock.transform.position = pos;
		}
		else if(fallingBlock != null && fallingBlock.column == columns[c2] && columns[c2].getTopCoord() > fallingBlock.transform.position.y)
		{
			fallingBlock.column = columns[c1];
			Vector3 pos = fallingBlock.transform.position;
			pos.x = getColumnPosition(c1);
			fallingBlock.transform.position = pos;
		}
	}

	void animateSwapBlocksHorizontal(int col, int row)
	{
		if(swappingBlocks)
			return;

		swappingBlocks = true;
		StartCoroutine(animateSwapBlocksHorizontalCo(col, row));
	}
	
	/// <summary>
	/// Exits if either cell is empty. Otherwise clones without a Block component animate while the
	/// real blocks are hidden. The two clones use different z offsets so they pass each other at
	/// different depths, and Slerp gives a curved path over 16 frames each way.
	/// </summary>
	IEnumerator animateSwapBlocksHorizontalCo(int col, int row)
	{
		Block b1 = getBlockAt(col, row);
		Block b2 = getBlockAt(col+1, row);
		if(b1 == null || b2 == null)
		{
			swappingBlocks = false;
			yield break;
		}
		
		// build temp blocks
		GameObject temp1 = (GameObject) Instantiate(b1.gameObject);
		GameObject temp2 = (GameObject) Instantiate(b2.gameObject);
		Destroy (temp1.GetComponent<Block>());
		Destroy (temp2.GetComponent<Block>());
		temp1.transform.position = b1.transform.position;
		temp2.transform.position = b2.transform.position;
		
		temp1.GetComponent<Renderer>().material.ToString ();
		temp2.GetComponent<Renderer>().material.ToString ();
		
		b1.GetComponent<Renderer>().enabled = false;
		b2.GetComponent<Renderer>().enabled = false;
		
		int STEPS = 15;
		Vector3 p1Front = b1.transform.position;
		Vector3 p2Front = b2.transform.position;
		Vector3 p1Back = b1.transform.position;
		Vector3 p2Back = b2.transform.position;

		p1Front.z -= .2f;
		p2Front.z -= .2f;
		
		p1Back.z -= .1f;
		p2Back.z -= .1f;

		for(int i = 0; i <= STEPS; i ++)
		{
			float t = i / (float)STEPS;
			temp1.transform.position = Vector3.Slerp(p1Front, p2Front, t);
			temp2.transform.position = Vector3.Slerp(p2Back, p1Back, t);

			yield return null;
		}

		// Only the block types are exchanged; the real blocks keep their positions and are simply
		// redrawn with the new types.
		Block.BlockType tempBlockType = b1.blockType;
		b1.setBlockType (b2.blockType);
		b2.setBlockType(tempBlockType);
		
		// Checks for a run through either swapped cell. Without one, the animation plays in
		// reverse and the types are swapped back.
		bool swapBack = !testBlockMatchesHorizontal(col, row);

		if(swapBack)
		{
			// tween blocks back to original positions
			for(int i = 0; i <= STEPS; i ++)
			{
				float t = i / (float)STEPS;
				temp1.transform.position = Vector3.Slerp(p2Front, p1Front, t);
				temp2.transform.position = Vector3.Slerp(p1Back, p2Back, t);
				yield return null;
			}
			
			// swap backing data
			tempBlockType = b1.blockType;
			b1.setBlockType (b2.blockType);
			b2.setBlockType(tempBlockType);
		}
		else
		{
			makeGlobalMatches();
		}

		// Clones are removed and the real blocks shown again on both outcomes before the guard is
		// released.
		Destroy (temp1);
		Destroy (temp2);
		b1.GetComponent<Renderer>().enabled = true;
		b2.GetComponent<Renderer>().enabled = true;
		
		swappingBlocks = false;
	}

	void animateSwapBlocksVertical(int col, int row)
	{
		if(swappingBlocks)
			return;
		
		swappingBlocks = true;
		StartCoroutine(animateSwapBlocksVerticalCo(col, row));
	}
	
	/// <summary>
	/// Same sequence as the horizontal version, swapping row and row + 1 in one column.
	/// </summary>
	IEnumerator animateSwapBlocksVerticalCo(int col, int row)
	{
		Block b1 = getBlockAt(col, row);
		Block b2 = getBlockAt(col, row+1);
		if(b1 == null || b2 == null)
		{
			swappingBlocks = false;
			yield break;
		}

		// build temp blocks
		GameObject temp1 = (GameObject) Instantiate(b1.gameObject);
		GameObject temp2 = (GameObject) Instantiate(b2.gameObject);
		Destroy (temp1.GetComponent<Block>());
		Destroy (temp2.GetComponent<Block>());
		temp1.transform.position = b1.transform.position;
		temp2.transform.position = b2.transform.position;
		temp1.GetComponent<Renderer>().material.ToString ();
		temp2.GetComponent<Renderer>().material.ToString ();

		b1.GetComponent<Renderer>().enabled = false;
		b2.GetComponent<Renderer>().enabled = false;
		
		int STEPS = 15;
		Vector3 p1Front = b1.transform.position;
		Vector3 p2Front = b2.transform.position;
		Vector3 p1Back = b1.transform.position;
		Vector3 p2Back = b2.transform.position;

		p1Front.z -= .2f;
		p2Front.z -= .2f;
		
		p1Back.z -= .1f;
		p2Back.z -= .1f;

		for(int i = 0; i <= STEPS; i ++)
		{
			float t = i / (float)STEPS;
			temp1.transform.position = Vector3.Slerp(p1Front, p2Front, t);
			temp2.transform.position = Vector3.Slerp(p2Back, p1Back, t);
			yield return null;
		}

		Block.BlockType tempBlockType = b1.blockType;
		b1.setBlockType (b2.blockType);
		b2.setBlockType (tempBlockType);

		bool swapBack = !testBlockMatchesVertical(col, row);
		
		if(swapBack)
		{
			// swap back
			for(int i = 0; i <= STEPS; i ++)
			{
				float t = i / (float)STEPS;
				temp1.transform.position = Vector3.Slerp(p2Front, p1Front, t);
				temp2.transform.position = Vector3.Slerp(p1Back, p2Back, t);
				yield return null;
			}
			
			// swap backing data
			tempBlockType = b1.blockType;
			b1.setBlockType (b2.blockType);
			b2.setBlockType(tempBlockType);
		}
		else
		{
			makeGlobalMatches();
		}

		Destroy (temp1);
		Destroy (temp2);
		b1.GetComponent<Renderer>().enabled = true;
		b2.GetComponent<Renderer>().enabled = true;
		
		swappingBlocks = false;
	}

	GameObject getColumnGo(int columnId)
	{
		// Depends on the names that swapColumns keeps in step with lane order.
		return GameObject.Find ("Column"+columnId);
	}

	public void setGameOver()
	{
		gameOver = true;
		showGameOver();
		// Splits the total assuming 200 per completed word; for example, a score of 2500 with 3
		// bonuses shows 1900, 600 and 2500.
		GameObject.Find ("FinalScore").GetComponent<UILabel>().text = string.Format("{0:n0}", score - (bonusCount*200));
		GameObject.Find ("FinalBonus").GetComponent<UILabel>().text = string.Format("{0:n0}", (bonusCount*200));
		GameObject.Find ("FinalTotalScore").GetComponent<UILabel>().text = string.Format("{0:n0}", score);
		GameObject.Find ("FinalLevel").GetComponent<UILabel>().text = level.ToString ();

		if (AMAZON)
		{
			// submit score to gamecircle
			string leaderboardId = "points";
			GameCircle.submitScore(leaderboardId, score);
		}
	}

	float getColumnPosition(int columnId)
	{
		// Lane x in world space; lane 0 is at 0.
		return Block.BLOCK_SIZE * columnId;
	}

	/// <summary>
	/// Checks both swapped cells for a horizontal or vertical run of at least three.
	/// </summary>
	bool testBlockMatchesHorizontal(int col, int row)
	{
		if(getContiguousHorizontalBlocks(col, row).Count >= 3)
			return true;
		
		if(getContiguousHorizontalBlocks(col+1, row).Count >= 3)
			return true;
		
		if(getContiguousVerticalBlocks(col, row).Count >= 3)
			return true;
		
		if(getContiguousVerticalBlocks(col+1, row).Count >= 3)
			return true;
		
		return false;
	}
	
	bool testBlockMatchesVertical(int col, int row)
	{
		if(getContiguousHorizontalBlocks(col, row).Count >= 3)
			return true;
		
		if(getContiguousHorizontalBlocks(col, row+1).Count >= 3)
			return true;
		
		if(getContiguousVerticalBlocks(col, row).Count >= 3)
			return true;
		
		if(getContiguousVerticalBlocks(col, row+1).Count >= 3)
			return true;
		
		return false;
	}
	
	/// <summary>
	/// Scans every occupied cell and collects each run of three or more, dropping duplicates where
	/// runs cross. All collected blocks are destroyed together so L and T shapes clear at once.
	/// Returns whether anything was destroyed.
	/// </summary>
	bool makeGlobalMatches()
	{
		List<Block> destroyList = new List<Block>();
		
		for(int i = 0; i < columns.Length; i++)
		{
			Column col = columns[i];
			for(int j = 0; j < col.getStackHeight(); j++)
			{
				List<Block> contiguousBlocks = getContiguousHorizontalBlocks(i, j);
				if(contiguousBlocks.Count >= 3)
				{
					foreach(Block block in contiguousBlocks)
					{
						if(!destroyList.Contains(block))
							destroyList.Add(block);
					}
				}
				
				contiguousBlocks = getContiguousVerticalBlocks(i, j);
				if(contiguousBlocks.Count >= 3)
				{
					foreach(Block block in contiguousBlocks)
					{
						if(!destroyList.Contains(block))
							destroyList.Add(block);
					}
				}
			}
		}

		if(destroyList.Count > 0)
		{
			foreach(Block block in destroyList)
			{
				block.destroyBlock(true);
			}
			return true;
		}
		else
			return false;
	}
	
	/// <summary>
	/// Counts the start block, then walks left and right while the type matches; getBlockAt returns
	/// null past lanes 0 and 6, which ends the walk. For types A A B A in lanes 0 to 3, starting at
	/// lane 1 gives 2.
	/// </summary>
	List<Block> getContiguousHorizontalBlocks(int col, int row)
	{
		List<Block> blocks = new List<Block>();
		
		Block origBlock = getBlockAt(col, row);
		if(origBlock == null)
			return blocks;
		
		blocks.Add (origBlock);
		
		// look to left
		int tempCol = col-1;
		Block tempBlock = getBlockAt(tempCol, row);
		while(tempBlock != null && tempBlock.blockType == origBlock.blockType)
		{
			blocks.Add (tempBlock);
			tempCol--;
			tempBlock = getBlockAt(tempCol, row);
		}
		
		// look to right
		tempCol = col+1;
		tempBlock = getBlockAt(tempCol, row);
		while(tempBlock != null && tempBlock.blockType == origBlock.blockType)
		{
			blocks.Add (tempBlock);
			tempCol++;
			tempBlock = getBlockAt(tempCol, row);
		}
		
		return blocks;
	}
	
	/// <summary>
	/// Same walk as the horizontal search, downward then upward within one column, stopping at the
	/// first missing or different block.
	/// </summary>
	List<Block> getContiguousVerticalBlocks(int col, int row)
	{
		List<Block> blocks = new List<Block>();
		
		Block origBlock = getBlockAt(col, row);
		if(origBlock == null)
			return blocks;
		
		blocks.Add (origBlock);
		
		// look below
		int tempRow = row-1;
		Block tempBlock = getBlockAt (col, tempRow);
		while(tempBlock != null && tempBlock.blockType == origBlock.blockType)
		{
			blocks.Add (tempBlock);
			tempRow--;
			tempBlock = getBlockAt (col, tempRow);
		}
		
		// look above
		tempRow = row+1;
		tempBlock = getBlockAt (col, tempRow);
		while(tempBlock != null && tempBlock.blockType == origBlock.blockType)
		{
			blocks.Add (tempBlock);
			tempRow++;
			tempBlock = getBlockAt(col, tempRow);
		}
		
		return blocks;
	}
	
	/// <summary>
	/// Bounds-checks only the lane; the row lookup is left to Column.getBlockAt.
	/// </summary>
	Block getBlockAt(int col, int row)
	{
		if(col < 0 || col > numColumns-1)
			return null;
		
		return columns[col].getBlockAt (row);
	}

	/// <summary>
	/// True only when every column reports all its blocks supported, so the next spawn waits until
	/// stacks settle after clears.
	/// </summary>
	bool allBlocksSupported()
	{
		for(int i = 0; i < columns.Length; i++)
		{
			if(!columns[i].allBlocksSupported())
				return false;
		}
		
		return true;
	}

	/// <summary>
	/// Only the player's block clears fallingBlock; other blocks that land still trigger match
	/// checks. A wild block stops cycling and clears every block of the type it landed as.
	/// </summary>
	public void onBlockLand(Block block)
	{
		if(block == fallingBlock)
		{
			fallingBlock = null;
			
			// see if wild block is landing
			WildBlock wb = block.gameObject.GetComponent<WildBlock>();
			if(wb != null)
			{
				wb.StopCycling();
				destroyBlocksOfType(block.blockType);
			}
		}
		
		makeGlobalMatches();
		
		checkIfReadyForNewBlock();
	}
	
	public void checkIfReadyForNewBlock()
	{
		if(fallingBlock == null && allBlocksSupported())
			readyForNewBlock = true;
	}
	
	void destroyBlocksOfType(Block.BlockType blockType)
	{
		for(int i = 0; i < columns.Length; i++)
		{
			columns[i].destroyBlocksOfType(blockType);
		}
	}

	/// <summary>
	/// The 200 points may also raise the level through addScore.
	/// </summary>
	public void onShapetrixWordComplete()
	{
		addScore(200);

		playShapetrixCompleteSound();
		
		bonusCount++;
		StartCoroutine(shapetrixCelebrationCo());
		StartCoroutine(pulseShapetrixBanner());
	}

	/// <summary>
	/// Snapshots rows 0 to 9 bottom-up and left to right before destroying anything, then removes
	/// one block every 0.04 s with sound muted.
	/// </summary>
	IEnumerator shapetrixCelebrationCo()
	{
		List<Block> blocks = new List<Block>();
		for(int j = 0; j < 10; j++) // bottom-up
		{
			for(int i = 0; i < columns.Length; i++) // left-right
			{
				Block b = columns[i].getBlockAt (j);
				if(b != null)
					blocks.Add (b);
			}
		}
		
		blockAudioMute = true;

		foreach(Block block in blocks)
		{
			block.destroyBlock(false);
			yield return new WaitForSeconds(.04f);
		}
		
		blockAudioMute = false;
	}

	public void openShapetrixUrl()
	{
		// Each link and leaderboard action does nothing while input is blocked.
		if(inputDisabled)
			return;
		Application.OpenURL("http://www.blockgame-studio.example");
	}

	public void openFacebookUrl()
	{
		if(inputDisabled)
			return;
		Application.OpenURL("http://www.facebook.com/pages/Blockgame-Studio/000000000000000");
	}

	public void openTwitterUrl()
	{
		if(inputDisabled)
			return;
		Application.OpenURL("https://twitter.com/blockgamestudio");
	}
	
	public void showLeaderboard()
	{
		if(inputDisabled)
			return;
		
		if (AMAZON)
		{
			GameCircle.showLeaderboardsOverlay();
		}
	}

	/// <summary>
	/// Input stays blocked until enableInput is called.
	/// </summary>
	public void showTutorial()
	{
		if(inputDisabled)
			return;
		
		disableInput();
			
		Instantiate(tutorialPrefab);
	}

	/// <summary>
	/// The blocker object is shown and the flag set; Update and the menu actions check the flag.
	/// </summary>
	public void disableInput()
	{
		NGUITools.SetActive (nguiUiBlocker, true);
		inputDisabled = true;
	}

	public void enableInput()
	{
		inputDisabled = false;
		NGUITools.SetActive (nguiUiBlocker, false);
	}
	
	/// <summary>
	/// Particles always spawn; only the sound respects blockAudioMute.
	/// </summary>
	public void onLetterMatch(Vector3 p)
	{
		Instantiate(particles20, p, Quaternion.identity);
		
		if(blockAudioMute)
		   return;
		
		letterMatchAudio.Play ();
	}
	
	public void onShapeMatch(Vector3 p)
	{
		Instantiate(particles10, p, Quaternion.identity);

		if(blockAudioMute)
			return;
		
		shapeMatchAudio.Play ();
	}
	
	/// <summary>
	/// Plays even while blockAudioMute is set.
	/// </summary>
	public void playShapetrixCompleteSound()
	{
		shapetrixCompleteAudio.Play ();
	}
	
	public void playBlockLandSound()
	{
		if(blockAudioMute)
			return;

		blockLandAudio.Play ();
	}
}
