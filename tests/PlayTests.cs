/*
 * Plays a running game on the Board() layout and checks landing, matching, dragging, falling, wild
 * blocks, the word bonus and levels. It reads the Column and Block objects, the score label, the
 * screen text and the log. Types() lists a lane from row 0 upward, so its arrays read like the
 * table's columns. Place() and Land() split a drop so that a test can act while the block is still
 * falling.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;
using static Block.BlockType;

// The board after Board(), bottom row first:
//   lane:  0       1    2    3       4    5     6
//   row 0: S       A    E    R       X    pent  diamond
//   row 1: I       tri  hex  square  S    A     E
//   row 2: circle  H    P    T
public class PlayTests {

  static Block.BlockType[] Types(Player player, int lane) {
    // Stops at the lane's stack height, so an empty lane gives an empty array.
    return Enumerable.Range(0, player.Lane(lane).getStackHeight()).Select(row => player.At(lane, row).blockType).ToArray();
  }

  [Fact]
  public void ALandingBlockStacksAndClearsTwoOrThreeAlike() {
    Player player = new Player().Started().Board();
    player.Drop(4, LetterH);
    // The H lands on X, S without a match, so lane 4 grows to three blocks.
    Assert.Equal(new[] { LetterX, LetterS, LetterH }, Types(player, 4));
    Assert.Equal(new[] { "sound BlockLand", "sound BlockLand" }, Engine.log);
    Block next = player.Place(4, LetterH);
    Assert.Contains("\nfalling ", player.Do("wait 0"));

    // H landing on H clears the pair, leaving X, S and scoring 40.
    player.Land(next);
    Assert.Equal(new[] { LetterX, LetterS }, Types(player, 4));
    Assert.Equal("40", player.controller.scoreLabel.text);

    // Lane 5 becomes pent, pent, and a third pent landing clears the whole lane, which raises the
    // score from 40 to 70.
    player.Set(5, 1, pent);
    player.Drop(5, pent);
    Assert.Empty(Types(player, 5));
    Assert.Equal("70", player.controller.scoreLabel.text);
  }

  [Fact]
  public void ClickingTheFallingBlockSpeedsItUpUntilTheNextBlockFalls() {
    Player player = new Player().Started().Board();
    Vector3 at = player.first.transform.position;
    // Clicking the falling block's own position raises the shared Block.fallSpeed to 14. Within a
    // second it lands, the speed is back to 2, and the next block has fallen below its start at y
    // 10.
    player.Do(string.Format(CultureInfo.InvariantCulture, "click {0} {1}", at.x, at.y));
    Assert.Equal(14, Block.fallSpeed);
    Block next = player.controller.nextBlock;
    player.Do("wait 1");
    Assert.NotNull(player.first.transform.parent);
    Assert.Equal(2, Block.fallSpeed);
    Assert.True(next.transform.position.y < 10);
  }

  [Fact]
  public void DraggingAColumnByItsHandleSwapsLanesAndClearsRunsOnRelease() {
    Player player = new Player().Started().Board();
    // Triangles on row 0 of lanes 3, 4 and 6 form a run of three once lane 6 moves into lane 5.
    // The press at y -1 hits the column's handle below row 0.
    player.Set(3, 0, tri);
    player.Set(4, 0, tri);
    player.Set(6, 0, tri);
    Column dragged = player.Lane(6), other = player.Lane(5);
    Assert.Contains("lane 6 (handle lit)", player.Do("down 6 -1"));

    // The Column objects trade places during the drag, and the falling first block is handed to
    // the column now at x 6.
    player.Do("drag 5 -1");
    Assert.Same(dragged, player.Lane(5));
    Assert.Same(other, player.Lane(6));
    Assert.Equal(6, other.transform.position.x);
    Assert.Same(other, player.first.column);
    Assert.Equal(6, player.first.transform.position.x);

    // Held so that the first block lands after the run's blocks above wake and before they settle.
    player.Do("wait 2.8");
    // Release sets the dragged column down at x 5, z 0. Lanes 3, 4 and 5 each lose their row-0
    // triangle, which scores 30.
    Assert.DoesNotContain("handle lit", player.Do("up"));
    Assert.Equal(5, dragged.transform.position.x);
    Assert.Equal(0, dragged.transform.position.z);
    Assert.Equal(new[] { 3, 3, 3, 2, 1, 1, 2 }, player.Heights());
    Assert.Equal("30", player.controller.scoreLabel.text);

    // While no block falls, a column dragged across a lane swaps once and stays there.
    Assert.DoesNotContain("\nfalling ", player.Do("wait 0.8"));
    Column left = player.Lane(1);
    // The press, a drag one lane right, a short wait and the release swap lanes 1 and 2 once.
    player.Do("down 1 -1", "drag 2 -1", "wait 0.1", "up");
    Assert.Same(left, player.Lane(2));
    Assert.Equal(2, left.transform.position.x);
    Assert.DoesNotContain(Engine.log, line => line.StartsWith("error"));
  }

  [Fact]
  public void DraggingABlockSwapsItKeepingOnlySwapsThatMakeARun() {
    Player player = new Player().Started().Board();
    // Swapping lane 5's row-0 pent with lane 4's X makes no run. The pent shows in lane 4 after
    // 0.6 seconds, and the X is back by 1.2.
    player.Do("down 5 0", "drag 4 0", "up", "wait 0.6");
    Assert.Equal(pent, player.At(4, 0).blockType);
    player.Do("wait 0.6");
    Assert.Equal(LetterX, player.At(4, 0).blockType);

    // A press and release without a drag leaves nothing to swap on the next press.
    player.Do("click 1 0", "down 4 8", "drag 6 8", "up", "wait 0.6");
    // A stays at (1, 0) because the click selected nothing for the later drag to swap.
    Assert.Equal(LetterA, player.At(1, 0).blockType);

    // With triangles at (0, 0) and (1, 0), moving lane 2's row-1 triangle down to row 0 makes a
    // run. The swap is kept and the run clears, leaving E, P in lane 2 and scoring 30.
    player.Set(0, 0, tri);
    player.Set(1, 0, tri);
    player.Set(2, 1, tri);
    player.Do("down 2 1", "drag 2 0", "up", "wait 0.6");
    Assert.Equal(new[] { LetterE, LetterP }, Types(player, 2));
    Assert.Equal("30", player.controller.scoreLabel.text);
  }

  [Fact]
  public void RunsAcrossAndUpClearOnceScoreLightLettersAndLetTheBlocksAboveFall() {
    Player player = new Player().Started().Board();
    // Together with the S already at (0, 0), this makes three S up lane 0 and three across row 0,
    // and three triangles fill lanes 3 to 5 on row 0.
    foreach (int[] at in new[] { new[] { 0, 1 }, new[] { 0, 2 }, new[] { 1, 0 }, new[] { 2, 0 } }) player.Set(at[0], at[1], LetterS);
    foreach (int lane in new[] { 3, 4, 5 }) player.Set(lane, 0, tri);
    // This block rests on a cleared S at (1, 0), so it must come down one row.
    Block above = player.At(1, 1);
    // Landing the first block triggers the check. Five S blocks, with the shared corner counted
    // once, plus three triangles make eight fading blocks and 130 points, and S lights the word's
    // first letter.
    player.Land(player.first);
    Assert.Equal("130", player.controller.scoreLabel.text);
    Assert.Equal("s", player.controller.shapetrixWord.letterSprites[0].spriteName);
    Assert.Equal(new[] { "sound BlockLand", "sound LetterMatch", "sound ShapeMatch" }, Engine.log.Distinct());
    Assert.Equal(8, player.Count(typeof(FadeAndDestroy)));
    Assert.Equal(8, player.Count(typeof(TimeDestroy)));

    // The fades are gone by 0.4 seconds while the block above still waits at y 1. By 1.2 seconds
    // it has fallen to y 0 and the timed destroys are done.
    player.Do("wait 0.4");
    Assert.Equal(0, player.Count(typeof(FadeAndDestroy)));
    Assert.Equal(1, above.transform.position.y);
    player.Do("wait 0.8");
    Assert.Equal(0, above.transform.position.y);
    Assert.Equal(0, player.Count(typeof(TimeDestroy)));
  }

  [Fact]
  public void EveryTenthBlockIsWildAndClearsItsTypeWithoutEndingTheGameOnAFullColumn() {
    Player player = new Player().Started().Board();
    // Seven non-matching drops raise lane 0 from three blocks to ten. With the first block in
    // Started(), these are blocks two to eight.
    for (int i = 0; i < 7; i++) player.Drop(0, i % 2 == 0 ? tri : pent);
    Block ninth = player.Place(6, pent);
    player.Do("wait 0.5");
    // With the ninth block placed, the tenth waits on deck as a WildBlock whose type keeps
    // changing.
    Block wild = player.controller.nextBlock;
    Assert.NotNull(wild.GetComponent<WildBlock>());
    Block.BlockType before = wild.blockType;
    player.Do("wait 0.3");
    Assert.NotEqual(before, wild.blockType);

    player.Land(ninth);
    // The wild block lands as lane 0's eleventh block. Instead of ending the game, it removes
    // every block of its type from the board.
    player.Drop(0, tri);
    string screen = player.Do("wait 0.5");
    Assert.DoesNotContain("game over", screen);
    Assert.True(player.Count(typeof(TimeDestroy)) > 0);
    Assert.DoesNotContain(wild.blockType, Enumerable.Range(0, 7).SelectMany(lane => Types(player, lane)));
  }

  [Fact]
  public void CompletingTheWordScoresABonusClearsTheBoardAndCelebrates() {
    Player player = new Player().Started().Board();
    // Key T completes the word, which shows in capitals under a banner.
    string screen = player.Do("key T");
    Assert.Contains("word S H A P E T R I X", screen);
    Assert.Contains("WordBanner (alpha", screen);
    player.Do("wait 1.5");
    // By 1.5 seconds every lane is empty, the score is 500 and only WordComplete has sounded. Four
    // seconds later the word returns to lower case.
    Assert.Equal(new int[7], player.Heights());
    Assert.Equal("500", player.controller.scoreLabel.text);
    Assert.Equal(new[] { "sound WordComplete" }, Engine.log);
    Assert.Contains("word s h a p e t r i x", player.Do("wait 4"));
  }

  [Fact]
  public void EachLevelAddsThreeHundredTimesItToTheTargetAndSpeedsTheFall() {
    Player player = new Player().Started().Board();
    // The 500 passes the level-2 target of 300, so the banner shows and the fall speed rises to
    // 2.5.
    Assert.Contains("LevelUpBanner (alpha", player.Do("key T", "wait 0.8"));
    Assert.Contains("score 500  level 2", player.Do("wait 0.7"));
    Assert.Equal(2.5f, Block.fallSpeed);
    player.Drop(0, tri);
    Block next = player.Place(1, pent);
    // At 720 the score is still under the level-3 target of 300 + 2 × 300 = 900. At 930 it passes
    // it, and the speed rises by another 0.5 to 3.
    Assert.Contains("score 720  level 2", player.Do("key T", "wait 0.5"));
    player.Land(next);
    Assert.Contains("score 930  level 3", player.Do("wait 1", "key T", "wait 0.5"));
    Assert.Equal(3, Block.fallSpeed);
  }

  [Fact]
  public void ASecondGameReachesLevelTwoAtThreeHundredPointsAsTheFirstDid() {
    Player player = new Player().Started().Board();
    Assert.Contains("score 500  level 2", player.Do("key T", "wait 1.5"));
    // Play restarts the game, and Board() retypes the new starters. The same completion must reach
    // level 2 again, so the level target restarts with the game.
    player.Do("press play", "wait 4");
    player.Board();
    Assert.Contains("score 500  level 2", player.Do("key T", "wait 1.5"));
  }
}
