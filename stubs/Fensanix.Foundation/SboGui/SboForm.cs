// Working replacement for the vendor framework's GUI layer: forms kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.SboGui.Attributes;
using Fensanix.Foundation.SboGui.Controls;
using Fensanix.Foundation.SboGui.Controls.Matrix;
using Fensanix.Foundation.SboGui.Data;
using Fensanix.Foundation.SboGui.Utilities;

namespace Fensanix.Foundation.SboGui
{
    /// <summary>
    /// A form of the add-on, kept in memory: its items, data sources, data tables,
    /// choose-from-lists, mode and menu state. The virtual On... methods are its events.
    /// </summary>
    public class SboForm
    {
        #region Private members

        private readonly Dictionary<string, bool> m_menus = new Dictionary<string, bool>();
        private bool m_closed;
        internal int m_frozen;

        #endregion

        public SboForm(SboAddOn parent, string formUID, SboForm parentForm)
        {
            Parent = parent;
            UniqueID = formUID;
            ParentForm = parentForm;
            var attribute = (SboFormAttribute)Attribute.GetCustomAttribute(GetType(), typeof(SboFormAttribute));
            FormType = attribute == null ? GetType().Name : attribute.FormType;
            ResourceFileName = attribute == null ? null : attribute.SBOResourceFileName;
            FormMode = SboFormMode.fm_OK_MODE;
            Size = new Size(640, 520);
            Controls = new SboControlCollection(this);
            DataTables = new SboDataTableCollection(this);
            UserDataSources = new SboUserDataSourceCollection();
            ChooseFromLists = new SboChooseFromListCollection(this);
            InternalSboFormObject = new FormObject();
        }

        public SboForm(SboAddOn parent, SboForm parentForm)
            : this(parent, SboApplicationHelper.GetUniqueID(), parentForm)
        {
        }

        #region Properties

        public string UniqueID { get; private set; }

        public string FormType { get; private set; }

        public SboAddOn Parent { get; private set; }

        public SboForm ParentForm { get; private set; }

        public SAPbouiCOM.Form InternalSboFormObject { get; private set; }

        public SboFormMode FormMode { get; set; }

        public string Title { get; set; }

        public string LocalizationKey { get; set; }

        public Point Location { get; set; }

        public Size Size { get; private set; }

        public int Width
        {
            get { return Size.Width; }
        }

        public int Height
        {
            get { return Size.Height; }
        }

        /// <summary>
        /// The button Enter presses.
        /// </summary>
        public string DefButton { get; set; }

        public SboControlCollection Controls { get; private set; }

        public SboDataTableCollection DataTables { get; private set; }

        public SboUserDataSourceCollection UserDataSources { get; private set; }

        public SboChooseFromListCollection ChooseFromLists { get; private set; }

        /// <summary>
        /// The form this one is a dialog of, which waits until it closes.
        /// </summary>
        public SboForm ModalParent { get; private set; }

        /// <summary>
        /// The matrix the user clicked last, whose selected row the delete-row menu removes.
        /// </summary>
        internal SboMatrix LastMatrix { get; set; }

