// Stand-in for the match-three kit's IngredientHolder: the slot modifier that collects ingredients.
/// <summary>Collects the ingredient that reaches its slot, for a compatible goal.</summary>
public class IngredientHolder : ISlotModifier {
    public virtual bool IsCompatibleWithGoal(ILevelGoal goal) {
        return goal is IngredientsGoal;
    }
}
