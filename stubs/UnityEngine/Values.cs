// Stand-in for Unity's value types, enums and attributes that the game's scripts use.
using System;

namespace UnityEngine {

  public struct Vector2 {
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
  }

  public struct Vector3 {
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    /// <summary>
    /// Any index other than 0 or 1 reads z in this stub, and there is no setter. Unity throws for
    /// an index outside 0 to 2.
    /// </summary>
    public float this[int index] { get { return index == 0 ? x : index == 1 ? y : z; } }
    public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

    // As Unity defines it: the direction turns at a steady rate while the length changes linearly.
    public static Vector3 Slerp(Vector3 a, Vector3 b, float t) {
      float lengthA = a.magnitude, lengthB = b.magnitude;
      if (lengthA == 0 || lengthB == 0) return a + (b - a) * t;
      Vector3 from = a * (1 / lengthA), to = b * (1 / lengthB);
      float cos = Math.Clamp(from.x * to.x + from.y * to.y + from.z * to.z, -1f, 1f);
      Vector3 across = to - from * cos;
      if (across.magnitude < 1e-6f) return a + (b - a) * t;
      float angle = (float)Math.Acos(cos) * t;
      Vector3 direction = from * (float)Math.Cos(angle) + across * ((float)Math.Sin(angle) / across.magnitude);
      return direction * (lengthA + (lengthB - lengthA) * t);
    }
  }

  public struct Quaternion {
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

    // Degrees, turned about z, then x, then y, as Unity does.
    public static Quaternion Euler(float x, float y, float z) {
      double h = Math.PI / 360, cx = Math.Cos(x * h), sx = Math.Sin(x * h), cy = Math.Cos(y * h), sy = Math.Sin(y * h),
        cz = Math.Cos(z * h), sz = Math.Sin(z * h);
      return new Quaternion((float)(cy * sx * cz + sy * cx * sz), (float)(sy * cx * cz - cy * sx * sz),
                            (float)(cy * cx * sz - sy * sx * cz), (float)(cy * cx * cz + sy * sx * sz));
    }
  }

  public struct Rect {
    public float x, y, width, height;
    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

    public static bool operator ==(Rect a, Rect b) { return a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height; }
    public static bool operator !=(Rect a, Rect b) { return !(a == b); }
    public override bool Equals(object other) { return other is Rect && this == (Rect)other; }
    public override int GetHashCode() { return HashCode.Combine(x, y, width, height); }
    public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
  }

  public struct Color {
    public float r, g, b, a;
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
  }

  public enum Space { World = 0, Self = 1 }

  public enum KeyCode { T = 116 }

  public class WaitForSeconds {
    internal float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
  }

  public sealed class ExecuteInEditMode : Attribute {}

  /// <summary>
  /// The required type is ignored here, so AddComponent adds nothing extra. In Unity, adding the
  /// component also adds the type it requires.
  /// </summary>
  public sealed class RequireComponent : Attribute {
    public RequireComponent(Type requiredComponent) {}
  }

  public sealed class AddComponentMenu : Attribute {
    public AddComponentMenu(string menuName) {}
  }
}
