/// <summary>
/// A level rule that answers filter tags, so scene objects can show or hide by the running rule.
/// </summary>
public interface ILevelRuleFiltering
{
    bool CheckFilter(string filter);
}
