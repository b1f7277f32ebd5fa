// Stand-in for the Unity engine's Matrix4x4.
namespace UnityEngine
{
    /// <summary>
    /// Only Scale and inverse are present; unlike Unity's Matrix4x4, this stub has no identity, no
    /// indexer, no matrix multiplication and no point or vector transforms, so new Matrix4x4()
    /// gives only the all-zero matrix, as in Unity.
    /// </summary>
    public struct Matrix4x4
    {
        // mRC: row R, column C.
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

        public static Matrix4x4 Scale(Vector3 vector)
        {
            Matrix4x4 m = new Matrix4x4();
            m.m00 = vector.x;
            m.m11 = vector.y;
            m.m22 = vector.z;
            m.m33 = 1f;
            return m;
        }

        // The inverse matrix; all zeros when the matrix cannot be inverted.
        public Matrix4x4 inverse
        {
            get
            {
                float[] a = ToArray();
                float[] inv = new float[16];
                float[] aug = new float[32];
                for (int r = 0; r < 4; r++)
                {
                    for (int c = 0; c < 4; c++)
                    {
                        aug[r * 8 + c] = a[r * 4 + c];
                        aug[r * 8 + 4 + c] = r == c ? 1f : 0f;
                    }
                }
                // Gauss-Jordan elimination with partial pivoting.
                for (int col = 0; col < 4; col++)
                {
                    int pivot = col;
                    for (int r = col + 1; r < 4; r++)
                    {
                        if (System.Math.Abs(aug[r * 8 + col]) > System.Math.Abs(aug[pivot * 8 + col]))
                            pivot = r;
                    }
                    if (aug[pivot * 8 + col] == 0f)
                        return new Matrix4x4();
                    if (pivot != col)
                    {
                        for (int c = 0; c < 8; c++)
                        {
                            float t = aug[col * 8 + c];
                            aug[col * 8 + c] = aug[pivot * 8 + c];
                            aug[pivot * 8 + c] = t;
                        }
                    }
                    float p = aug[col * 8 + col];
                    for (int c = 0; c < 8; c++)
                        aug[col * 8 + c] /= p;
                    for (int r = 0; r < 4; r++)
                    {
                        if (r == col)
                            continue;
                        float f = aug[r * 8 + col];
                        if (f == 0f)
                            continue;
                        for (int c = 0; c < 8; c++)
                            aug[r * 8 + c] -= f * aug[col * 8 + c];
                    }
                }
                for (int r = 0; r < 4; r++)
                {
                    for (int c = 0; c < 4; c++)
                        inv[r * 4 + c] = aug[r * 8 + 4 + c];
                }
                return FromArray(inv);
            }
        }

        // Row-major: index = row * 4 + column.
        private float[] ToArray()
        {
            return new float[]
            {
                m00, m01, m02, m03,
                m10, m11, m12, m13,
                m20, m21, m22, m23,
                m30, m31, m32, m33
            };
        }

        private static Matrix4x4 FromArray(float[] a)
        {
            Matrix4x4 m;
            m.m00 = a[0]; m.m01 = a[1]; m.m02 = a[2]; m.m03 = a[3];
            m.m10 = a[4]; m.m11 = a[5]; m.m12 = a[6]; m.m13 = a[7];
            m.m20 = a[8]; m.m21 = a[9]; m.m22 = a[10]; m.m23 = a[11];
            m.m30 = a[12]; m.m31 = a[13]; m.m32 = a[14]; m.m33 = a[15];
            return m;
        }
    }
}
