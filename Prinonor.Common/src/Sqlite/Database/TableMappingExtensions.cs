using System;
using SQLite;

namespace Prinonor.Common.Sqlite.Database
{
    public static class TableMappingExtensions
    {
        /// <summary>
        /// The column name sqlite-net maps the property to; throws for a property with no column.
        /// </summary>
        public static string PropertyToColumnName(this TableMapping mapping, string propertyName)
        {
            mapping.RequiresNotNull(nameof(mapping));
            var column = mapping.FindColumnWithPropertyName(propertyName)
                ?? throw new ArgumentException($"{mapping.MappedType.Name}.{propertyName} has no column", nameof(propertyName));
            return column.Name;
        }
    }
}
