/*
 * A falling game block whose type selects a fifteenth-wide slice of its material's texture. Each
 * frame, Update moves it down at the shared fallSpeed until it reaches its column's top
 * coordinate. On its first landing it joins the column's stack and is reparented to the column,
 * and every landing is reported to the GameController. The block stays still while onDeck, until
 * startDropping is called, and while sleeping; wakeUp clears sleeping and isSupported after half a
 * second so it can fall again.
 */
using UnityEngine;
using System.Collections;

public class Block : MonoBehaviour {

  public const float BLOCK_SIZE = 1.0f;
  /// <summary>
  /// Static, so one value sets the fall rate of every block.
  /// </summary>
  public static float fallSpeed;

  public BlockType blockType;
  public Column column;
  public bool isSupported; // false: mid-fall.  true: on stack or on floor
  public bool sleeping; // true: don't update this block.  false: do update it.
  private bool isFalling = true;
  /// <summary>
  /// Blocks start on deck and ignore Update until startDropping is called.
  /// </summary>
  private bool onDeck = true;
  private bool wakingUp;

  public enum BlockType {
    LetterS, LetterH, LetterA, LetterP, LetterE, 
    LetterT, LetterR, LetterI, LetterX, 
    tri, pent, hex, diamond, square, circle
  };

  public void init(Column col) {
    column = col;
    isSupported = false;
  }

  public void startDropping() {
    onDeck = false;
  }

  public void wakeUp() {
    // Repeated calls during the half-second delay start no second coroutine.
    if (wakingUp) {
      return;
    }
    wakingUp = true;
    StartCoroutine(wakeUpCo());
  }

  private IEnumerator wakeUpCo() {
    yield return new WaitForSeconds(0.5f);
    sleeping = false;
    isSupported = false;
    wakingUp = false;
  }

  public int getStackHeight() {
    return getColumn().getStackHeightOf(this);
  }

  public Column getColumn() {
    // Reads the Column of the parent transform rather than the column field, so it only matches
    // once Update has reparented the block.
    return transform.parent.GetComponent<Column>();
  }

  public void setColumn(Column column) {
    this.column = column;
  }

  public void setRandomType() {
    System.Array blockTypeValues = System.Enum.GetValues(typeof(BlockType));
    // The integer Range excludes its upper bound, so every type can be picked.
    int randBlockType = Random.Range(0, blockTypeValues.Length);
    setBlockType((BlockType)blockTypeValues.GetValue(randBlockType));
  }

  public void setBlockType(int index) {
    System.Array blockTypeValues = System.Enum.GetValues(typeof(BlockType));
    setBlockType((BlockType)blockTypeValues.GetValue(index));
  }

  public void setBlockType(BlockType type) {
    System.Array blockTypeValues = System.Enum.GetValues(typeof(BlockType));
    int index = 0;
    for (index = 0; index < blockTypeValues.Length; index++) {
      if (type == (BlockType)blockTypeValues.GetValue(index)) {
        break;
      }
    }
    blockType = type;
    // There are fifteen enum values, so each takes 1/15 of the texture width; LetterX, at index 8,
    // gets an offset of 8/15, about 0.533.
    Vector2 texOffset = new Vector2(index * (1.0f / 15), 0.0f);
    renderer.material.mainTextureOffset = texOffset;
  }

  public void cycleBlockType() {
    System.Array blockTypeValues = System.Enum.GetValues(typeof(BlockType));
    int index = 0;
    for (index = 0; index < blockTypeValues.Length; index++) {
      if (blockType == (BlockType)blockTypeValues.GetValue(index)) {
        break;
      }
    }
    // Wraps from circle, the last value at index 14, back to LetterS at index 0.
    index++;
    if (index >= blockTypeValues.Length) {
      index = 0;
    }
    blockType = (BlockType)blockTypeValues.GetValue(index);
    Vector2 texOffset = new Vector2(index * (1.0f / 15), 0.0f);
    renderer.material.mainTextureOffset = texOffset;
  }

  public void destroyBlock(bool wakeOthers) {
    // If this block is not in the stack, the height is -1 and Column.destroyBlock finds nothing to
    // remove.
    column.destroyBlock(column.getStackHeightOf(this), wakeOthers);
  }

	public void Update () {
    if (sleeping || onDeck) {
      return;
    }

    // col_height = height of column * BLOCK_SIZE
    // landing_height = max(col_height, floor)
    float newY = transform.position.y;
    newY -= fallSpeed * Time.deltaTime;
    bool isAtFloor = false;
    float topCoord = column.getTopCoord();
    // A block whose next step would pass the top of the stack snaps onto it instead.
    if (newY <= topCoord) {
      newY = topCoord;
      isAtFloor = true;
    }
    Vector3 pos = transform.position;
    pos.y = newY;
    transform.position = pos;

    // While blocks are being swapped, landing is held back and the block stays clamped at the top
    // until the swap ends.
    if (isAtFloor && !column.gameController.swappingBlocks) {
      isSupported = true; // isSupported => isAtFloor
      sleeping = true;
      if (isFalling) {
        isFalling = false;
        // this check prevents blocks from the bottom stack
        // from being added to the next column
        column.addBlock(this);
        transform.parent = column.gameObject.transform;
        transform.position = new Vector3(column.gameObject.transform.position.x, transform.position.y, 0);
      }
      GameController gameController = (GameController)FindObjectOfType(typeof(GameController));
      gameController.onBlockLand(this);
    }
	}

  public bool isLetter() {
    // The six shape types are not letters; the nine letter types are.
    if (blockType == BlockType.circle) return false;
    if (blockType == BlockType.diamond) return false;
    if (blockType == BlockType.hex) return false;
    if (blockType == BlockType.pent) return false;
    if (blockType == BlockType.square) return false;
    if (blockType == BlockType.tri) return false;
    return true;
  }
  
}
