// Stand-in for the kit's IAnimated interface.
using System.Collections;

/// <summary>Lists the animation clip names a content plays.</summary>
public interface IAnimated {
    IEnumerator GetAnimationNames();
}
