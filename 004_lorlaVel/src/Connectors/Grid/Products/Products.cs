/*
 * Grid-side product shapes. Product is one item or service, ProductMatrix names a grid's
 * dimensions through DimensionTitles, and ProductVariant points to both a matrix and a product,
 * each by code and by external id, with its DimensionValues. Supplier and the field schema types
 * carry reference data.
 */
using System;
using System.Collections.Generic;
using lorlaVel.Connectors.Grid.Common.DM;

namespace lorlaVel.Connectors.Grid.Products
{
    public class Product : IEntity
    {
        public Guid Uid { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Alias { get; set; }
        public string Description { get; set; }
        public string SubDescription1 { get; set; }
        public string SubDescription2 { get; set; }
        public string SubDescription3 { get; set; }
        public string DepartmentCode { get; set; }
        public string CategoryCode { get; set; }
        /// <summary>
        /// Price and cost are decimals, so base-ten money amounts are held exactly.
        /// </summary>
        public decimal BasePrice { get; set; }
        public string ExternalId { get; set; }
        public string UnitOfMeasure { get; set; }
        /// <summary>
        /// Unlike the other amounts, this one is nullable, so it may be absent.
        /// </summary>
        public decimal? ProductFormat { get; set; }
        public decimal Cost { get; set; }
        /// <summary>
        /// With both enums at value 0, a default instance is a Product with status Active.
        /// </summary>
        public ProductItemType ItemType { get; set; }
        /// <summary>
        /// Not nullable: if never set, it is DateTime.MinValue.
        /// </summary>
        public DateTime Created { get; set; }
        public bool WebEnabled { get; set; }
        public bool TaxExempt { get; set; }
        public bool NoDiscount { get; set; }
        public ProductStatus Status { get; set; }
        public string MatrixClassCode { get; set; }
        public string SupplierCode { get; set; }
        public decimal Weight { get; set; }
        public bool IsVariant { get; set; }
    }

    public class ProductMatrix : IEntity
    {
        public Guid Uid { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<string> DimensionTitles { get; set; }
        public string ExternalId { get; set; }
    }

    public class ProductVariant : IEntity
    {
        public Guid Uid { get; set; }
        public string ExternalId { get; set; }
        /// <summary>
        /// Stored apart from DimensionValues, so nothing here keeps it equal to the list's length.
        /// </summary>
        public int DimensionCount { get; set; }
        public IList<string> DimensionValues { get; set; }
        /// <summary>
        /// The matrix and the product are each named twice, by code and by external id.
        /// </summary>
        public string MatrixCode { get; set; }
        public string MatrixExternalId { get; set; }
        public string ProductCode { get; set; }
        public string ProductExternalId { get; set; }
    }

    public class Supplier : IEntity
    {
        public Guid Uid { get; set; }
        public string Code { get; set; }
        public string ExternalId { get; set; }
        public string Name { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        /// <summary>
        /// Zip and PostalCode are separate fields, and nothing here keeps them in step.
        /// </summary>
        public string Country { get; set; }
        public string Zip { get; set; }
        public string PostalCode { get; set; }
    }

    public class ProductFieldSchema
    {
        public string Code { get; set; }
    }

    public class ProductFieldSchemaValue
    {
        public string Value { get; set; }
        public string Name { get; set; }
    }
}
