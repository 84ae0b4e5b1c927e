// Stand-in for the match-three kit's IChipMix: what two bombs swapped together do.
namespace Yurowm.GameCore {
    /// <summary>Effect of a pair of bombs combined (Project.bombMixes names the pairs).</summary>
    public interface IChipMix {
        /// <summary>Sets off the two bombs a player swapped together.</summary>
        void Mix(IChip first, IChip second);
    }
}
