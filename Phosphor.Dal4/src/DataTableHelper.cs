/*
 * Keeps rows in an in-memory DataTable instead of a database while reusing the SqlHelper fluent
 * calls. where stores a DataTable.Select filter expression in sql, and update and delete only pick
 * a pending action that submit then runs. append adds a row at once from the current field values,
 * and query copies the matching rows into datatable so for_in_rows can walk them.
 */
using System;
using System.Data;

namespace Phosphor.Dal4
{
    public class DataTableHelper : SqlHelper
    {
        public DataTable Table;
        public DataTableHelper(String tablename)
            : base(tablename)
        {
            Table = new DataTable(tablename);
            // Until update or delete picks an action, submit does nothing.
            actiondelegate = new eventdelegate(empty_action);
        }
        //插入数据
        public override SqlHelper append()
        {
            // After an insert the pending action is cleared, so a later submit does not repeat an
            // earlier update or delete.
            actiondelegate = new eventdelegate(empty_event);
            DataRow dr = Table.NewRow();
            foreach (String field in fieldlist)
            {
                dr[field] = this[field];
            }
            Table.Rows.Add(dr);
            onappend();
            return this;
        }
        private delegate void eventdelegate();
        private eventdelegate actiondelegate;
        private void empty_action()
        {
        }
        private void update_action()
        {
            // Here sql holds the filter expression set by where, not SQL text; every matching row
            // receives all current field values inside one edit.
            DataRow[] drs = Table.Select(sql);

            foreach (DataRow dr in drs)
            {
                dr.BeginEdit();
                foreach (String field in fieldlist)
                {
                    dr[field] = this[field];
                }
                dr.EndEdit();
            }
        }
        public override SqlHelper update()
        {
            actiondelegate = new eventdelegate(update_action);
            return this;
        }
        private void delete_action()
        {
            DataRow[] drs = Table.Select(sql);

            foreach (DataRow dr in drs)
            {
                Table.Rows.Remove(dr);
            }
        }
        public override SqlHelper delete()
        {
            actiondelegate = new eventdelegate(delete_action);
            return this;
        }
        public override SqlHelper where(String where)
        {
            sql = where;
            return this;
        }
        //删除、修改数据
        public override void submit()
        {
            actiondelegate();
        }
        private void select_action()
        {
        }
        public override SqlHelper select(String field)
        {
            // Clearing the filter makes a following query return every row of Table.
            sql = null;
            return this;
        }
        public override SqlHelper query()
        {
            for_in_idx = 0;
            // Clone copies only the schema, so datatable starts empty and receives copies of the
            // matching rows' values; editing it leaves Table untouched.
            datatable = Table.Clone();
            DataRow[] drs = Table.Select(sql);
            resultcount = drs.Length;
            foreach (DataRow dr in drs)
            {
                datatable.Rows.Add(dr.ItemArray);
            }
            return this;
        }
        public override Boolean get_first_rows()
        {
            return query().for_in_rows();
        }
    }
}
