// Stand-in for Unity's engine, not Unity itself: objects that can be destroyed. The game's own UnityEngine assembly
// replaces it.
namespace UnityEngine
{
    public class Object
    {
        private bool destroyed;
        public virtual string name { get; set; }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object x, Object y) =>
            x is null || x.destroyed ? y is null || y.destroyed : ReferenceEquals(x, y);
        public static bool operator !=(Object x, Object y) => !(x == y);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object obj) => obj.destroyed = true;
    }
}
