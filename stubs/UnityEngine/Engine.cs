// Stand-in for the Unity player and its static services (Time, Input, Screen, PlayerPrefs, Random,
// Application, GUI). The class Engine and the members marked "host's" are what the player itself does
// (the scene, the frame loop, the device's input, the log), not Unity's API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

  public static class Engine {
    internal static List<GameObject> scene = new List<GameObject>();
    internal static List<Object> pending = new List<Object>();
    static int frame;
    static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
    // Sounds, opened addresses, the leaderboard overlay and errors, in the order they happened.
    public static readonly List<string> log = new List<string>();

    public static void Reset() {
      scene.Clear();
      pending.Clear();
      log.Clear();
      PlayerPrefs.ints.Clear();
      GameCircle.scores.Clear();
      Input.SetMouseButton(false);
      Input.EndFrame();
      Time.timeScale = 1;
    }

    public static void Print(string line) {
      log.Add(line);
      Console.WriteLine(line);
    }

    internal static List<GameObject> Live() {
      return scene.Where(go => go.live).ToList();
    }

    // One frame: Start for behaviours new since the last frame, then Update, routines, LateUpdate,
    // OnGUI, and last the pending Destroys.
    public static void Step(float seconds) {
      frame++;
      Time.deltaTime = seconds * Time.timeScale;
      GUI.drawn.Clear();
      List<MonoBehaviour> all = Live().SelectMany(go => go.components).OfType<MonoBehaviour>().ToList();
      foreach (MonoBehaviour b in all.Where(b => !b.started && Runs(b))) {
        b.started = true;
        IEnumerator routine = Call(b, "Start") as IEnumerator;
        if (routine != null) b.StartCoroutine(routine);
      }
      foreach (string step in new[] { "Update", null, "LateUpdate", "OnGUI" }) {
        foreach (MonoBehaviour b in all.Where(Runs)) {
          if (step != null) Call(b, step);
          else RunRoutines(b);
        }
      }
      foreach (Object obj in pending.ToList()) {
        GameObject go = obj as GameObject;
        if (go != null) go.Kill();
        else if (!obj.destroyed) {
          obj.destroyed = true;
          ((Component)obj).gameObject.components.Remove((Component)obj);
        }
      }
      pending.Clear();
      Input.EndFrame();
    }

    static bool Runs(MonoBehaviour b) {
      return b.enabled && !b.destroyed && b.gameObject.live;
    }

    // A routine resumes the frame after a plain yield, or once that much scaled time has passed.
    static void RunRoutines(MonoBehaviour b) {
      foreach (Routine r in b.routines.ToList()) {
        if (b.routines.Contains(r) && r.frame != frame && (r.wait -= Time.deltaTime) <= 1e-4f) Advance(b, r);
      }
    }

    internal static void Advance(MonoBehaviour b, Routine r) {
      try {
        if (r.it.MoveNext()) {
          WaitForSeconds wait = r.it.Current as WaitForSeconds;
          r.wait = wait == null ? 0 : wait.seconds;
          r.frame = frame;
        } else {
          b.routines.Remove(r);
        }
      } catch (Exception e) {
        b.routines.Remove(r);
        Error(e);
      }
    }

    internal static MethodInfo Method(Type type, string name) {
      MethodInfo method;
      if (!methods.TryGetValue((type, name), out method)) {
        method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
        methods[(type, name)] = method;
      }
      return method;
    }

    // As Unity does, an exception is printed and the loop goes on.
    static object Call(MonoBehaviour b, string name) {
      try {
        MethodInfo method = Method(b.GetType(), name);
        return method == null ? null : method.Invoke(b, null);
      } catch (TargetInvocationException e) {
        Error(e.InnerException);
        return null;
      }
    }

    static void Error(Exception e) {
      Print("error: " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace.Split('\n')[0].Trim());
    }
  }

  public static class Time {
    public static float deltaTime { get; internal set; }
    public static float timeScale = 1;
  }

  public static class Screen {
    // Set by the host for its display.
    public static int width, height;
  }

  public static class Input {
    // Set by the host from the device.
    public static Vector3 mousePosition;
    static bool held, down, up;
    static HashSet<KeyCode> keys = new HashSet<KeyCode>();

    public static bool GetMouseButtonDown(int button) { return down; }
    public static bool GetMouseButton(int button) { return held; }
    public static bool GetMouseButtonUp(int button) { return up; }
    public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }

    // Host's: the button's state for the next frame (the down frame also counts as held).
    public static void SetMouseButton(bool pressed) {
      down = pressed && !held;
      up = !pressed && held;
      held = pressed;
    }

    // Host's: a key pressed for the next frame.
    public static void PressKey(KeyCode key) {
      keys.Add(key);
    }

    internal static void EndFrame() {
      down = up = false;
      keys.Clear();
    }
  }

  // Kept in memory for the run.
  public static class PlayerPrefs {
    internal static Dictionary<string, int> ints = new Dictionary<string, int>();
    public static bool HasKey(string key) { return ints.ContainsKey(key); }
    public static void SetInt(string key, int value) { ints[key] = value; }
  }

  public static class Random {
    static System.Random generator = new System.Random();

    // The maximum is excluded.
    public static int Range(int min, int max) {
      return generator.Next(min, max);
    }
  }

  public static class Application {
    // There is no browser here: the address is printed.
    public static void OpenURL(string url) {
      Engine.Print("open " + url);
    }
  }

  public static class GUI {
    // What OnGUI drew this frame, for the host's screen.
    public static readonly List<string> drawn = new List<string>();

    public static void DrawTexture(Rect position, Texture2D image) {
      drawn.Add(image.name + " at " + position);
    }
  }
}
