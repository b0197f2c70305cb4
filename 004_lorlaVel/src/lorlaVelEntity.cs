using System;
using System.Collections.Generic;
using System.Linq;
using lorlaVel.Entities;

namespace lorlaVel
{
	public abstract class lorlaVelEntity : ExpandableEntity, IbLoyalEntity
	{
		public int Id { get; set; }

		public Guid Uid { get; set; }

		public DateTime? Created { get; set; }

		public DateTime? CreatedLocal { get; set; }

		public DateTime? Updated { get; set; }

		public DateTime? UpdatedLocal { get; set; }

		public long? Revision { get; set; }

		/// <summary>
		/// Searches every class namespace in this assembly containing "lorlaVel.Entities", so
		/// entityName must be the simple type name. Throws rather than returning null when no match
		/// is found.
		/// </summary>
		public static Type GetTypeFromEntityName(string entityName)
		{
			Type type = null;
			IEnumerable<IGrouping<string, Type>> namespaces = typeof(lorlaVelEntity).Assembly.GetTypes().Where(t => t.IsClass && t.Namespace != null && t.Namespace.Contains("lorlaVel.Entities")).GroupBy(t => t.Namespace);
			foreach (var ns in namespaces)
            {
                // Type.GetType without an assembly name looks in the calling assembly and core
                // library, which here is the assembly being scanned.
                type = Type.GetType(ns.Key + "." + entityName);
                if (type != null)
                {
                    return type;
                }
            }

			// Reached on a null or unknown name, or when the assembly has no matching namespaces.
			throw new lorlaVelException($"Unable to get type from lorlaVel entity name: '{entityName}' ");
		}
	}

	public class lorlaVelReferenceEntity : lorlaVelEntity, IbLoyalReferenceEntity
	{
		public string Code { get; set; }
	}
}
