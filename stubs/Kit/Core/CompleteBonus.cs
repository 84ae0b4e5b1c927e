// Stand-in for the match-three kit's CompleteBonus: what runs between reaching the targets and the win.
using System.Collections;

/// <summary>
/// Runs after every goal is complete and before the win (the design's bonus attribute names the
/// class): Logic runs as a coroutine, then the kit waits for IsComplete.
/// </summary>
public abstract class CompleteBonus {
    internal abstract IEnumerator Logic();
    internal abstract bool IsComplete();

    /// <summary>The bonus named by a design (a class name), or null for none.</summary>
    internal static CompleteBonus Create(string name) {
        return string.IsNullOrEmpty(name) ? null : Yurowm.GameCore.Utils.Create<CompleteBonus>(name);
    }
}
