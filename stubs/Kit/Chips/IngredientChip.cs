// Stand-in for the match-three kit's IngredientChip: a chip that is brought to an ingredient holder.
/// <summary>An ingredient: matches nothing; collected when it reaches an IngredientHolder.</summary>
public class IngredientChip : IChip {
}
