// Stand-in for the match-three kit's int2: an integer grid position with value equality.
/// <summary>Integer grid position (x to the right, y up). Equal by value; ToString gives "(x, y)", which Parse reads back.</summary>
[System.Serializable]
public class int2 {
    public int x;
    public int y;

    public int2(int x, int y) {
        this.x = x;
        this.y = y;
    }

    public int2(int2 source) {
        x = source.x;
        y = source.y;
    }

    /// <summary>Reads "(x, y)", "x, y" or "x,y".</summary>
    public static int2 Parse(string s) {
        string[] parts = s.Trim().Trim('(', ')').Split(',');
        return new int2(int.Parse(parts[0].Trim()), int.Parse(parts[1].Trim()));
    }

    /// <summary>Steps along the four straight sides: |dx| + |dy|.</summary>
    public int FourSideDistanceTo(int2 other) {
        return System.Math.Abs(x - other.x) + System.Math.Abs(y - other.y);
    }

    public static int2 operator +(int2 a, int2 b) {
        return new int2(a.x + b.x, a.y + b.y);
    }

    public static bool operator ==(int2 a, int2 b) {
        if (ReferenceEquals(a, b)) return true;
        if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
        return a.x == b.x && a.y == b.y;
    }

    public static bool operator !=(int2 a, int2 b) {
        return !(a == b);
    }

    public override bool Equals(object obj) {
        return obj is int2 && this == (int2)obj;
    }

    public override int GetHashCode() {
        return x * 7919 + y;
    }

    public override string ToString() {
        return "(" + x + ", " + y + ")";
    }
}
