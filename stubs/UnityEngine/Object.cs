// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform): only the members the game's scripts call, in Unity's names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

  public class Object {
    public string name;
    internal bool destroyed;

    // As in Unity, a destroyed object compares equal to null.
    public static bool operator ==(Object a, Object b) {
      bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
      return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
    }
    public static bool operator !=(Object a, Object b) { return !(a == b); }
    public override bool Equals(object other) { return ReferenceEquals(this, other); }
    public override int GetHashCode() { return base.GetHashCode(); }

    public static Object Instantiate(Object original) {
      return ((GameObject)original).Clone(null);
    }

    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
      GameObject clone = ((GameObject)original).Clone(null);
      clone.transform.position = position;
      clone.transform.rotation = rotation;
      return clone;
    }

    // Carried out at the end of the frame.
    public static void Destroy(Object obj) {
      Engine.pending.Add(obj);
    }

    public static Object FindObjectOfType(Type type) {
      return FindObjectsOfType(type).FirstOrDefault();
    }

    public static Object[] FindObjectsOfType(Type type) {
      List<Component> found = Engine.Live().SelectMany(go => go.components).Where(type.IsInstanceOfType).ToList();
      // Typed as Unity types it, so the caller may cast it to Block[] and the like.
      Array result = Array.CreateInstance(type, found.Count);
      for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
      return (Object[])result;
    }
  }

  public class GameObject : Object {
    internal List<Component> components = new List<Component>();
    bool active = true;
    public string tag = "Untagged";
    // The host's, not Unity's: a prefab is kept out of the scene (no calls, no Find); its clones are in.
    public bool isPrefab;

    public GameObject(string name) {
      this.name = name;
      transform = AddComponent<Transform>();
      Engine.scene.Add(this);
    }

    public Transform transform { get; private set; }
    public Renderer renderer { get { return GetComponent<Renderer>(); } }

    internal bool live {
      get { return !destroyed && active && !isPrefab && (transform.parent == null || transform.parent.gameObject.live); }
    }

    public T GetComponent<T>() where T : Component {
      return (T)components.FirstOrDefault(c => c is T);
    }

    public T AddComponent<T>() where T : Component, new() {
      T component = new T();
      component.gameObject = this;
      components.Add(component);
      return component;
    }

    public void SetActive(bool value) {
      active = value;
    }

    public static GameObject Find(string name) {
      return Engine.Live().FirstOrDefault(go => go.name == name);
    }

    // Fields are copied; each copy gets its own engine state.
    internal GameObject Clone(Transform parent) {
      GameObject clone = new GameObject(name) { active = active, tag = tag };
      foreach (Component c in components.Where(c => !(c is Transform))) clone.components.Add(c.Copy(clone));
      clone.transform.localScale = transform.localScale;
      clone.transform.rotation = transform.rotation;
      clone.transform.parent = parent;
      clone.transform.position = transform.position;
      foreach (Transform child in transform.children) child.gameObject.Clone(clone.transform);
      return clone;
    }

    internal void Kill() {
      if (destroyed) return;
      foreach (Transform child in transform.children.ToList()) child.gameObject.Kill();
      transform.parent = null;
      destroyed = true;
      foreach (Component c in components) c.destroyed = true;
      Engine.scene.Remove(this);
    }
  }

  public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform { get { return gameObject.transform; } }
    public Renderer renderer { get { return GetComponent<Renderer>(); } }
    public Camera camera { get { return GetComponent<Camera>(); } }

    public T GetComponent<T>() where T : Component {
      return gameObject.GetComponent<T>();
    }

    internal virtual Component Copy(GameObject owner) {
      Component copy = (Component)MemberwiseClone();
      copy.gameObject = owner;
      return copy;
    }
  }

  public class Behaviour : Component {
    public bool enabled = true;
  }

  public class MonoBehaviour : Behaviour {
    internal bool started;
    internal List<Routine> routines = new List<Routine>();

    // Runs the routine at once up to its first yield.
    public void StartCoroutine(IEnumerator routine) {
      Begin(routine, null);
    }

    public void StartCoroutine(string methodName) {
      Begin((IEnumerator)Engine.Method(GetType(), methodName).Invoke(this, null), methodName);
    }

    // Stops only the routines started by that name.
    public void StopCoroutine(string methodName) {
      routines.RemoveAll(r => r.name == methodName);
    }

    void Begin(IEnumerator routine, string name) {
      Routine r = new Routine { it = routine, name = name };
      routines.Add(r);
      Engine.Advance(this, r);
    }

    internal override Component Copy(GameObject owner) {
      MonoBehaviour copy = (MonoBehaviour)base.Copy(owner);
      copy.started = false;
      copy.routines = new List<Routine>();
      return copy;
    }
  }

  internal class Routine {
    internal IEnumerator it;
    internal string name;
    internal float wait;
    internal int frame;
  }

  public class Transform : Component {
    Vector3 offset; // from the parent, or the world position at the root
    Transform parentTransform;
    internal List<Transform> children = new List<Transform>();
    public Vector3 localScale = new Vector3(1, 1, 1);
    public Quaternion rotation = Quaternion.identity;

    public Vector3 position {
      get { return parentTransform == null ? offset : parentTransform.position + offset; }
      set { offset = parentTransform == null ? value : value - parentTransform.position; }
    }

    // Keeps the world position; a child moves with its parent.
    public Transform parent {
      get { return parentTransform; }
      set {
        Vector3 world = position;
        if (parentTransform != null) parentTransform.children.Remove(this);
        parentTransform = value;
        if (value != null) value.children.Add(this);
        position = world;
      }
    }

    public Transform GetChild(int index) {
      return children[index];
    }

    // Moves along the world axes: nothing here is turned.
    public void Translate(float x, float y, float z, Space relativeTo) {
      position = position + new Vector3(x, y, z);
    }
  }
}
