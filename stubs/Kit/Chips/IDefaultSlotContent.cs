// Stand-in for the match-three kit's IDefaultSlotContent interface.
/// <summary>A content prefab that fills an empty design slot in place of a simple chip when it says so.</summary>
public interface IDefaultSlotContent {
    bool CanBeSetInNewSlot(LevelDesign profile, SlotSettings slot);
}
