using System;

namespace lorlaVel.Connectors.Grid.Custom
{
    /// <summary>
    /// One value of a product field's list (FieldCode such as Attribute1).
    /// </summary>
    public class CustomFieldListValue : IEntity
    {
        public Guid Uid { get; set; }
        public string FieldCode { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
