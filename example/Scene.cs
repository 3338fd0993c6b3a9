// Builds in code what the game's Unity scene would hold: the cameras, the seven columns, the game
// controller with its menus, labels, word, sounds and prefabs, and the edge markers. Art is blank.
using UnityEngine;

public static class Scene {

  public static GameController Build() {
    // The reset comes first so a second build starts from an empty scene, log, prefs and input.
    Engine.Reset();
    Screen.width = 480;
    Screen.height = 800;
    // With a 7-unit orthographic size and an 800-pixel screen, the camera spans 14 units of
    // height, or 0.0175 units per pixel. Its x of 3 centres lanes 0 to 6.
    Camera main = Add<Camera>("Main Camera");
    main.gameObject.tag = "MainCamera";
    main.transform.position = new Vector3(3, 5, -10);
    main.orthographicSize = 7;

    GameController gc = Add<GameController>("GameController");
    // A prefab is left out of the live scene; only its clones are updated or found by name.
    gc.blockPrefab = Prefab("Block");
    gc.blockPrefab.AddComponent<Block>();
    gc.blockPrefab.AddComponent<Renderer>().sharedMaterial = new Material("block");
    gc.blockPrefab.AddComponent<BoxCollider>();
    gc.baseFallSpeed = 2;
    gc.levelSpeedIncrease = 0.5f;
    gc.wildFrequency = 10;
    // MainMenu carries the panel alpha that the host's screen prints.
    gc.mainMenuPanel = Add<UIPanelAlpha>("MainMenu").gameObject;
    gc.pauseMenuPanel = new GameObject("PauseMenu");
    gc.gameOverPanel = new GameObject("GameOver");
    foreach (string label in new[] { "FinalScore", "FinalBonus", "FinalTotalScore", "FinalLevel" })
      Add<UILabel>(label, gc.gameOverPanel.transform);
    gc.pauseButton = new GameObject("PauseButton");
    gc.scoreLabel = Add<UILabel>("Score");
    gc.levelLabel = Add<UILabel>("Level");
    gc.nguiUiBlocker = new GameObject("UIBlocker");
    // Starting inactive keeps the blocker out of Find, so "input blocked" shows only once
    // something activates it.
    gc.nguiUiBlocker.SetActive(false);
    gc.shapetrixWord = Add<ShapetrixWord>("Word");
    gc.shapetrixWord.letterSprites = new UISprite[9];
    for (int i = 0; i < 9; i++) gc.shapetrixWord.letterSprites[i] = Add<UISprite>("Letter" + i, gc.shapetrixWord.transform);
    gc.letterMatchAudio = Add<AudioSource>("LetterMatch");
    gc.shapeMatchAudio = Add<AudioSource>("ShapeMatch");
    gc.shapetrixCompleteAudio = Add<AudioSource>("WordComplete");
    gc.blockLandAudio = Add<AudioSource>("BlockLand");
    gc.particles10 = Prefab("Particles10");
    gc.particles10.AddComponent<TimeDestroy>();
    gc.particles20 = Prefab("Particles20");
    gc.particles20.AddComponent<TimeDestroy>();
    gc.levelUpBanner = Add<UISprite>("LevelUpBanner");
    gc.shapetrixBanner = Add<UISprite>("WordBanner");
    gc.fadingBlockMaterial = new Material("fadingBlock");
    gc.tutorialPrefab = Prefab("Tutorial");
    gc.tutorialPrefab.AddComponent<Tutorial>().frames = new[] {
      new Texture2D(1, 1) { name = "tutorial1" }, new Texture2D(1, 1) { name = "tutorial2" }, new Texture2D(1, 1) { name = "tutorial3" } };

    Material handleOn = new Material("handleOn"), handleOff = new Material("handleOff");
    for (int i = 0; i < 7; i++) {
      // Column i stands at x = i, so a lane number is also its world x, which lets the host click
      // lanes directly.
      Column column = Add<Column>("Column" + i, null, i, 0);
      column.columnId = i;
      column.handleOnMaterial = handleOn;
      column.handleOffMaterial = handleOff;
      column.shapetrixWord = gc.shapetrixWord;
      column.gameController = gc;
      // A unit box centred one row down covers x from i-0.5 to i+0.5 and y from -1.5 to -0.5, the
      // handle row.
      column.gameObject.AddComponent<BoxCollider>().center = new Vector3(0, -1, 0);
      // The Handle is the column's first child, the one the host's screen checks for the lit
      // material.
      Add<Renderer>("Handle", column.transform, i, -1).sharedMaterial = handleOff;
    }

    Add<AlignLeftEdge>("LeftEdge", null, 0, 5);
    Add<AlignRightEdge>("RightEdge", null, 6, 5);
    UIViewport viewport = Add<UIViewport>("UICamera");
    viewport.gameObject.AddComponent<Camera>();
    // The corners (-0.5, 10.5) and (6.5, -1.5) frame 7 lanes and 12 rows, the handle row included.
    viewport.topLeft = new GameObject("BoardTopLeft").transform;
    viewport.topLeft.position = new Vector3(-0.5f, 10.5f, 0);
    viewport.bottomRight = new GameObject("BoardBottomRight").transform;
    viewport.bottomRight.position = new Vector3(6.5f, -1.5f, 0);
    return gc;
  }

  /// <summary>
  /// The parent is set before the position, so x and y are world coordinates even for a child.
  /// </summary>
  static T Add<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component, new() {
    GameObject go = new GameObject(name);
    go.transform.parent = parent;
    go.transform.position = new Vector3(x, y, 0);
    return go.AddComponent<T>();
  }

  static GameObject Prefab(string name) {
    return new GameObject(name) { isPrefab = true };
  }
}
