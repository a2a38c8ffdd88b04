// Stand-in for Unity.Mathematics: the quaternion that Hold passes to Instantiate.
namespace Unity.Mathematics
{
    public struct quaternion
    {
        public static quaternion identity => new quaternion();
        public static implicit operator UnityEngine.Quaternion(quaternion q) => UnityEngine.Quaternion.identity;
    }
}
