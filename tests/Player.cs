// Plays the game through the start's commands, as a player types them, and reads what the screen shows.
using System.Linq;
using UnityEngine;
using Xunit;

// The engine is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Player {
  public readonly Game game = new Game();

  public GameController controller { get { return game.controller; } }

  public string Do(params string[] commands) {
    string screen = null;
    foreach (string command in commands) screen = game.Run(command);
    return screen;
  }

  public Block first;

  // Through the tutorial (the first Play) into a running game: the first block falls into lane 6 as a
  // circle, the next waits on deck.
  public Player Started() {
    Do("press play", "click 3 5", "click 3 5", "click 3 5", "wait 3");
    first = Place(6, Block.BlockType.circle);
    Do("wait 1");
    return this;
  }

  public Column Lane(int lane) {
    return GameObject.Find("Column" + lane).GetComponent<Column>();
  }

  public Block At(int lane, int row) {
    return Lane(lane).getBlockAt(row);
  }

  public int[] Heights() {
    return Enumerable.Range(0, 7).Select(lane => Lane(lane).getStackHeight()).ToArray();
  }

  // Gives every resting block a type so that no two neighbours match: (2 x lane + 7 x row) mod 15.
  public Player Board() {
    for (int lane = 0; lane < 7; lane++)
      for (int row = 0; row < Lane(lane).getStackHeight(); row++) At(lane, row).setBlockType((2 * lane + 7 * row) % 15);
    return this;
  }

  public void Set(int lane, int row, Block.BlockType type) {
    At(lane, row).setBlockType(type);
  }

  // Places the block on deck in the lane with the type, as spawnBlock does.
  public Block Place(int lane, Block.BlockType type) {
    Block block = controller.nextBlock;
    block.init(Lane(lane));
    block.transform.position = new Vector3(lane, 10, 0);
    block.setBlockType(type);
    return block;
  }

  public Block Land(Block block) {
    for (int i = 0; i < 900 && block.transform.parent == null; i++) game.Wait(0);
    return block;
  }

  // Places the block on deck, then waits until it has landed.
  public Block Drop(int lane, Block.BlockType type) {
    return Land(Place(lane, type));
  }

  public int Count(System.Type type) {
    return UnityEngine.Object.FindObjectsOfType(type).Length;
  }
}
