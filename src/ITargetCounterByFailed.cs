/// <summary>
/// A goal counter that can show its failed state.
/// </summary>
public interface ITargetCounterByFailed
{
    void ShowFailedIfNotComplete();
}
