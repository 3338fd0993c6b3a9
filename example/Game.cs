// The host's side of play: builds the scene, turns typed commands into button presses, mouse and key
// input, runs the engine's frames of 1/30 s, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Every accepted command runs at least one engine frame before the reply, so the screen that comes
/// back already shows how the scripts reacted; the controller is the one that Scene.Build returned.
/// </summary>
public class Game {
  public const string Usage = "commands: press play|tutorial|leaderboard|site|facebook|twitter|pause|resume|menu, " +
    "down X Y, drag X Y, up, click X Y, key T, wait SECONDS, show\n";

  // What each NGUI button calls.
  static readonly Dictionary<string, Action<GameController>> buttons = new Dictionary<string, Action<GameController>> {
    { "play", gc => gc.startNewGame() }, { "tutorial", gc => gc.showTutorial() },
    { "leaderboard", gc => gc.showLeaderboard() }, { "site", gc => gc.openShapetrixUrl() },
    { "facebook", gc => gc.openFacebookUrl() }, { "twitter", gc => gc.openTwitterUrl() },
    { "pause", gc => gc.pause() }, { "resume", gc => gc.unpause() }, { "menu", gc => gc.showMainMenu() } };

  public readonly GameController controller;

  public Game() {
    controller = Scene.Build();
    // 0.1 s rounds to 3 frames, so new behaviours get their Start and first Updates before the
    // first command arrives.
    Wait(0.1f);
  }

  public void Wait(float seconds) {
    // Any wait runs at least one frame: 0 or 0.01 s gives 1 frame, since 0.3 rounds to 0, and 0.5
    // s gives 15 frames.
    for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds * 30)); i++) Engine.Step(1 / 30f);
  }

  // The mouse at board position x (lane), y (row), turned into screen pixels by the main camera.
  void Mouse(float[] at, bool pressed) {
    // A null position leaves the pointer where it was, so "up" releases at the last spot. With the
    // camera at (3, 5), size 7 and an 800-pixel screen, one unit is about 57 pixels, so board (3,
    // 5) becomes pixel (240, 400).
    if (at != null) Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(at[0], at[1], 0));
    Input.SetMouseButton(pressed);
    // The down or up edge set just before lasts this one frame only, because the engine clears it
    // when the frame ends.
    Wait(0);
  }

  public string Run(string line) {
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // The argument is kept only when the line has exactly two words, so "press play now" is
    // rejected.
    string command = words.Length == 0 ? "" : words[0], argument = words.Length == 2 ? words[1] : null;
    // A word that is not a number becomes NaN, so "click 2 x" gives [2, NaN] and fails the point
    // test.
    float[] numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float n) ? n : float.NaN).ToArray();
    bool point = numbers.Length == 2 && !numbers.Any(float.IsNaN);
    // An unknown button name falls through to the usage text.
    if (command == "press" && argument != null && buttons.ContainsKey(argument)) {
      buttons[argument](controller);
      Wait(0);
    } else if ((command == "down" || command == "drag") && point) Mouse(numbers, true);
    else if (command == "up" && words.Length == 1) Mouse(null, false);
    else if (command == "click" && point) {
      // A click is two frames: held with a down edge in the first, then released with an up edge
      // in the second.
      Mouse(numbers, true);
      Mouse(null, false);
    } else if (command == "key" && argument == "T") {
      Input.PressKey(KeyCode.T);
      Wait(0);
    } else if (command == "wait" && numbers.Length == 1 && numbers[0] >= 0) Wait(numbers[0]);
    else if (command != "show" || words.Length != 1) return Usage;
    return Show();
  }

  public string Show() {
    List<string> lines = new List<string>();
    lines.Add("score " + controller.scoreLabel.text + "  level " + controller.levelLabel.text);
    lines.Add("word " + string.Join(" ", controller.shapetrixWord.letterSprites.Select(
      s => s.spriteName.EndsWith("_gray") ? s.spriteName.Substring(0, 1) : s.spriteName.ToUpper())));
    List<string> shown = new List<string>();
    // Find sees only live objects, so a hidden or destroyed panel is left off the list.
    if (GameObject.Find("MainMenu") != null)
      shown.Add("main menu (alpha " + controller.mainMenuPanel.GetComponent<UIPanelAlpha>().alpha.ToString("0.00") + ")");
    if (GameObject.Find("PauseMenu") != null) shown.Add("pause menu");
    if (GameObject.Find("GameOver") != null)
      shown.Add("game over: score " + Label("FinalScore") + ", bonus " + Label("FinalBonus") + ", total " + Label("FinalTotalScore") + ", level " + Label("FinalLevel"));
    if (GameObject.Find("PauseButton") != null) shown.Add("pause button");
    if (GameObject.Find("UIBlocker") != null) shown.Add("input blocked");
    foreach (UISprite banner in new[] { controller.levelUpBanner, controller.shapetrixBanner })
      if (banner.alpha > 0) shown.Add(banner.gameObject.name + " (alpha " + banner.alpha.ToString("0.00") + ")");
    // GUI.drawn holds what OnGUI drew in the last frame, because each frame clears it first.
    shown.AddRange(GUI.drawn);
    lines.Add("shows " + (shown.Count == 0 ? "nothing" : string.Join(", ", shown)));
    Block[] blocks = (Block[])UnityEngine.Object.FindObjectsOfType(typeof(Block));
    // Only blocks with no parent are listed here; blocks in the lanes are listed from the columns
    // below.
    foreach (Block block in blocks.Where(b => b.transform.parent == null))
      lines.Add((block == controller.nextBlock ? "next " : "falling ") + Name(block) + " at lane " +
        block.transform.position.x.ToString("0.##") + ", height " + block.transform.position.y.ToString("0.##"));
    for (int lane = 0; lane < 7; lane++) {
      Column column = GameObject.Find("Column" + lane).GetComponent<Column>();
      IEnumerable<string> stack = Enumerable.Range(0, column.getStackHeight()).Select(h => Name(column.getBlockAt(h)));
      // The handle counts as lit only when the column's first child, the Handle that Scene adds,
      // uses the column's "on" material.
      bool lit = column.transform.GetChild(0).renderer.sharedMaterial == column.handleOnMaterial;
      lines.Add("lane " + lane + (lit ? " (handle lit)" : "") + ": " + string.Join(" ", stack));
    }
    return string.Join("\n", lines) + "\n\n";
  }

  static string Label(string name) {
    return GameObject.Find(name).GetComponent<UILabel>().text;
  }

  static string Name(Block block) {
    // A star marks a block that also carries WildBlock.
    return block.blockType + (block.GetComponent<WildBlock>() != null ? "*" : "");
  }
}
