// Working replacement for the vendor framework's GUI layer: the add-on, its host (the ERP
// client, with its report renderer), menus, plug-ins and localized texts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Globalization;
using Fensanix.Foundation.SboGui.Controls;
using Fensanix.Foundation.SboGui.Forms;

namespace Fensanix.Foundation.SboGui
{
    public enum SboFormMode
    {
        fm_FIND_MODE = 0,
        Find = fm_FIND_MODE,
        fm_OK_MODE = 1,
        Ok = fm_OK_MODE,
        fm_UPDATE_MODE = 2,
        Update = fm_UPDATE_MODE,
        fm_ADD_MODE = 3,
        Add = fm_ADD_MODE,
        NoMode = 4,
        BlockedByMessageBox = 5
    }

    public enum SboStatusBarMessageTime
    {
        bmt_Short = 0,
        Medium = 1,
        Long = 2,
        VeryLong = 3
    }

    public enum SboStatusBarMessageType
    {
        None = 0,
        smt_Warning = 1,
        Warning = smt_Warning,
        smt_Error = 2,
        Error = smt_Error
    }

    /// <summary>
    /// A menu event: raised before the client acts on the menu entry, when Cancel stops it, and
    /// after.
    /// </summary>
    public class MenuEventArgs : EventArgs
    {
        internal MenuEventArgs(string menuUID, bool beforeAction)
        {
            MenuUID = menuUID;
            BeforeAction = beforeAction;
        }

        public string MenuUID { get; private set; }

        public bool BeforeAction { get; private set; }

        public bool Cancel { get; set; }
    }

    /// <summary>
    /// An event of a form item; in the before event, ActionSucces set to false refuses the action.
    /// </summary>
    public class ItemEventArgs : EventArgs
    {
        internal ItemEventArgs(bool beforeAction, bool itemChanged, int row)
        {
            BeforeAction = beforeAction;
            ItemChanged = itemChanged;
            Row = row;
            ActionSucces = true;
        }

        public bool BeforeAction { get; private set; }

        public bool ItemChanged { get; private set; }

        public int Row { get; private set; }

        public bool ActionSucces { get; set; }
    }

    /// <summary>
    /// A key pressed in an item: the character code, or 9 tab, 35 end, 36 home, 38 up, 40 down.
    /// </summary>
    public class KeyDownEventArgs : EventArgs
    {
        internal KeyDownEventArgs(bool beforeAction, int key, string columnId)
        {
            BeforeAction = beforeAction;
            Key = key;
            ColumnId = columnId;
        }

        public bool BeforeAction { get; private set; }

        public int Key { get; private set; }

        public string ColumnId { get; private set; }
    }

    /// <summary>
    /// The client the add-on runs in: where it writes what a user sees and reads a user's answers.
    /// </summary>
    public class SboHost
    {
        #region Private members

        private readonly Func<string> m_readAnswer;

        #endregion

        public SboHost(TextWriter output, Func<string> readAnswer)
        {
            Output = TextWriter.Synchronized(output);
            m_readAnswer = readAnswer;
        }

        /// <summary>
        /// What the client shows: status bar, message boxes, forms.
        /// </summary>
        public TextWriter Output { get; private set; }

        internal Localizer Localizer { get; set; }

        public SboProgressBar CreateProgressBarLocalized(string messageKey, int maximum, bool stoppable)
        {
            return new SboProgressBar(this, LocalizedText(messageKey), maximum);
        }

        /// <summary>
        /// The client's report renderer: says which report, in which layout and with which
        /// parameters, it prints.
        /// </summary>
        public void PrintReport(string reportName, string layout, IDictionary<string, object> parameters)
        {
            Output.WriteLine("Report renderer: prints '{0}' with layout {1}, {2}", reportName, layout ?? "(none configured)",
                string.Join(", ", parameters.Select(p => p.Key + " = " + p.Value)));
        }

        /// <summary>
        /// Sends keystrokes to the client, as if typed.
        /// </summary>
        public void SendKeys(string keys)
        {
            Output.WriteLine("Keys sent: " + keys);
        }

