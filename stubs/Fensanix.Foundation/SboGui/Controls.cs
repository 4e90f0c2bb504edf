// Working replacement for the vendor framework's GUI layer: form items and choose-from-lists.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.SboGui.Data;

namespace Fensanix.Foundation.SboGui.Controls
{
    /// <summary>
    /// An item of a form. Code sets its properties freely; what a user does to it (the public
    /// methods named after the action) raises its events and may move the form to Update mode.
    /// </summary>
    public class SboControl
    {
        protected SboControl()
        {
            Visible = true;
            Enabled = true;
            AffectsFormMode = true;
        }

        public string UniqueID { get; internal set; }

        public bool Visible { get; set; }

        public bool Enabled { get; set; }

        public Point Location { get; set; }

        public Size Size { get; set; }

        public int Top
        {
            get { return Location.Y; }
        }

        public int Left
        {
            get { return Location.X; }
        }

        public int Width
        {
            get { return Size.Width; }
        }

        public string LinkTo { get; set; }

        /// <summary>
        /// Whether a user's change of the item moves the form from OK to Update mode.
        /// </summary>
        public bool AffectsFormMode { get; set; }

        public string LocalizationKey { get; set; }

        internal SboForm Form { get; set; }

        /// <summary>
        /// One line describing the item as the user sees it.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0,-14}{1,-12}{2}{3}", UniqueID, GetType().Name.Replace("Sbo", ""), Text, Enabled ? "" : "  (disabled)");
        }

        internal virtual string Text
        {
            get { return ""; }
        }

        /// <summary>
        /// Gives the item the text of its localization key, when there is one.
        /// </summary>
        internal virtual void Localize(string text)
        {
        }

        /// <summary>
        /// Throws when the user cannot reach the item.
        /// </summary>
        internal void CheckUsable()
        {
            if (!Visible || !Enabled)
            {
                throw new InvalidOperationException(string.Format("Item {0} is {1}", UniqueID, Visible ? "disabled" : "not visible"));
            }
        }

