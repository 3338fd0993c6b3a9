// Stand-in for NGUI: the widgets' members and the tool the game's scripts call. Nothing is drawn;
// the host's screen reads these values.
using UnityEngine;

public class UILabel : MonoBehaviour {
  public string text;
}

public class UISprite : MonoBehaviour {
  public string spriteName;
  public float alpha = 1;
}

public class UIPanelAlpha : MonoBehaviour {
  public float alpha = 1;
}

public static class NGUITools {
  public static void SetActive(GameObject go, bool state) {
    go.SetActive(state);
  }
}
