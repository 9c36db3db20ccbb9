// Stand-in for UnityEngine's Matrix4x4: column-vector 4x4 matrix (TRS, products, inverse, point/vector transforms).
using System;

namespace UnityEngine
{
    public struct Matrix4x4 : IEquatable<Matrix4x4>
    {
        public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;

        public static Matrix4x4 zero => default;
        public static Matrix4x4 identity => new Matrix4x4 { m00 = 1, m11 = 1, m22 = 1, m33 = 1 };

        public float this[int row, int col] { get => this[row + col * 4]; set => this[row + col * 4] = value; }
        public float this[int i]
        {
            get => i switch
            {
                0 => m00, 1 => m10, 2 => m20, 3 => m30, 4 => m01, 5 => m11, 6 => m21, 7 => m31,
                8 => m02, 9 => m12, 10 => m22, 11 => m32, 12 => m03, 13 => m13, 14 => m23, 15 => m33,
                _ => throw new IndexOutOfRangeException()
            };
            set
            {
                switch (i)
                {
                    case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
                    case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
                    case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
                    case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }

        public static Matrix4x4 Rotate(Quaternion q)
        {
            float x = q.x, y = q.y, z = q.z, w = q.w;
            var m = identity;
            m.m00 = 1 - 2 * (y * y + z * z); m.m01 = 2 * (x * y - z * w); m.m02 = 2 * (x * z + y * w);
            m.m10 = 2 * (x * y + z * w); m.m11 = 1 - 2 * (x * x + z * z); m.m12 = 2 * (y * z - x * w);
            m.m20 = 2 * (x * z - y * w); m.m21 = 2 * (y * z + x * w); m.m22 = 1 - 2 * (x * x + y * y);
            return m;
        }
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            var m = Rotate(q);
            m.m00 *= s.x; m.m10 *= s.x; m.m20 *= s.x;
            m.m01 *= s.y; m.m11 *= s.y; m.m21 *= s.y;
            m.m02 *= s.z; m.m12 *= s.z; m.m22 *= s.z;
            m.m03 = pos.x; m.m13 = pos.y; m.m23 = pos.z;
            return m;
        }

        public Vector3 MultiplyPoint3x4(Vector3 p) => new Vector3(
            m00 * p.x + m01 * p.y + m02 * p.z + m03,
            m10 * p.x + m11 * p.y + m12 * p.z + m13,
            m20 * p.x + m21 * p.y + m22 * p.z + m23);
        public Vector3 MultiplyVector(Vector3 v) => new Vector3(
            m00 * v.x + m01 * v.y + m02 * v.z,
            m10 * v.x + m11 * v.y + m12 * v.z,
            m20 * v.x + m21 * v.y + m22 * v.z);

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            var r = new Matrix4x4();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
            return r;
        }
        public static Vector4 operator *(Matrix4x4 a, Vector4 v) => new Vector4(
            a.m00 * v.x + a.m01 * v.y + a.m02 * v.z + a.m03 * v.w,
            a.m10 * v.x + a.m11 * v.y + a.m12 * v.z + a.m13 * v.w,
            a.m20 * v.x + a.m21 * v.y + a.m22 * v.z + a.m23 * v.w,
            a.m30 * v.x + a.m31 * v.y + a.m32 * v.z + a.m33 * v.w);

        public float determinant
        {
            get
            {
                float d = 0;
                for (int c = 0; c < 4; c++) d += this[0, c] * Cofactor(0, c);
                return d;
            }
        }
        float Cofactor(int row, int col)
        {
            float[] m = new float[9]; int k = 0;
            for (int i = 0; i < 4; i++)
            {
                if (i == row) continue;
                for (int j = 0; j < 4; j++) if (j != col) m[k++] = this[i, j];
            }
            float det = m[0] * (m[4] * m[8] - m[5] * m[7]) - m[1] * (m[3] * m[8] - m[5] * m[6]) + m[2] * (m[3] * m[7] - m[4] * m[6]);
            return ((row + col) & 1) == 0 ? det : -det;
        }
        public Matrix4x4 inverse
        {
            get
            {
                float det = determinant;
                if (MathF.Abs(det) < 1e-30f) return zero;
                var r = new Matrix4x4();
                for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) r[j, i] = Cofactor(i, j) / det;
                return r;
            }
        }

        /// <summary>
        /// Here == compares all sixteen floats exactly, as Equals does, whereas Unity's operator
        /// compares the columns as Vector4 values, which tolerates tiny differences.
        /// </summary>
        public static bool operator ==(Matrix4x4 a, Matrix4x4 b) => a.Equals(b);
        public static bool operator !=(Matrix4x4 a, Matrix4x4 b) => !a.Equals(b);
        public bool Equals(Matrix4x4 o) { for (int i = 0; i < 16; i++) if (this[i] != o[i]) return false; return true; }
        public override bool Equals(object o) => o is Matrix4x4 m && Equals(m);
        public override int GetHashCode() { var h = new HashCode(); for (int i = 0; i < 16; i++) h.Add(this[i]); return h.ToHashCode(); }
        public override string ToString()
        {
            var s = new System.Text.StringBuilder();
            for (int i = 0; i < 4; i++) s.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0:F5}\t{1:F5}\t{2:F5}\t{3:F5}\n", this[i, 0], this[i, 1], this[i, 2], this[i, 3]);
            return s.ToString();
        }
    }
}
