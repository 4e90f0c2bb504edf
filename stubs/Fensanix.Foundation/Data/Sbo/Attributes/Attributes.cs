// Working replacement for the vendor framework's data layer: mapping attributes.
using System;
using Fensanix.Foundation.Data.Sbo.BusinessObjects.Definitions;

namespace Fensanix.Foundation.Data.Sbo.Attributes
{
    /// <summary>
    /// A value a column may hold, with its display text.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class SboColumnValueAttribute : Attribute
    {
        public SboColumnValueAttribute(string value, string description)
        {
            Value = value;
            Description = description;
        }

        public string Value { get; private set; }

        public string Description { get; private set; }
    }

    /// <summary>
    /// The columns class whose descriptions the generated documentation of a table uses.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SboCertificationDocGenColumnDescrAttribute : Attribute
    {
        public SboCertificationDocGenColumnDescrAttribute(Type columnsType)
        {
            ColumnsType = columnsType;
        }

        public Type ColumnsType { get; private set; }
    }

    /// <summary>
    /// The table a business object is stored in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SboTableDefinitionAttribute : Attribute
    {
        public SboTableDefinitionAttribute(string tableName)
        {
            TableName = tableName;
        }

        public string TableName { get; private set; }
    }

    /// <summary>
    /// The object type written into a document's ObjType column.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SboObjectTypeAttribute : Attribute
    {
        public SboObjectTypeAttribute(string objectType)
        {
            ObjectType = objectType;
        }

        public string ObjectType { get; private set; }
    }

    /// <summary>
    /// The provider that stores a business object.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SboBusinessObjectAttribute : Attribute
    {
        public SboBusinessObjectAttribute(Type providerType, bool isDocument)
        {
            ProviderType = providerType;
            IsDocument = isDocument;
        }

        public Type ProviderType { get; private set; }

        public bool IsDocument { get; private set; }

        public int TordeniaBoStyleVersion { get; set; }
    }

    /// <summary>
    /// Maps a property to a column. With a field type it also defines a user field that the user
    /// field provider creates on the ERP's table.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SboColumnDefinitionAttribute : Attribute
    {
        public SboColumnDefinitionAttribute(string columnName)
        {
            ColumnName = columnName;
        }

        public SboColumnDefinitionAttribute(string columnName, string description, SboFieldType type)
            : this(columnName)
        {
            Description = description;
            FieldType = type;
        }

        public SboColumnDefinitionAttribute(string columnName, string description, SboFieldType type, int size, SboFieldSubType subType)
            : this(columnName, description, type)
        {
            Size = size;
            FieldSubType = subType;
        }

        public string ColumnName { get; private set; }

        public string Description { get; private set; }

        public SboFieldType? FieldType { get; private set; }

        public int Size { get; private set; }

        public bool CanBeNull { get; set; }

        public Type SboBOColumnConverterType { get; set; }

        public SboFieldSubType FieldSubType { get; set; }
    }
}