        private string ResourceFileName { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Builds the form; a form with an .srf resource gets its items and data tables from it.
        /// </summary>
        public virtual void Initialize()
        {
            if (ResourceFileName != null)
            {
                LoadFromSrf();
            }
        }

        /// <summary>
        /// Closes the form unless its close event cancels it.
        /// </summary>
        public void Close()
        {
            if (m_closed)
            {
                return;
            }
            var e = new CancelEventArgs();
            OnFormClose(this, e);
            if (!e.Cancel)
            {
                m_closed = true;
                Parent.RemoveForm(this);
            }
        }

        public void EnableMenu(string menuUID)
        {
            m_menus[menuUID] = true;
        }

        public void DisableMenu(string menuUID)
        {
            m_menus[menuUID] = false;
        }

        public string GetLocalizedMessage(string messageKey)
        {
            return Parent.Host.LocalizedText(messageKey);
        }

        /// <summary>
        /// Makes this form a dialog of the parent form: the parent cannot be activated until this
        /// form closes.
        /// </summary>
        public void SetModalForParentForm(SboForm parentForm)
        {
            ModalParent = parentForm;
        }

        #endregion

        #region Events

        protected virtual void OnRefreshPressed(MenuEventArgs e)
        {
        }

        protected virtual void OnAddPressed(bool beforeAction)
        {
        }

        protected virtual void OnFindPressed(bool beforeAction)
        {
        }

        protected virtual void OnFirstRecordPressed(bool beforeAction)
        {
        }

        protected virtual void OnPreviousRecordPressed(bool beforeAction)
        {
        }

        protected virtual void OnNextRecordPressed(bool beforeAction)
        {
        }

        protected virtual void OnLastRecordPressed(bool beforeAction)
        {
        }

        protected virtual void OnFormActivated(SboForm sender)
        {
        }

        protected virtual void OnFormClose(SboForm sender, CancelEventArgs e)
        {
        }

        protected virtual void OnAllItemEvents(ItemEventArgs e)
        {
        }

        protected virtual void OnRightClick(SboForm sender, ItemEventArgs e)
        {
        }

        protected virtual void OnAllMenuEvents(MenuEventArgs e)
        {
        }

        #endregion

        #region Internal members

        internal bool IsMenuEnabled(string menuUID)
        {
            bool enabled;
            return m_menus.TryGetValue(menuUID, out enabled) && enabled;
        }

        internal void RaiseMenuEvent(MenuEventArgs e)
        {
            OnAllMenuEvents(e);
            switch (e.MenuUID)
            {
                case "1281": OnFindPressed(e.BeforeAction); break;
                case "1282": OnAddPressed(e.BeforeAction); break;
                case "1288": OnNextRecordPressed(e.BeforeAction); break;
                case "1289": OnPreviousRecordPressed(e.BeforeAction); break;
                case "1290": OnFirstRecordPressed(e.BeforeAction); break;
                case "1291": OnLastRecordPressed(e.BeforeAction); break;
                case "1304": OnRefreshPressed(e); break;
            }
        }

        /// <summary>
        /// What the client itself does for a system menu entry, between its before and after
        /// events.
        /// </summary>
        internal void DoSystemMenuAction(string menuUID)
        {
            // Only find, add and delete-row change anything here. Next, previous, first and last
            // record (1288 to 1291) and refresh (1304) leave the form as it is, though the client
            // itself would move to another record or reload the current one.
            if (menuUID == "1281")
            {
                FormMode = SboFormMode.fm_FIND_MODE;
            }
            else if (menuUID == "1282")
            {
                FormMode = SboFormMode.fm_ADD_MODE;
            }
            else if (menuUID == "1293" && LastMatrix != null && LastMatrix.GetRealSelectedRow(this) > 0)
            {
                LastMatrix.DeleteRow(LastMatrix.GetRealSelectedRow(this));
                LastMatrix.UserChanged(0);
            }
        }

        internal void RaiseActivated()
        {
            OnFormActivated(this);
        }

        /// <summary>
        /// A user changed an item: OK mode becomes Update mode when the item affects the form mode.
        /// </summary>
        internal void RaiseItemChanged(SboControl control, int row)
        {
            if (control.AffectsFormMode && FormMode == SboFormMode.fm_OK_MODE)
            {
                FormMode = SboFormMode.fm_UPDATE_MODE;
            }
            OnAllItemEvents(new ItemEventArgs(false, true, row));
        }

        internal void RaiseRightClick(int row)
        {
            var e = new ItemEventArgs(true, false, row);
            OnRightClick(this, e);
            OnRightClick(this, new ItemEventArgs(false, false, row));
        }

        /// <summary>
        /// Gives the items the texts of their localization keys; an item whose key has no text
        /// keeps its caption.
        /// </summary>
        internal void Localize()
        {
            Title = Parent.ScreenLocalizer.GetText(LocalizationKey) ?? Title;
            foreach (SboControl control in Controls)
            {
                control.Localize(Parent.ScreenLocalizer.GetText(control.LocalizationKey));
            }
        }

        /// <summary>
        /// Creates the items and data tables of the form's .srf resource: an XML file with
        /// &lt;item uid="..." type="..." caption="..." linkto="..." enabled="..."/&gt; elements (type
        /// Button, EditText, StaticText, ComboBox, Grid, Matrix) and &lt;datatable uid="..."/&gt;
        /// elements.
        /// </summary>
        private void LoadFromSrf()
        {
            string name = GetType().Assembly.GetManifestResourceNames().First(n => n == ResourceFileName || n.EndsWith("." + ResourceFileName));
            XElement srf;
            using (Stream stream = GetType().Assembly.GetManifestResourceStream(name))
            {
                srf = XElement.Load(stream);
            }
            Title = (string)srf.Attribute("title") ?? Title;
            foreach (XElement table in srf.Descendants("datatable"))
            {
                DataTables.Add((string)table.Attribute("uid"));
            }
            // Each item takes only uid, type, caption, linkto and enabled. Its type is a name
            // matched without case to a class called Sbo plus that name, as Button to SboButton.
            // The UI API's .srf form files instead give item types as numbers and also carry
            // sizes, positions and data bindings, and none of these are read here.
            foreach (XElement item in srf.Descendants("item"))
            {
                SboControl control = Controls.Add((string)item.Attribute("uid"), (string)item.Attribute("type"));
                control.Localize((string)item.Attribute("caption"));
                control.LinkTo = (string)item.Attribute("linkto");
                control.Enabled = (bool?)item.Attribute("enabled") ?? true;
            }
        }

        #endregion

        #region Inner classes

        /// <summary>
        /// In the UI API, Form.Settings gives a FormSettings object belonging to the client's form.
        /// Here the form object is its own settings object, with Settings returning this, and
        /// Enabled and MatrixUID only keep the last value assigned.
        /// </summary>
        private class FormObject : SAPbouiCOM.Form, SAPbouiCOM.FormSettings
        {
            public SAPbouiCOM.FormSettings Settings
            {
                get { return this; }
            }

            public bool Enabled { get; set; }

            public string MatrixUID { get; set; }
        }

        #endregion
    }

