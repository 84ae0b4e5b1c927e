// Stand-in for the match-three kit's IChipMix: what two bombs swapped together do.
namespace Yurowm.GameCore {
    /// <summary>Effect of a pair of bombs combined.</summary>
    public interface IChipMix {
    }
}