        internal void UserChanged(int row)
        {
            Form.RaiseItemChanged(this, row);
        }
    }

    public class SboButtonEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// A button. Unless its click is cancelled, button 1 closes a form in OK mode and button 2
    /// closes the form, as the client does.
    /// </summary>
    public class SboButton : SboControl
    {
        public string Caption { get; set; }

        public event EventHandler<SboButtonEventArgs> Click;

        public void PerformClick()
        {
            CheckUsable();
            var e = new SboButtonEventArgs();
            if (Click != null)
            {
                Click(this, e);
            }
            if (!e.Cancel && (UniqueID == "2" || UniqueID == "1" && Form.FormMode == SboFormMode.fm_OK_MODE))
            {
                Form.Close();
            }
        }

        /// <summary>
        /// Buttons 1 and 2 without a caption of their own show the client's: Find, Add, Update or
        /// OK by the form's mode, and Cancel.
        /// </summary>
        internal override string Text
        {
            get
            {
                string system = UniqueID == "2" ? "Cancel" : Form.FormMode.ToString().Replace("fm_", "").Replace("_MODE", "");
                return "[" + (Caption ?? (UniqueID == "1" || UniqueID == "2" ? system : "")) + "]";
            }
        }

        internal override void Localize(string text)
        {
            Caption = text ?? Caption;
        }
    }

    public class SboStaticText : SboControl
    {
        public string Caption { get; set; }

        internal override string Text
        {
            get { return Caption; }
        }

        internal override void Localize(string text)
        {
            Caption = text ?? Caption;
        }
    }

    /// <summary>
    /// A one-line text field, bound to a user data source or holding its own value.
    /// </summary>
    public class SboEditText : SboControl
    {
        #region Private members

        private string m_value = "";
        private SboUserDataSource m_dataSource;
        private string m_chooseFromListUid;
        private string m_chooseFromListAlias;

        #endregion

        public string Value
        {
            get { return m_dataSource == null ? m_value : m_dataSource.Value; }
            set
            {
                if (m_dataSource == null)
                {
                    m_value = value ?? "";
                }
                else
                {
                    m_dataSource.Value = value;
                }
            }
        }

        public event EventHandler<SboChooseFromListEventArgs> ChooseFromList;

        public event EventHandler<ItemEventArgs> Validate;

        public event EventHandler<KeyDownEventArgs> KeyDown;

        public void BindToUserDataSource(string userDataSourceUid)
        {
            m_dataSource = Form.UserDataSources.Get(userDataSourceUid);
        }

        /// <summary>
        /// Binds the field to a column of a database table; without a table name, to the user data
        /// source named by the alias (the only binding kept here).
        /// </summary>
        public void BindToDataSource(string tableName, string alias)
        {
            if (!string.IsNullOrEmpty(tableName))
            {
                throw new NotSupportedException("Fields are bound to user data sources only.");
            }
            BindToUserDataSource(alias);
        }

        public void SetChooseFromList(string chooseFromListUid, string alias)
        {
            m_chooseFromListUid = chooseFromListUid;
            m_chooseFromListAlias = alias;
        }

        /// <summary>
        /// The user types the text, key by key, and leaves the field; when its validation refuses
        /// the value, the old one comes back and false is returned.
        /// </summary>
        public bool Type(string text)
        {
            CheckUsable();
            string old = Value;
            for (int i = 0; i < text.Length; i++)
            {
                Value = text.Substring(0, i + 1);
                RaiseKeyDown(text[i]);
            }
            Value = text;
            var before = new ItemEventArgs(true, true, 0);
            if (Validate != null)
            {
                Validate(this, before);
            }
            if (!before.ActionSucces)
            {
                Value = old;
                return false;
            }
            if (Validate != null)
            {
                Validate(this, new ItemEventArgs(false, true, 0));
            }
            UserChanged(0);
            return true;
        }

        /// <summary>
        /// The user presses a key in the field.
        /// </summary>
        public void PressKey(int key)
        {
            CheckUsable();
            RaiseKeyDown(key);
        }

        /// <summary>
        /// The user opens the field's choose-from-list and picks the row with this key.
        /// </summary>
        public void PickFromList(string key)
        {
            CheckUsable();
            if (ChooseFromList != null)
            {
                ChooseFromList(this, new SboChooseFromListEventArgs(true, null, 0, null, null, null));
            }
            SboChooseFromListEventArgs after = Form.ChooseFromLists.Get(m_chooseFromListUid).Choose(m_chooseFromListAlias, key, null, 0);
            if (ChooseFromList != null)
            {
                ChooseFromList(this, after);
            }
        }

        internal override string Text
        {
            get { return "= " + Value; }
        }

        private void RaiseKeyDown(int key)
        {
            if (KeyDown != null)
            {
                KeyDown(this, new KeyDownEventArgs(true, key, null));
                KeyDown(this, new KeyDownEventArgs(false, key, null));
            }
        }
    }

    public class SboMultiLineEditText : SboControl
    {
        private string m_value = "";

        public string Value
        {
            get { return m_value; }
            set { m_value = value ?? ""; }
        }

        public void Type(string text)
        {
            CheckUsable();
            Value = text;
            UserChanged(0);
        }

        internal override string Text
        {
            get { return "= " + Value.Replace("\n", " / "); }
        }
    }

    /// <summary>
    /// The arrow that opens the object whose key is in the item it is linked to.
    /// </summary>
    public class SboLinkedButton : SboControl
    {
        public SboBusinessObjectType LinkedBusinessObject { get; set; }

        public void Press()
        {
            CheckUsable();
            var field = (SboEditText)Form.Controls.Find(LinkTo);
            BusinessObjectTables.Open(Form, LinkedBusinessObject, field.Value);
        }
    }

    /// <summary>
    /// Progress shown in the client's status bar.
    /// </summary>
    public class SboProgressBar : IDisposable
    {
        private readonly SboHost m_host;
        private readonly string m_text;
        private readonly int m_maximum;
        private int m_value;

        internal SboProgressBar(SboHost host, string text, int maximum)
        {
            m_host = host;
            m_text = text;
            m_maximum = maximum;
        }

        public int Value
        {
            get { return m_value; }
            set
            {
                m_value = value;
                m_host.Output.WriteLine("Progress: {0} {1}/{2}", m_text, value, m_maximum);
            }
        }

        public void Stop()
        {
            m_host.Output.WriteLine("Progress: {0} done", m_text);
        }

        public void Dispose()
        {
        }
    }

    public enum SboConditionOperation
    {
        co_EQUAL,
        co_NOT_EQUAL,
        co_IS_NULL,
        co_NOT_NULL
    }

    public enum SboConditionReleationship
    {
        cr_AND
    }

    /// <summary>
    /// Conditions on the rows a choose-from-list offers, all of which must hold.
    /// </summary>
    public class SboConditionCollection
    {
        private readonly List<Tuple<string, SboConditionOperation, string>> m_conditions = new List<Tuple<string, SboConditionOperation, string>>();

        public void Add(string alias, SboConditionOperation operation, string value)
        {
            m_conditions.Add(Tuple.Create(alias, operation, value));
        }

        public void Add(string alias, SboConditionOperation operation, string value, SboConditionReleationship relationship)
        {
            Add(alias, operation, value);
        }

        /// <summary>
        /// Replaces the condition on the alias.
        /// </summary>
        public void ChangeCondition(string alias, SboConditionOperation operation, string value)
        {
            m_conditions.RemoveAll(c => c.Item1 == alias);
            Add(alias, operation, value);
        }

        internal string ToSql(IDbCommand command)
        {
            return string.Join(" AND ", m_conditions.Select(c =>
            {
                string column = "\"" + c.Item1 + "\"";
                switch (c.Item2)
                {
                    case SboConditionOperation.co_IS_NULL:
                        return column + " IS NULL";
                    case SboConditionOperation.co_NOT_NULL:
                        return column + " IS NOT NULL";
                    default:
                        IDbDataParameter parameter = command.CreateParameter();
                        parameter.ParameterName = "@c" + command.Parameters.Count.ToString(CultureInfo.InvariantCulture);
                        parameter.Value = c.Item3;
                        command.Parameters.Add(parameter);
                        return column + "::text " + (c.Item2 == SboConditionOperation.co_EQUAL ? "= " : "<> ") + parameter.ParameterName;
                }
            }).DefaultIfEmpty("TRUE"));
        }
    }

    /// <summary>
    /// A list of the objects of one type, limited by conditions, that a user picks from.
    /// </summary>
    public class SboChooseFromList
    {
        private readonly SboForm m_form;
        private readonly SboBusinessObjectType m_objectType;

        internal SboChooseFromList(SboForm form, SboBusinessObjectType objectType)
        {
            m_form = form;
            m_objectType = objectType;
            Conditions = new SboConditionCollection();
        }

        public SboConditionCollection Conditions { get; private set; }

        /// <summary>
        /// Reads the rows the list offers, shows their keys and returns the after event for the
        /// row whose alias column holds the key; a key not offered picks nothing.
        /// </summary>
        internal SboChooseFromListEventArgs Choose(string alias, string key, string columnId, int row)
        {
            string[] table = BusinessObjectTables.Get(m_objectType);
            var rows = new DataTable();
            using (IDbCommand command = m_form.Parent.SboConnection.CreateCommand(""))
            {
                command.CommandText = string.Format("SELECT * FROM \"{0}\" WHERE {1} ORDER BY \"{2}\"", table[0], Conditions.ToSql(command), alias);
                using (IDataReader reader = command.ExecuteReader())
                {
                    rows.Load(reader);
                }
            }
            m_form.Parent.Host.Output.WriteLine("Choose from list ({0}): {1}", table[2], string.Join(", ", rows.Rows.Cast<DataRow>().Select(r => r[alias] + " " + r[table[1]])));
            DataRow chosen = rows.Rows.Cast<DataRow>().FirstOrDefault(r => Convert.ToString(r[alias], CultureInfo.InvariantCulture) == key);
            if (chosen == null)
            {
                m_form.Parent.Host.Output.WriteLine("Not in the list: {0}", key);
                return new SboChooseFromListEventArgs(false, columnId, row, null, null, null);
            }
            return new SboChooseFromListEventArgs(false, columnId, row, Convert.ToString(chosen[alias], CultureInfo.InvariantCulture), Convert.ToString(chosen[table[1]], CultureInfo.InvariantCulture), rows);
        }
    }

    public class SboChooseFromListEventArgs : EventArgs
    {
        internal SboChooseFromListEventArgs(bool beforeAction, string columnId, int row, string selectedCodeValue, string selectedNameValue, object selectedObjects)
        {
            BeforeAction = beforeAction;
            ColumnID = columnId;
            Row = row;
            SelectedCodeValue = selectedCodeValue;
            SelectedNameValue = selectedNameValue;
            SelectedObjects = selectedObjects;
        }

        public bool BeforeAction { get; private set; }

        public string ColumnID { get; private set; }

        public int Row { get; private set; }

        public string SelectedCodeValue { get; private set; }

        public string SelectedNameValue { get; private set; }

        /// <summary>
        /// The rows chosen; null when nothing was chosen.
        /// </summary>
        public object SelectedObjects { get; private set; }
    }

    /// <summary>
    /// The ERP table, name column and name of each object type, and what a link to one does.
    /// </summary>
    internal static class BusinessObjectTables
    {
        private static readonly Dictionary<SboBusinessObjectType, string[]> s_tables = new Dictionary<SboBusinessObjectType, string[]>
        {
            { SboBusinessObjectType.cfl_BUSINESS_PARTNERS, new[] { "OCRD", "CardName", "Business partner" } },
            { SboBusinessObjectType.Invoice, new[] { "OINV", "DocNum", "A/R invoice" } },
            { SboBusinessObjectType.cfl_DELIVERY_NOTES, new[] { "ODLN", "DocNum", "Delivery" } },
            { SboBusinessObjectType.SalesOrder, new[] { "ORDR", "DocNum", "Sales order" } },
            { SboBusinessObjectType.cfl_PURCHASE_INVOICES, new[] { "OPCH", "DocNum", "A/P invoice" } },
            { SboBusinessObjectType.cfl_INVENTORY_TRANSFERS, new[] { "OWTR", "DocNum", "Inventory transfer" } },
            { SboBusinessObjectType.cfl_RETURN_REQUEST, new[] { "ORRR", "DocNum", "Return request" } }
        };

        internal static string[] Get(SboBusinessObjectType objectType)
        {
            return s_tables[objectType];
        }

        /// <summary>
        /// Shows which object the client opens for a link.
        /// </summary>
        internal static void Open(SboForm form, SboBusinessObjectType objectType, string key)
        {
            string[] table;
            form.Parent.Host.Output.WriteLine(s_tables.TryGetValue(objectType, out table) && !string.IsNullOrEmpty(key) ? "Opens " + table[2] + " " + key : "Nothing to open");
        }
    }
}
