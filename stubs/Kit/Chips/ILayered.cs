// Stand-in for the match-three kit's ILayered interface.
/// <summary>A content that loses a layer per hit and is destroyed by the hit on its last layer.</summary>
public interface ILayered {
    int layer { get; set; }
    int destroyLayerReward { get; }
    int GetLayerCount();
    void OnChangeLayer(int layer);
}
