/*
 * Holds two chips and the mix they make; the nested comparer lets collections treat two holders as
 * equal when their chip names form equal pairs.
 */
using System.Collections.Generic;
using Yurowm.GameCore;

[System.Serializable]
public class BombMix {
    public IChip firstBomb;
    public IChip secondBomb;
    public IChipMix mix;

    public Pair<string> pair {
        get {
            return new Pair<string>(firstBomb.name, secondBomb.name);
        }
    }

    public Pair<IChip> refPair {
        get {
            return new Pair<IChip>(firstBomb, secondBomb);
        }
    }

    public class Comparer : IEqualityComparer<BombMix> {

        public bool Equals(BombMix x, BombMix y) {
            // Compares the name pairs only, ignoring the mix.
            return x.pair == y.pair;
        }

        public int GetHashCode(BombMix obj) {
            return obj.pair.GetHashCode();
        }
    }
}
