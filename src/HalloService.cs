/// <summary>
/// Has no members; all behaviour comes from ALVAVOService.
/// </summary>
public class HalloService : ALVAVOService
{
}
