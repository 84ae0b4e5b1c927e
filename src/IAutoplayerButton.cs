/// <summary>
/// A control the UI autoplayer can press that is neither a Button nor a Slider.
/// </summary>
public interface IAutoplayerButton
{
    bool IsInteractiveByAutoplayer();
    void ClickByAutoplayer();
}
