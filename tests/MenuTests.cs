/*
 * Drives the game through Player's typed commands and checks the screen text, the engine log and
 * the scene's objects for the menus, tutorial, pause, game over, link buttons and camera layout.
 * Each test builds its own Player. Started() runs the tutorial into a live game, and Board() then
 * retypes the resting blocks so that no neighbours match. Engine.log records sounds, opened links,
 * leaderboard calls and error lines, so an empty log means none of these happened.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Block.BlockType;

public class MenuTests {

  [Fact]
  public void StartUpShowsTheMainMenuAloneWithNothingFalling() {
    Player player = new Player();
    string screen = player.Do("wait 2");
    Assert.Contains("shows main menu (alpha 1.00), pause button\n", screen);
    Assert.Contains("word s h a p e t r i x\n", screen);
    Assert.DoesNotContain("falling", screen);
    Assert.DoesNotContain("next", screen);
    // No Block object exists at all, because the starter blocks only appear once Play is pressed.
    Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(Block)));
  }

  [Fact]
  public void TheTutorialStepsThroughItsFramesThenStartsTheGame() {
    Player player = new Player();
    // The first Play opens tutorial frame 1 and blocks input. Each click at (3, 5) advances one
    // frame, and the click after frame 3 removes the Tutorial and starts the game at score 0,
    // level 1.
    Assert.Contains("input blocked, tutorial1 at", player.Do("press play"));
    Assert.Contains("tutorial2 at", player.Do("click 3 5"));
    Assert.Contains("tutorial3 at", player.Do("click 3 5"));
    string screen = player.Do("click 3 5");
    Assert.DoesNotContain("tutorial", screen);
    Assert.DoesNotContain("input blocked", screen);
    Assert.Equal(0, player.Count(typeof(Tutorial)));
    Assert.Contains("score 0  level 1", screen);
  }

  [Fact]
  public void WhileTheTutorialShowsTheMenuButtonsDoNothing() {
    Player player = new Player();
    player.Do("press play");
    // Every menu button, including play and tutorial, is pressed while the tutorial holds input.
    // None may log anything, open the pause menu or add a second Tutorial.
    foreach (string button in new[] { "site", "facebook", "twitter", "leaderboard", "pause", "menu", "tutorial", "play" })
      player.Do("press " + button);
    Assert.Empty(Engine.log);
    Assert.DoesNotContain("pause menu", player.Do("show"));
    Assert.Equal(1, player.Count(typeof(Tutorial)));
  }

  [Fact]
  public void ANewGameDropsEighteenStarterBlocksWithoutMatchOrSoundThenPlays() {
    Player player = new Player();
    // Three clicks finish the tutorial and three seconds let the starters settle, and the heights
    // 3+3+3+3+2+2+2 add up to eighteen.
    string screen = player.Do("press play", "click 3 5", "click 3 5", "click 3 5", "wait 3");
    Assert.Equal(new[] { 3, 3, 3, 3, 2, 2, 2 }, player.Heights());
    Assert.Contains("score 0  level 1\nword s h a p e t r i x\nshows pause button\nnext ", screen);
    // An empty log shows that the starter landings played no sound and made no match.
    Assert.Empty(Engine.log);
    Assert.Contains("\nfalling ", player.Do("wait 1"));
  }

  [Fact]
  public void OnlyTheFirstPlayShowsTheTutorial() {
    // Started() has already used up the tutorial, so returning to the menu and pressing Play again
    // must go straight into a game.
    Player player = new Player().Started();
    string screen = player.Do("press pause", "press menu", "wait 0.1", "press play");
    Assert.DoesNotContain("tutorial", screen);
    Assert.DoesNotContain("input blocked", screen);
    Assert.Equal(0, player.Count(typeof(Tutorial)));
  }

  [Fact]
  public void PlayDuringARunningGameRestartsItCleanly() {
    Player player = new Player().Started().Board();
    // Lane 4 holds X then S on the Board() layout, so an S landing on it clears the pair and
    // scores 40, giving the restart a score to reset.
    player.Drop(4, LetterS);
    Assert.Equal("40", player.controller.scoreLabel.text);
    string screen = player.Do("press play", "wait 3");
    Assert.Equal(new[] { 3, 3, 3, 3, 2, 2, 2 }, player.Heights());
    // Nineteen blocks are the eighteen starters plus the one on deck.
    Assert.Equal(19, player.Count(typeof(Block)));
    Assert.Contains("score 0  level 1", screen);
    Assert.DoesNotContain(Engine.log, line => line.StartsWith("error"));
  }

  [Fact]
  public void PauseStopsTimeUntilResume() {
    Player player = new Player().Started();
    Assert.Contains("shows pause menu\n", player.Do("press pause"));
    // The first block's height is read while paused. One second of waiting must leave it
    // unchanged, and half a second after resume must lower it.
    float y = player.first.transform.position.y;
    player.Do("wait 1");
    Assert.Equal(y, player.first.transform.position.y);
    Assert.Contains("shows pause button\n", player.Do("press resume", "wait 0.5"));
    Assert.True(player.first.transform.position.y < y);
  }

  [Fact]
  public void AColumnOverTenBlocksEndsTheGame() {
    Player player = new Player().Started().Board();
    // Lane 0 ends in a circle, so alternating triangles and pentagons never put two alike
    // together. Eight drops take it from three blocks to eleven, one over ten.
    for (int i = 0; i < 8; i++) player.Drop(0, i % 2 == 0 ? tri : pent);
    string screen = player.Do("wait 6");
    Assert.Contains("game over: score 0, bonus 0, total 0, level 1", screen);
    Assert.DoesNotContain("falling", screen);

    screen = player.Do("press menu", "wait 0.1");
    Assert.Contains("shows main menu (alpha 1.00), pause button\n", screen);
  }

  [Fact]
  public void GameOverLeavesTheWordBonusOutOfTheFinalScoreAndTheLeaderboardListsTheTotal() {
    Player player = new Player().Started().Board();
    // The leaderboard is opened before any score, which logs "no scores", and key T then completes
    // the word before stacking starts.
    player.Do("press leaderboard", "key T", "wait 1.5");
    for (int i = 0; i < 30 && GameObject.Find("GameOver") == null; i++)
      player.Drop(player.controller.nextBlock.GetComponent<WildBlock>() == null ? 0 : 6, player.Lane(0).getStackHeight() % 2 == 0 ? tri : pent);
    int total = int.Parse(player.controller.scoreLabel.text);
    // The label holds the total, which the game-over line must split: a label of 930 should read
    // "score 730, bonus 200, total 930".
    Assert.Contains(string.Format("game over: score {0}, bonus 200, total {1},", total - 200, total), player.Do("show"));
    player.Do("press leaderboard");
    // Exactly two leaderboard lines may be logged, in order: the empty listing, then the final
    // total.
    Assert.Equal(new[] { "leaderboards: no scores", "leaderboards: points " + total }, Engine.log.Where(line => line.StartsWith("leaderboards")));
  }

  [Fact]
  public void TheMenuButtonGoesBackToTheMainMenuWithTimeRunningAndNoNewBlock() {
    Player player = new Player().Started().Board();
    player.Do("press pause");
    // Six seconds on the menu would be long enough to spawn and drop a block if spawning went on,
    // yet the first block stays landed and nothing falls.
    string screen = player.Do("press menu", "wait 6");
    Assert.Contains("shows main menu (alpha 1.00), pause button\n", screen);
    Assert.NotNull(player.first.transform.parent);
    Assert.DoesNotContain("falling", screen);
  }

  [Fact]
  public void TheLinkButtonsOpenTheirAddresses() {
    new Player().Do("press site", "press facebook", "press twitter");
    // Each link button logs one open line, in press order, and nothing else is logged.
    Assert.Equal(new[] { "open http://www.blockgame-studio.example", "open http://www.facebook.com/pages/Blockgame-Studio/000000000000000",
      "open https://twitter.com/blockgamestudio" }, Engine.log);
  }

  [Fact]
  public void TheEdgeMarkersMoveToTheCameraEdgesAndDropTheirScripts() {
    new Player();
    GameObject left = GameObject.Find("LeftEdge"), right = GameObject.Find("RightEdge");
    // The lanes sit at x 0 to 6, so the markers at -1.2 and 7.2 lie just outside them, and each
    // aligning component is gone once its marker is placed.
    Assert.Equal(-1.2, left.transform.position.x, 4);
    Assert.Equal(7.2, right.transform.position.x, 4);
    Assert.Null(left.GetComponent<AlignLeftEdge>());
    Assert.Null(right.GetComponent<AlignRightEdge>());
  }

  [Fact]
  public void TheViewportCameraFramesTheBoardBetweenItsCorners() {
    new Player();
    Camera camera = GameObject.Find("UICamera").GetComponent<Camera>();
    // The corners (-0.5, 10.5) and (6.5, -1.5) fall on pixels (40, 714.3) and (440, 28.6) of 480 x 800.
    Assert.Equal(40 / 480.0, camera.rect.x, 4);
    // Each value is a pixel count over the screen size: x is 40/480, y is 28.571/800, width is 440
    // - 40 = 400, and height is 714.286 - 28.571 = 685.714.
    Assert.Equal(28.571 / 800, camera.rect.y, 4);
    Assert.Equal(400 / 480.0, camera.rect.width, 4);
    Assert.Equal(685.714 / 800, camera.rect.height, 4);
    // The orthographic size must equal the viewport's height fraction.
    Assert.Equal(camera.rect.height, camera.orthographicSize);
  }
}
