// Stand-in for the match-three kit's Pair<T>: an unordered pair, equal by value.
namespace Yurowm.GameCore {
    /// <summary>Two values; (a, b) equals (b, a).</summary>
    public class Pair<T> {
        public readonly T a;
        public readonly T b;

        public Pair(T a, T b) {
            this.a = a;
            this.b = b;
        }

        static bool Same(T x, T y) {
            return System.Collections.Generic.EqualityComparer<T>.Default.Equals(x, y);
        }

        public override bool Equals(object obj) {
            Pair<T> other = obj as Pair<T>;
            if (ReferenceEquals(other, null)) return false;
            return (Same(a, other.a) && Same(b, other.b)) || (Same(a, other.b) && Same(b, other.a));
        }

        public override int GetHashCode() {
            return (a == null ? 0 : a.GetHashCode()) ^ (b == null ? 0 : b.GetHashCode());
        }

        public static bool operator ==(Pair<T> x, Pair<T> y) {
            if (ReferenceEquals(x, null)) return ReferenceEquals(y, null);
            return x.Equals(y);
        }

        public static bool operator !=(Pair<T> x, Pair<T> y) {
            return !(x == y);
        }
    }
}
