// Stands in for the Unity engine: Quaternion and Matrix4x4.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine;

[Serializable]
public struct Quaternion
{
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity => new Quaternion(0, 0, 0, 1);

    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
        axis = axis.normalized;
        float h = angle * Mathf.Deg2Rad * 0.5f, s = Mathf.Sin(h);
        return new Quaternion(axis.x * s, axis.y * s, axis.z * s, Mathf.Cos(h));
    }
    // Unity order: z, then x, then y
    public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
    public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);

    public Vector3 eulerAngles
    {
        get
        {
            float m12 = 2 * (y * z - x * w), m10 = 2 * (x * y + z * w), m11 = 1 - 2 * (x * x + z * z);
            float m02 = 2 * (x * z + y * w), m22 = 1 - 2 * (x * x + y * y), m20 = 2 * (x * z - y * w), m00 = 1 - 2 * (y * y + z * z);
            if (Mathf.Abs(m12) < 0.9999f)
                return new Vector3(Wrap(Mathf.Asin(-m12)), Wrap(Mathf.Atan2(m02, m22)), Wrap(Mathf.Atan2(m10, m11)));
            return new Vector3(Wrap(m12 < 0 ? Mathf.PI / 2 : -Mathf.PI / 2), Wrap(Mathf.Atan2(-m20, m00)), 0f);
        }
    }
    static float Wrap(float rad) { float a = rad * Mathf.Rad2Deg % 360f; if (a < 0f) a += 360f; return a >= 359.9999f ? 0f : a; }

    public static Quaternion Inverse(Quaternion q) { float n = Dot(q, q); return n > 0f ? new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n) : q; }
    public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
    public static Quaternion FromToRotation(Vector3 from, Vector3 to)
    {
        from = from.normalized; to = to.normalized;
        float d = Vector3.Dot(from, to);
        if (d > 0.999999f) return identity;
        Vector3 axis = Vector3.Cross(from, to);
        if (d < -0.999999f) { axis = Vector3.Cross(Vector3.right, from); if (axis.sqrMagnitude < 1e-6f) axis = Vector3.Cross(Vector3.up, from); }
        return AngleAxis(Mathf.Acos(Mathf.Clamp(d, -1f, 1f)) * Mathf.Rad2Deg, axis);
    }
    // turn +z onto forward, then roll about it so +y leans toward up
    public static Quaternion LookRotation(Vector3 forward, Vector3 up)
    {
        // A zero forward returns identity silently here; Unity also returns identity but logs that
        // the look rotation viewing vector is zero.
        if (forward.sqrMagnitude < 1e-10f) return identity;
        Quaternion q = FromToRotation(Vector3.forward, forward);
        Vector3 f = forward.normalized, want = up - f * Vector3.Dot(up, f), have = q * Vector3.up;
        if (want.sqrMagnitude < 1e-10f) return q;
        float ang = Vector3.Angle(have, want);
        if (Vector3.Dot(Vector3.Cross(have, want), f) < 0f) ang = -ang;
        return AngleAxis(ang, f) * q;
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
        a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        var u = new Vector3(q.x, q.y, q.z);
        Vector3 t = 2f * Vector3.Cross(u, v);
        return v + q.w * t + Vector3.Cross(u, t);
    }
    /// <summary>
    /// Equals compares components exactly and no == operator is defined, unlike Unity, whose ==
    /// treats two quaternions as equal when their dot product is close to 1.
    /// </summary>
    public override bool Equals(object o) => o is Quaternion q && x == q.x && y == q.y && z == q.z && w == q.w;
    public override int GetHashCode() => HashCode.Combine(x, y, z, w);
    public override string ToString() => $"({x:F1}, {y:F1}, {z:F1}, {w:F1})";
}

[Serializable]
public struct Matrix4x4
{
    // column-major, as Unity
    public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;

