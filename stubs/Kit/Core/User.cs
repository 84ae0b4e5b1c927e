// Stand-in for the match-three kit's User: a player profile's base (with its per-level statistic).
/// <summary>Base of a player profile.</summary>
public class User {
    /// <summary>What the player did on one level.</summary>
    public class LevelStatistic {
        public int bestScore;
        public bool mapDialogIsPlayed;
        public bool levelDialogIsPlayed;
    }
}
