// Stand-in for the kit's ISounded interface.
using System.Collections;

/// <summary>Lists the sound names a content plays.</summary>
public interface ISounded {
    IEnumerator GetSoundNames();
}