    /// <summary>
    /// The index is not range-checked here, unlike Unity, which throws IndexOutOfRangeException
    /// outside 0 to 15.
    /// </summary>
    public float this[int i] { get => Unsafe.Add(ref m00, i); set => Unsafe.Add(ref m00, i) = value; }
    public float this[int row, int col] { get => this[row + col * 4]; set => this[row + col * 4] = value; }
    public static Matrix4x4 zero => new Matrix4x4();
    public static Matrix4x4 identity { get { var m = new Matrix4x4(); m.m00 = m.m11 = m.m22 = m.m33 = 1f; return m; } }
    public Vector4 GetColumn(int c) => new Vector4(this[0, c], this[1, c], this[2, c], this[3, c]);
    public void SetColumn(int c, Vector4 v) { for (int r = 0; r < 4; r++) this[r, c] = v[r]; }

    public static Matrix4x4 TRS(Vector3 p, Quaternion q, Vector3 s)
    {
        var m = identity;
        m.SetColumn(0, q * new Vector3(s.x, 0, 0));
        m.SetColumn(1, q * new Vector3(0, s.y, 0));
        m.SetColumn(2, q * new Vector3(0, 0, s.z));
        m.SetColumn(3, new Vector4(p.x, p.y, p.z, 1f));
        return m;
    }
    public Matrix4x4 inverse => Inverse(this);
    public static Matrix4x4 Inverse(Matrix4x4 m)
    {
        // Gauss-Jordan with partial pivoting; a singular matrix gives zero
        var a = new double[4, 8];
        for (int r = 0; r < 4; r++) { for (int c = 0; c < 4; c++) a[r, c] = m[r, c]; a[r, r + 4] = 1; }
        for (int c = 0; c < 4; c++)
        {
            int p = c;
            for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
            if (Math.Abs(a[p, c]) < 1e-12) return zero;
            for (int k = 0; k < 8; k++) (a[c, k], a[p, k]) = (a[p, k], a[c, k]);
            double d = a[c, c];
            for (int k = 0; k < 8; k++) a[c, k] /= d;
            for (int r = 0; r < 4; r++)
                if (r != c) { double f = a[r, c]; for (int k = 0; k < 8; k++) a[r, k] -= f * a[c, k]; }
        }
        var res = new Matrix4x4();
        for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++) res[r, c] = (float)a[r, c + 4];
        return res;
    }

    public Vector3 MultiplyPoint(Vector3 v)
    {
        Vector3 p = MultiplyPoint3x4(v);
        float w = m30 * v.x + m31 * v.y + m32 * v.z + m33;
        // When w is 0 this stub returns the undivided point, while Unity always divides by w.
        return w != 0f && w != 1f ? p / w : p;
    }
    public Vector3 MultiplyPoint3x4(Vector3 v) => MultiplyVector(v) + new Vector3(m03, m13, m23);
    public Vector3 MultiplyVector(Vector3 v) => new Vector3(m00 * v.x + m01 * v.y + m02 * v.z, m10 * v.x + m11 * v.y + m12 * v.z, m20 * v.x + m21 * v.y + m22 * v.z);
    public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
    {
        var m = new Matrix4x4();
        for (int r = 0; r < 4; r++)
            for (int c = 0; c < 4; c++)
                m[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
        return m;
    }
    /// <summary>
    /// This compares all 16 floats exactly, while Unity compares column by column with Vector4's
    /// tolerant ==.
    /// </summary>
    public static bool operator ==(Matrix4x4 a, Matrix4x4 b) { for (int i = 0; i < 16; i++) if (a[i] != b[i]) return false; return true; }
    public static bool operator !=(Matrix4x4 a, Matrix4x4 b) => !(a == b);
    public override bool Equals(object o) => o is Matrix4x4 m && this == m;
    public override int GetHashCode() => HashCode.Combine(GetColumn(0), GetColumn(1), GetColumn(2), GetColumn(3));
}
