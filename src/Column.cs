/*
 * Holds one column's landed blocks in a bottom-to-top list, so a block's index is its stack
 * height. Landing blocks arrive through addBlock, which removes a top run of two or three matching
 * types and ends the game when more than ten blocks remain under a non-wild top. Removed blocks
 * fade out, pass letters to the word, add score, and can wake the remaining blocks so they fall
 * again.
 */
using UnityEngine;
using System.Collections.Generic;

public class Column : MonoBehaviour {

  public int columnId;
  public Material handleOnMaterial;
  public Material handleOffMaterial;
  public ShapetrixWord shapetrixWord;
  public GameController gameController;
  private GameObject handle;
  private List<Block> blocks = new List<Block>();

	public void Start () {
    // The handle is the first child, so Start must run before onStartDrag or onStopDrag use it.
    handle = transform.GetChild(0).gameObject;
  }

  public void addBlock(Block block) {
    blocks.Add(block);
    int blockIndex = blocks.Count-1;
    if (blocks.Count > 1) {
      if (blocks[blockIndex].blockType == blocks[blockIndex-1].blockType) {
        bool triple = false;
        if (blocks.Count > 2) {
          if (blocks[blockIndex].blockType == blocks[blockIndex-2].blockType) {
            triple = true;
          }
        }
        // Removing the highest index first keeps the lower indices valid for the calls that
        // follow.
        destroyBlock(blockIndex, false);
        destroyBlock(blockIndex-1, false);
        if (triple) {
          destroyBlock(blockIndex-2, false);
        }
      } else {
        gameController.playBlockLandSound();
      }
    }
    // With ten blocks stacked, a non-matching eleventh brings the count to 11 and ends the game,
    // unless the top block carries a WildBlock.
    if (blocks.Count > 10) { // game over
      if (blocks[blocks.Count-1].GetComponent<WildBlock>() == null) {
        gameController.setGameOver();
      }
    }
  }

  public int getStackHeightOf(Block block) {
    for (int i = 0; i < blocks.Count; i++) {
      if (blocks[i] == block) {
        return i;
      }
    }
    return -1;
  }

  public int getStackHeight() {
    return blocks.Count;
  }

  public Block getBlockAt(int height) {
    if (height >= 0 && height < blocks.Count) {
      return blocks[height];
    } else {
      return null;
    }
  }

  public void setBlock(int height, Block block) {
    blocks[height] = block;
  }

  public float getTopCoord() {
    int levels = 0;
    // Counts supported blocks from the bottom up to the first unsupported one; three supported
    // blocks beneath a falling block give 3.0.
    for (levels = 0; levels < blocks.Count; levels++) {
      if (!blocks[levels].isSupported) {
        break;
      }
    }
    return levels * Block.BLOCK_SIZE;
  }

  public bool allBlocksSupported() {
    for (int i = 0; i < blocks.Count; i++) {
      if (!blocks[i].isSupported) {
        return false;
      }
    }
    return true;
  }

  public void destroyBlock(int height, bool wakeOthers) {
    Block block = getBlockAt(height);
    if (block != null) {
      block.gameObject.AddComponent<FadeAndDestroy>();
      blocks.RemoveAt(height);
      if (block.isLetter()) {
        shapetrixWord.setLetter(block.blockType);
        // Letters score 20 and shapes score 10.
        gameController.addScore(20);
        gameController.onLetterMatch(block.transform.position);
      } else {
        gameController.addScore(10);
        gameController.onShapeMatch(block.transform.position);
      }
      if (wakeOthers) {
        foreach (Block aBlock in blocks) {
          aBlock.wakeUp();
        }
      }
    }
  }

  public void destroyBlocksOfType(Block.BlockType blockType) {
    // The matches are collected first because each destroyBlock removes from the list, which would
    // shift indices in the middle of the loop.
    List<Block> blocksToDestroy = new List<Block>();
    for (int i = 0; i < blocks.Count; i++) {
      if (blocks[i].blockType == blockType) {
        blocksToDestroy.Add(blocks[i]);
      }
    }
    for (int i = 0; i < blocksToDestroy.Count; i++) {
      blocksToDestroy[i].destroyBlock(true);
    }
  }

  public void clearBlocks() {
    for (int i = 0; i < blocks.Count; i++) {
      Destroy(blocks[i].gameObject);
    }
    blocks.Clear();
  }

  public void onStartDrag() {
    handle.renderer.material = handleOnMaterial;
    transform.Translate(0, 0, -0.1f, Space.Self);
  }
  public void onStopDrag() {
    handle.renderer.material = handleOffMaterial;
  }
}
