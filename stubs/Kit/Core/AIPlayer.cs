// Stand-in for the match-three kit's AIPlayer: base of the automatic players.
using System.Collections;

/// <summary>An automatic player: the first one suitable for the session runs Work as a coroutine.</summary>
public abstract class AIPlayer {
    public abstract bool IsSuitableFor(SessionInfo session);
    public abstract IEnumerator Work(SessionInfo session);
}
