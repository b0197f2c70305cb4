/*
 * Base for entities identified by a code. Validation adds a broken rule when Code is null or
 * empty, for example "Code is required for Region." for a subclass named Region, then runs the
 * subclass's OnValidate rules.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace lorlaVel.Entities.ModelFramework
{
  public abstract class ModelReferenceEntity : ModelEntity, IReferenceEntity
  {
    #region Constructors

    public ModelReferenceEntity()
    {
    }

    #endregion

    #region IReferenceEntity Implementation
    public abstract string Code { get; set; }

    protected override void Validate()
    {
      if (string.IsNullOrEmpty(Code))
        AddBrokenRule(new BusinessRule("Code is required for " + GetType().Name + "."));

      OnValidate();
    }
    #endregion

  }
}