        /// <summary>
        /// Shows a message box and waits for the user's answer: the name of a button or its
        /// number; no answer picks the last button.
        /// </summary>
        internal DialogResult Ask(string message, MessageBoxButtons buttons)
        {
            DialogResult[] choices = buttons == MessageBoxButtons.OK ? new[] { DialogResult.OK }
                : buttons == MessageBoxButtons.OKCancel ? new[] { DialogResult.OK, DialogResult.Cancel }
                : buttons == MessageBoxButtons.YesNo ? new[] { DialogResult.Yes, DialogResult.No }
                : new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
            Output.WriteLine("Message box: {0} [{1}]", message, string.Join("/", choices));
            string answer = (m_readAnswer() ?? "").Trim();
            int number;
            if (int.TryParse(answer, out number) && number >= 1 && number <= choices.Length)
            {
                return choices[number - 1];
            }
            DialogResult result = choices.FirstOrDefault(c => string.Equals(c.ToString(), answer, StringComparison.OrdinalIgnoreCase));
            return result == DialogResult.None ? choices.Last() : result;
        }

        /// <summary>
        /// The text of the key, or the key when it has none.
        /// </summary>
        internal string LocalizedText(string key)
        {
            return Localizer.GetText(key) ?? key;
        }
    }

    /// <summary>
    /// The add-on in the client: its company connection, its plug-ins, the forms it opened, the
    /// menu, the status bar and message boxes.
    /// </summary>
    public class SboAddOn
    {
        #region Private members

        /// <summary>
        /// The client's system menu entries a form can enable.
        /// </summary>
        private static readonly Dictionary<string, string> s_systemMenus = new Dictionary<string, string>
        {
            { "1281", "Find" }, { "1282", "Add" }, { "1288", "Next record" }, { "1289", "Previous record" },
            { "1290", "First record" }, { "1291", "Last record" }, { "1293", "Delete row" }, { "1304", "Refresh" }
        };

        private readonly List<SboAddOnPlugin> m_plugins = new List<SboAddOnPlugin>();
        private readonly List<SboForm> m_forms = new List<SboForm>();

        #endregion

        /// <summary>
        /// Connects the add-on to the company of the connection string.
        /// </summary>
        public SboAddOn(string connectionString, SboHost host)
        {
            TordeniaDbConnectionMgr.GI.ConnectionString = connectionString;
            SboConnection = new SboConnection(connectionString);
            SboConnection.Open();
            Host = host;
            ScreenLocalizer = new Localizer();
            Host.Localizer = ScreenLocalizer;
            FormHelper = new FormHelper();
            Application = new ClientApplication();
            RootMenu = new MenuEntry("43520", "Modules", SAPbouiCOM.BoMenuType.mt_POPUP);
        }

        public FormHelper FormHelper { get; private set; }

        public Localizer ScreenLocalizer { get; private set; }

        public SboConnection SboConnection { get; private set; }

        public SboHost Host { get; private set; }

        public SAPbouiCOM.Application Application { get; private set; }

        /// <summary>
        /// The client's main menu, under which plug-ins add their entries.
        /// </summary>
        public MenuEntry RootMenu { get; private set; }

        /// <summary>
        /// The form the user works in: the last one opened or activated.
        /// </summary>
        public SboForm ActiveForm
        {
            get { return m_forms.LastOrDefault(); }
        }

        public IEnumerable<SboForm> Forms
        {
            get { return m_forms; }
        }

        /// <summary>
        /// Creates the plug-in, gives it the texts of its assembly and lets it add its menu entries.
        /// </summary>
        public SboAddOnPlugin LoadPlugin(Type pluginType)
        {
            var plugin = (SboAddOnPlugin)Activator.CreateInstance(pluginType, this);
            ScreenLocalizer.AddStrings(pluginType.Assembly);
            plugin.InitializePlugin();
            plugin.AddMenuItems(Application, RootMenu, null);
            return plugin;
        }

        /// <summary>
        /// Opens the form: it builds its items and becomes the active form.
        /// </summary>
        public void AddUserForm(SboForm form)
        {
            ScreenLocalizer.AddStrings(form.GetType().Assembly);
            m_forms.Add(form);
            form.Initialize();
            form.Localize();
            if (m_forms.Contains(form))
            {
                Host.Output.WriteLine("Form opened: {0} '{1}' ({2})", form.FormType, form.Title, form.UniqueID);
            }
        }

        /// <summary>
        /// Shows the message in the status bar; an empty message clears it.
        /// </summary>
        public void SetStatusBarMessage(string message, SboStatusBarMessageTime time, SboStatusBarMessageType type)
        {
            if (string.IsNullOrEmpty(message))
            {
                return;
            }
            Host.Output.WriteLine("Status bar [{0}]: {1}", type == SboStatusBarMessageType.None ? "Info" : type.ToString().Replace("smt_", ""), message);
        }

