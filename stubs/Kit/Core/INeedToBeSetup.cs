// Stand-in for the kit's INeedToBeSetup interface.
/// <summary>Content that is set up once placed: from the design's info, or as a new content.</summary>
public interface INeedToBeSetup {
    void OnSetupByContentInfo(Slot slot, SlotContent info);
    void OnSetup(Slot slot);
}
