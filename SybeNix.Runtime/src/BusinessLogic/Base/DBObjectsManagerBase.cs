/*
 * Base for managers bound to one Project, with helpers that turn DataTables into objects. Each row
 * is loaded into a new T whose OwningManager is set. Objects that are still IsEmpty after Load are
 * dropped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Runtime.Code.BusinessLogic.Base;

public abstract class DBObjectsManagerBase
{
    protected DBObjectsManagerBase(Project project)
    {
        Project = project;
    }

    public Project Project { get; }

    public static T[]? LoadArrayFromTable<T>(DBObjectsManagerBase? owningManager, DataTable? table)
        where T : DBObjectBase, new()
    {
        // A null table, a table with no rows, or a table whose rows all load as empty gives null,
        // not an empty array; LoadSimpleArrayFromTable returns [] instead.
        if (table != null && table.Rows.Count > 0)
        {
            List<T> items = [];
            foreach (DataRow row in table.AsEnumerable())
            {
                T obj =
                    new()
                    {
                        OwningManager = owningManager
                    };
                obj.Load(row);
                if (!obj.IsEmpty)
                {
                    items.Add(obj);
                }
            }

            if (items.Count > 0)
            {
                return items.ToArray();
            }
        }

        return null;
    }

    public T[]? LoadArrayFromTable<T>(DataTable? table) where T : DBObjectBase, new()
    {
        return LoadArrayFromTable<T>(this, table);
    }

    public T? LoadObjectFromRow<T>(DataRow? row) where T : DBObjectBase, new()
    {
        if (row != null)
        {
            T obj = new()
            {
                OwningManager = this
            };
            obj.Load(row);
            if (!obj.IsEmpty)
            {
                return obj;
            }
        }

        return null;
    }

    /// <summary>
    /// Reads only column 0 and skips DBNull. The cast is an unboxing, so T must match the stored
    /// type exactly; reading an int column as long throws InvalidCastException.
    /// </summary>
    public static T[] LoadSimpleArrayFromTable<T>(DataTable? table)
    {
        if (table != null && table.Rows.Count > 0)
        {
            List<T> items = [];
            foreach (DataRow row in table.AsEnumerable())
            {
                if (row[0] != DBNull.Value)
                {
                    T var = (T)row[0];
                    items.Add(var);
                }
            }

            if (items.Count > 0)
            {
                return items.ToArray();
            }
        }

        return [];
    }
}