        public void SetStatusBarMessageLocalized(string messageKey, SboStatusBarMessageTime time, SboStatusBarMessageType type)
        {
            SetStatusBarMessage(Host.LocalizedText(messageKey), time, type);
        }

        public void SetStatusBarMessageLocalized(string messageKey, string defaultMessage, SboStatusBarMessageTime time, SboStatusBarMessageType type)
        {
            SetStatusBarMessage(ScreenLocalizer.GetText(messageKey) ?? defaultMessage, time, type);
        }

        public DialogResult ShowMessageBox(string message, MessageBoxButtons buttons)
        {
            return Host.Ask(message, buttons);
        }

        public DialogResult ShowMessageBoxLocalized(string messageKey, MessageBoxButtons buttons)
        {
            return Host.Ask(Host.LocalizedText(messageKey), buttons);
        }

        /// <summary>
        /// The user chooses a menu entry: plug-ins get the event before and after; a system entry
        /// goes to the active form, which must have it enabled, and the client does its part in
        /// between (find and add mode, deleting the selected matrix row).
        /// </summary>
        public void ActivateMenu(string menuUID)
        {
            SboForm form = ActiveForm;
            bool system = s_systemMenus.ContainsKey(menuUID);
            if (system ? form == null || !form.IsMenuEnabled(menuUID) : RootMenu.Find(menuUID) == null)
            {
                Host.Output.WriteLine("Menu {0} is not available", menuUID);
                return;
            }
            var before = new MenuEventArgs(menuUID, true);
            m_plugins.ForEach(p => p.OnMenuEvent(before));
            if (system && !before.Cancel)
            {
                form.RaiseMenuEvent(before);
            }
            if (before.Cancel)
            {
                return;
            }
            if (system)
            {
                form.DoSystemMenuAction(menuUID);
            }
            var after = new MenuEventArgs(menuUID, false);
            m_plugins.ForEach(p => p.OnMenuEvent(after));
            if (system)
            {
                form.RaiseMenuEvent(after);
            }
        }

        /// <summary>
        /// Makes the form the active one and tells it so.
        /// </summary>
        public void ActivateForm(SboForm form)
        {
            if (m_forms.Any(f => f.ModalParent == form))
            {
                Host.Output.WriteLine("Form {0} waits for its dialog to close", form.UniqueID);
                return;
            }
            m_forms.Remove(form);
            m_forms.Add(form);
            form.RaiseActivated();
        }

        /// <summary>
        /// Lets the plug-ins store what they collected before the client ends.
        /// </summary>
        public void Shutdown()
        {
            m_plugins.ForEach(p => p.SaveFeedbackDataToDatabase());
            SboConnection.Dispose();
        }

        #region Internal members

        internal void Register(SboAddOnPlugin plugin)
        {
            m_plugins.Add(plugin);
        }

        internal void RemoveForm(SboForm form)
        {
            m_forms.Remove(form);
            Host.Output.WriteLine("Form closed: {0}", form.UniqueID);
            if (ActiveForm != null)
            {
                ActivateForm(ActiveForm);
            }
        }

        #endregion

        #region Inner classes

        private class ClientApplication : SAPbouiCOM.Application
        {
        }

        #endregion
    }

    /// <summary>
    /// An entry of the client's menu with the entries under it.
    /// </summary>
    public class MenuEntry : SAPbouiCOM.MenuItem
    {
        internal MenuEntry(string uid, string caption, SAPbouiCOM.BoMenuType type)
        {
            UID = uid;
            Caption = caption;
            Type = type;
            Entries = new List<MenuEntry>();
        }

        public string UID { get; private set; }

        public string Caption { get; private set; }

        public SAPbouiCOM.BoMenuType Type { get; private set; }

        public string Image { get; set; }

        public List<MenuEntry> Entries { get; private set; }

        internal MenuEntry Find(string uid)
        {
            return UID == uid ? this : Entries.Select(e => e.Find(uid)).FirstOrDefault(e => e != null);
        }
    }

    /// <summary>
    /// Freezes the drawing of a form until it is disposed.
    /// </summary>
    public class Freezer : IDisposable
    {
        private readonly SboForm m_form;

        public Freezer(SboForm form)
        {
            m_form = form;
            Interlocked.Increment(ref m_form.m_frozen);
        }

