// Stand-in for the host program's math types (not the real host): only what the add-in calls.
namespace ABB.Robotics.Math
{
    public struct Vector3
    {
        public double x, y, z;

        public Vector3(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public double SquareLength() => x * x + y * y + z * z;

        public double Length() => System.Math.Sqrt(SquareLength());

        public void Normalize()
        {
            double length = Length();
            x /= length;
            y /= length;
            z /= length;
        }
    }

    public struct Matrix4
    {
        public Vector3 Translation { get; set; }
    }
}
