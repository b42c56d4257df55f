// Stand-in for SQL Server Compact 4.0: hands the work to SQLite (System.Data.SQLite.EF6).
using System.Collections.Generic;
using System.Data.Entity.Core.Metadata.Edm;
using System.Linq;
using System.Text;

namespace System.Data.Entity.SqlServerCompact
{
    /// <summary>
    /// Writes the SQLite CREATE TABLE script for an EF store model, which the SQLite EF6 provider
    /// does not: keys, foreign keys with ON DELETE CASCADE where the model says so, strings
    /// compared without case as SQL CE does, and a single integer identity key as AUTOINCREMENT.
    /// </summary>
    internal static class SqlCeDdlBuilder
    {
        public static string CreateScript(StoreItemCollection storeItems)
        {
            StringBuilder script = new StringBuilder();
            foreach (EntityContainer container in storeItems.GetItems<EntityContainer>())
            {
                List<AssociationSet> associations = container.BaseEntitySets.OfType<AssociationSet>().ToList();
                foreach (EntitySet entitySet in container.BaseEntitySets.OfType<EntitySet>())
                {
                    if (entitySet.DefiningQuery == null)
                    {
                        AppendTable(script, entitySet, associations);
                    }
                }
            }
            return script.ToString();
        }

        private static void AppendTable(StringBuilder script, EntitySet entitySet, List<AssociationSet> associations)
        {
            EntityType entityType = entitySet.ElementType;
            List<string> lines = new List<string>();
            bool keyInline = false;
            foreach (EdmProperty property in entityType.Properties)
            {
                // An identity column that is not the single key gets no generated values here,
                // unlike SQL CE, where an IDENTITY column need not be the key: SQLite accepts
                // AUTOINCREMENT only on an INTEGER PRIMARY KEY.
                if (entityType.KeyMembers.Count == 1 && entityType.KeyMembers.Contains(property) && IsIdentity(property))
                {
                    lines.Add(Quote(property.Name) + " INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL");
                    keyInline = true;
                }
                else
                {
                    lines.Add(ColumnDefinition(property));
                }
            }
            if (!keyInline && entityType.KeyMembers.Count > 0)
            {
                lines.Add("PRIMARY KEY (" + QuoteList(entityType.KeyMembers.Select(m => m.Name)) + ")");
            }
            foreach (AssociationSet association in associations)
            {
                foreach (ReferentialConstraint constraint in association.ElementType.ReferentialConstraints)
                {
                    if (association.AssociationSetEnds[constraint.ToRole.Name].EntitySet != entitySet)
                    {
                        continue;
                    }
                    EntitySet principal = association.AssociationSetEnds[constraint.FromRole.Name].EntitySet;
                    string line = "FOREIGN KEY (" + QuoteList(constraint.ToProperties.Select(p => p.Name)) + ") REFERENCES "
                        + Quote(TableName(principal)) + " (" + QuoteList(constraint.FromProperties.Select(p => p.Name)) + ")";
                    if (constraint.FromRole.DeleteBehavior == OperationAction.Cascade)
                    {
                        line += " ON DELETE CASCADE";
                    }
                    lines.Add(line);
                }
            }
            script.Append("CREATE TABLE ").Append(Quote(TableName(entitySet))).Append(" (\n    ");
            script.Append(string.Join(",\n    ", lines));
            script.Append("\n);\n");
        }

        private static string ColumnDefinition(EdmProperty property)
        {
            StringBuilder column = new StringBuilder(Quote(property.Name)).Append(' ').Append(property.TypeName);
            bool isString = property.PrimitiveType != null && property.PrimitiveType.PrimitiveTypeKind == PrimitiveTypeKind.String;
            if (isString && property.MaxLength.HasValue && !property.IsMaxLength && !property.IsMaxLengthConstant)
            {
                column.Append('(').Append(property.MaxLength.Value).Append(')');
            }
            if (!property.Nullable)
            {
                column.Append(" NOT NULL");
            }
            if (isString)
            {
                column.Append(" COLLATE NOCASE");
            }
            return column.ToString();
        }

        private static bool IsIdentity(EdmProperty property)
        {
            if (property.StoreGeneratedPattern != StoreGeneratedPattern.Identity || property.PrimitiveType == null)
            {
                return false;
            }
            switch (property.PrimitiveType.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Byte:
                case PrimitiveTypeKind.SByte:
                case PrimitiveTypeKind.Int16:
                case PrimitiveTypeKind.Int32:
                case PrimitiveTypeKind.Int64:
                    return true;
                default:
                    return false;
            }
        }

        private static string TableName(EntitySet entitySet)
        {
            return entitySet.Table ?? entitySet.Name;
        }

        private static string QuoteList(IEnumerable<string> names)
        {
            return string.Join(", ", names.Select(Quote));
        }

        private static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }
}