        public void Dispose()
        {
            Interlocked.Decrement(ref m_form.m_frozen);
        }
    }

    /// <summary>
    /// Base of the add-on's plug-ins: it adds menu entries and handles their events.
    /// </summary>
    public class SboAddOnPlugin
    {
        public SboAddOnPlugin(SboAddOn addOn)
        {
            AddOn = addOn;
            addOn.Register(this);
        }

        public SboAddOn AddOn { get; private set; }

        public virtual void InitializePlugin()
        {
        }

        public virtual void OnMenuEvent(MenuEventArgs e)
        {
        }

        public virtual void AddMenuItems(SAPbouiCOM.Application application, SAPbouiCOM.MenuItem rootMenuItem, SAPbouiCOM.MenuItem addOnMenuItem)
        {
        }

        /// <summary>
        /// Called when the client ends.
        /// </summary>
        public virtual void SaveFeedbackDataToDatabase()
        {
        }
    }
}

namespace Fensanix.Foundation.SboGui.Forms
{
    /// <summary>
    /// Helper of the add-on for its forms.
    /// </summary>
    public class FormHelper
    {
    }
}

namespace Fensanix.Foundation.SboGui.Attributes
{
    public enum SboFormLoadType
    {
        OnceOnStartup,
        FromXml
    }

    /// <summary>
    /// The form type and menu of a form class; SBOResourceFileName names the embedded .srf file
    /// its items are read from.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SboFormAttribute : Attribute
    {
        public SboFormAttribute(SboFormLoadType loadType, string formType, string menuUID)
        {
            LoadType = loadType;
            FormType = formType;
            MenuUID = menuUID;
        }

        public SboFormLoadType LoadType { get; private set; }

        public string FormType { get; private set; }

        public string MenuUID { get; private set; }

        public string SBOResourceFileName { get; set; }
    }
}

namespace Fensanix.Foundation.SboGui.Utilities
{
    using Fensanix.Foundation.SboGui;

    public static class SboApplicationHelper
    {
        private static int s_lastID;

        /// <summary>
        /// A new unique form ID.
        /// </summary>
        public static string GetUniqueID()
        {
            return "F_" + Interlocked.Increment(ref s_lastID);
        }

        /// <summary>
        /// Adds a menu entry under the parent; an entry with this ID that exists already is kept
        /// when replaceExisting is false and replaced otherwise.
        /// </summary>
        public static SAPbouiCOM.MenuItem AddMenuItem(SAPbouiCOM.Application application, SAPbouiCOM.MenuItem parentMenuItem, string uniqueID, string caption, SAPbouiCOM.BoMenuType type, bool replaceExisting = true)
        {
            var parent = (MenuEntry)parentMenuItem;
            MenuEntry existing = parent.Entries.FirstOrDefault(e => e.UID == uniqueID);
            if (existing != null && !replaceExisting)
            {
                return existing;
            }
            parent.Entries.Remove(existing);
            var entry = new MenuEntry(uniqueID, caption, type);
            parent.Entries.Add(entry);
            return entry;
        }
    }

    public static class LocalizerHelper
    {
        /// <summary>
        /// The text of the key, or the key when it has none.
        /// </summary>
        public static string GetMessage(Localizer localizer, string messageKey)
        {
            return localizer.GetText(messageKey) ?? messageKey;
        }
    }
}

namespace Fensanix.Foundation.Globalization
{
    /// <summary>
    /// Texts of the screens by key, read from the embedded Strings.txt ("key=text" lines) of the
    /// assemblies that use them.
    /// </summary>
    public class Localizer
    {
        private readonly Dictionary<string, string> m_texts = new Dictionary<string, string>();
        private readonly HashSet<Assembly> m_assemblies = new HashSet<Assembly>();

        public void AddStrings(Assembly assembly)
        {
            if (!m_assemblies.Add(assembly))
            {
                return;
            }
            foreach (string name in assembly.GetManifestResourceNames().Where(n => n.EndsWith("Strings.txt")))
            {
                using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        int pos = line.IndexOf('=');
                        if (pos > 0)
                        {
                            m_texts[line.Substring(0, pos).Trim()] = line.Substring(pos + 1).Trim();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The text of the key, or null.
        /// </summary>
        public string GetText(string key)
        {
            string text;
            return key != null && m_texts.TryGetValue(key, out text) ? text : null;
        }
    }
}
