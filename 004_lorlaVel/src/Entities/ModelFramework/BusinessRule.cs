/*
 * Wraps one read-only text description of a rule that entity validation found broken.
 */
namespace lorlaVel.Entities.ModelFramework
{
  public class BusinessRule
  {
    private readonly string _ruleDescription;

    public BusinessRule(string ruleDescription)
    {
      _ruleDescription = ruleDescription;
    }

    public string RuleDescription
    {
      get { return _ruleDescription; }
    }
  }
}
