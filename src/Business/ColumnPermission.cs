/*
 * Holds one column's permission settings: its name, ID, three comma-separated account lists for
 * edit, display and deny, a read-only flag and a sort order. Name, ID and the three lists can be
 * changed after construction, but the read-only flag and the order are fixed by the constructor.
 * The static helpers look up an entry by column ID and compare two entries for sorting.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sysabex.SharePointColumnProtector.Business
{
    /// <summary>
    /// Object for transferring column permissions between the UserControl and the the server
    /// </summary>
    public class ColumnPermission
    {
        private string _editCommaSeparatedAccounts;
        private string _displayCommaSeparatedAccounts;
        private string _denyCommaSeparatedAccounts;
        private string _columnName;
        /// <summary>
        /// Set only by the constructor and exposed without setters, so the read-only flag and the
        /// order cannot change after construction.
        /// </summary>
        private readonly bool _readOnly;
        private Guid _columnID;
        private int _order;

        public string ColumnName
        {
            get { return _columnName; }
            set { _columnName = value; }
        }

        public Guid ColumnID
        {
            get { return _columnID; }
            set { _columnID = value; }
        }

        public string EditCommaSeparatedAccounts
        {
            get { return _editCommaSeparatedAccounts; }
            set { _editCommaSeparatedAccounts = value; }
        }

        public string DisplayCommaSeparatedAccounts
        {
            get { return _displayCommaSeparatedAccounts; }
            set { _displayCommaSeparatedAccounts = value; }
        }

        public string DenyCommaSeparatedAccounts
        {
            get { return _denyCommaSeparatedAccounts; }
            set { _denyCommaSeparatedAccounts = value; }
        }

        public bool ReadOnly { get { return _readOnly; } }

        public int Order { get { return _order; } }

        /// <summary>
        /// Chains to the full constructor with Guid.Empty, three empty account strings, not
        /// read-only and order -1. Among non-read-only entries, -1 sorts ahead of any non-negative
        /// order.
        /// </summary>
        public ColumnPermission(string columnName)
            : this(columnName, Guid.Empty, string.Empty, string.Empty, string.Empty, false, -1)
        {
        }

        public ColumnPermission(string columnName, Guid columnID, string editCommaSeparatedAccounts, string displayCommaSeparatedAccounts,
            string denyCommaSeparatedAccounts, bool readOnly, int order)
        {
            this.EditCommaSeparatedAccounts = editCommaSeparatedAccounts;
            this.DisplayCommaSeparatedAccounts = displayCommaSeparatedAccounts;
            this.DenyCommaSeparatedAccounts = denyCommaSeparatedAccounts;
            this.ColumnName = columnName;
            this.ColumnID = columnID;
            _readOnly = readOnly;
            _order = order;
        }

        /// <summary>
        /// Linear scan that returns the first entry whose ColumnID matches, in list order. It
        /// returns null for an empty list or when nothing matches. A null list throws when foreach
        /// runs. Passing Guid.Empty matches any entry built with the one-argument constructor.
        /// </summary>
        public static ColumnPermission Get(List<ColumnPermission> columnPermissions, Guid columnId)
        {
            foreach (ColumnPermission item in columnPermissions)
            {
                if (item.ColumnID == columnId)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Has the shape of a Comparison, usable with List.Sort. Because false.CompareTo(true) is
        /// negative, writable columns come before read-only ones, and ties fall back to ascending
        /// Order. Example: (ReadOnly false, Order 5) against (true, 1) gives -1, so the writable
        /// column comes first.
        /// </summary>
        public static int SortByReadOnly(ColumnPermission x, ColumnPermission y)
        {
            int result = x.ReadOnly.CompareTo(y.ReadOnly);
            if (result != 0) return result;
            return x.Order.CompareTo(y.Order);
        }
    }
}