    /// <summary>
    /// The items of a form, in the order they were added.
    /// </summary>
    public class SboControlCollection : IEnumerable
    {
        private readonly SboForm m_form;
        private readonly List<SboControl> m_controls = new List<SboControl>();

        internal SboControlCollection(SboForm form)
        {
            m_form = form;
        }

        public T Get<T>(string uniqueId) where T : SboControl
        {
            return (T)Find(uniqueId);
        }

        public T Add<T>(string uniqueId) where T : SboControl
        {
            var control = (T)Activator.CreateInstance(typeof(T), true);
            control.Form = m_form;
            control.UniqueID = uniqueId;
            m_controls.Add(control);
            return control;
        }

        public IEnumerator GetEnumerator()
        {
            return m_controls.GetEnumerator();
        }

        /// <summary>
        /// The item with this ID, or null.
        /// </summary>
        public SboControl Find(string uniqueId)
        {
            return m_controls.FirstOrDefault(c => c.UniqueID == uniqueId);
        }

        internal SboControl Add(string uniqueId, string type)
        {
            Type controlType = typeof(SboControl).Assembly.GetTypes().First(t => typeof(SboControl).IsAssignableFrom(t) && string.Equals(t.Name, "Sbo" + type, StringComparison.OrdinalIgnoreCase));
            return (SboControl)typeof(SboControlCollection).GetMethod("Add", new[] { typeof(string) }).MakeGenericMethod(controlType).Invoke(this, new object[] { uniqueId });
        }
    }

    public class SboDataTableCollection
    {
        private readonly SboForm m_form;
        private readonly Dictionary<string, SboDataTable> m_tables = new Dictionary<string, SboDataTable>();

        internal SboDataTableCollection(SboForm form)
        {
            m_form = form;
        }

        public SboDataTable Get(string uniqueId)
        {
            return m_tables[uniqueId];
        }

        public SboDataTable Add(string uniqueId)
        {
            var table = new SboDataTable(m_form, uniqueId);
            m_tables.Add(uniqueId, table);
            return table;
        }
    }

    public class SboUserDataSourceCollection
    {
        private readonly Dictionary<string, SboUserDataSource> m_sources = new Dictionary<string, SboUserDataSource>();

        public SboUserDataSource Add(string uniqueId, SboUserDataSourceDataType dataType)
        {
            var source = new SboUserDataSource(dataType);
            m_sources.Add(uniqueId, source);
            return source;
        }

        internal SboUserDataSource Get(string uniqueId)
        {
            return m_sources[uniqueId];
        }
    }

    public class SboChooseFromListCollection
    {
        private readonly SboForm m_form;
        private readonly Dictionary<string, SboChooseFromList> m_lists = new Dictionary<string, SboChooseFromList>();

        internal SboChooseFromListCollection(SboForm form)
        {
            m_form = form;
        }

        public SboChooseFromList Add(string uniqueId, SboBusinessObjectType objectType, bool multiSelection)
        {
            var list = new SboChooseFromList(m_form, objectType);
            m_lists.Add(uniqueId, list);
            return list;
        }

        internal SboChooseFromList Get(string uniqueId)
        {
            return m_lists[uniqueId];
        }
    }
}
