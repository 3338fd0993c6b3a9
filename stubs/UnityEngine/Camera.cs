// Stand-in for Unity's camera, physics, rendering and audio components: an orthographic camera that
// looks along +z, box colliders hit by rays, and renderers with materials but no drawing.
using System;
using System.Linq;

namespace UnityEngine {

  public class Camera : Behaviour {
    public Rect rect = new Rect(0, 0, 1, 1);
    public float orthographicSize = 5;

    public static Camera main {
      get { return Engine.Live().Where(go => go.tag == "MainCamera").Select(go => go.GetComponent<Camera>()).FirstOrDefault(); }
    }

    float unitsPerPixel { get { return 2 * orthographicSize / (rect.height * Screen.height); } }

    public Vector3 WorldToScreenPoint(Vector3 p) {
      Vector3 c = transform.position;
      return new Vector3((rect.x + rect.width / 2) * Screen.width + (p.x - c.x) / unitsPerPixel,
                         (rect.y + rect.height / 2) * Screen.height + (p.y - c.y) / unitsPerPixel, p.z - c.z);
    }

    public Vector3 ScreenToWorldPoint(Vector3 p) {
      Vector3 c = transform.position;
      return new Vector3(c.x + (p.x - (rect.x + rect.width / 2) * Screen.width) * unitsPerPixel,
                         c.y + (p.y - (rect.y + rect.height / 2) * Screen.height) * unitsPerPixel, c.z + p.z);
    }

    public Ray ScreenPointToRay(Vector3 p) {
      return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), new Vector3(0, 0, 1));
    }
  }

  public struct Ray {
    public Vector3 origin, direction;
    public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
  }

  public struct RaycastHit {
    public Collider collider;
  }

  public static class Physics {
    // The nearest enabled collider of an active object along the ray.
    public static bool Raycast(Ray ray, out RaycastHit hitInfo) {
      hitInfo = new RaycastHit();
      float nearest = float.MaxValue, distance;
      foreach (Collider c in Object.FindObjectsOfType(typeof(Collider))) {
        if (c.enabled && c.Hit(ray, out distance) && distance < nearest) {
          nearest = distance;
          hitInfo.collider = c;
        }
      }
      return hitInfo.collider != null;
    }
  }

  public class Collider : Component {
    public bool enabled = true;
    internal virtual bool Hit(Ray ray, out float distance) { distance = 0; return false; }
  }

  public class BoxCollider : Collider {
    public Vector3 center;
    public Vector3 size = new Vector3(1, 1, 1);

    // Slab test on the box, scaled by its transform.
    internal override bool Hit(Ray ray, out float distance) {
      Vector3 s = transform.localScale, p = transform.position;
      float near = 0, far = float.MaxValue;
      for (int i = 0; i < 3; i++) {
        float mid = p[i] + center[i] * s[i], half = size[i] * s[i] / 2, o = ray.origin[i], d = ray.direction[i];
        if (d == 0) {
          if (o < mid - half || o > mid + half) near = float.MaxValue;
          continue;
        }
        float t1 = (mid - half - o) / d, t2 = (mid + half - o) / d;
        near = Math.Max(near, Math.Min(t1, t2));
        far = Math.Min(far, Math.Max(t1, t2));
      }
      distance = near;
      return near <= far;
    }
  }

  public class Renderer : Component {
    public bool enabled = true;
    Material shared;
    bool own;

    public Material sharedMaterial {
      get { return shared; }
      set { shared = value; own = false; }
    }

    // Reading it gives this renderer its own copy of a shared material the first time, as Unity does.
    public Material material {
      get {
        if (!own && shared != null) {
          shared = new Material(shared);
          own = true;
        }
        return shared;
      }
      set { sharedMaterial = value; }
    }

    internal override Component Copy(GameObject owner) {
      Renderer copy = (Renderer)base.Copy(owner);
      copy.own = false;
      return copy;
    }
  }

  public class Material : Object {
    public Vector2 mainTextureOffset;
    public Color color = new Color(1, 1, 1, 1);

    public Material(string name) { this.name = name; }

    public Material(Material source) {
      name = source.name;
      mainTextureOffset = source.mainTextureOffset;
      color = source.color;
    }
  }

  // Art is a blank placeholder with a name.
  public class Texture2D : Object {
    public Texture2D(int width, int height) {}
  }

  public class AudioSource : Behaviour {
    // No sound device: the sound is printed by its object's name.
    public void Play() {
      Engine.Print("sound " + gameObject.name);
    }
  }
}
