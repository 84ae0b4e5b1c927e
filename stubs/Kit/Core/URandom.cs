// Stand-in for the kit's URandom: the shared random source.
/// <summary>Random numbers; unlike UnityEngine.Random, the int Range includes max.</summary>
public class URandom {
    static URandom _main;
    /// <summary>Shared instance, seeded from the clock.</summary>
    public static URandom main {
        get {
            if (_main == null) _main = new URandom();
            return _main;
        }
    }

    System.Random random = new System.Random();

    /// <summary>Restarts the series from a seed, so a deal can be played again.</summary>
    public void InitState(int seed) {
        random = new System.Random(seed);
    }

    /// <summary>A float in [min, max].</summary>
    public float Range(float min, float max) {
        return min + (float)random.NextDouble() * (max - min);
    }

    /// <summary>An int in [min, max]: both ends included.</summary>
    public int Range(int min, int max) {
        if (max < min) return min;
        return random.Next(min, max + 1);
    }
}
