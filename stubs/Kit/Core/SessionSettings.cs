// Stand-in for the match-three kit's session settings.
/// <summary>Options of a running session.</summary>
public class SessionSettings {
    /// <summary>Boosters may be used in this session.</summary>
    public bool sBoostersEnable = true;
    /// <summary>The rule may show move hints.</summary>
    public bool showHints = true;
}
