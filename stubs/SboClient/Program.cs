// Stand-in for the ERP client: logs on to the company of its config, starts the add-on with the
// plug-in its config names, and reads typed commands, one a line, printing what a user would see.
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Foundation.SboGui;
using Fensanix.Foundation.SboGui.Controls;
using Fensanix.Foundation.SboGui.Controls.ComboBox;
using Fensanix.Foundation.SboGui.Controls.Grid;
using Fensanix.Foundation.SboGui.Controls.Matrix;

namespace SboClient
{
    public class Program
    {
        public static void Main(string[] args)
        {
            LogProvider.SetConsoleAppender(ConfigurationManager.AppSettings["LogLevel"]);
            var client = new Client(ConfigurationManager.AppSettings["CompanyConnectionString"], ConfigurationManager.AppSettings["AddOnPlugin"], Console.Out, Console.ReadLine);
            string line;
            Console.Write("> ");
            while ((line = Console.ReadLine()) != null && client.Execute(line))
            {
                Console.Write("> ");
            }
            client.AddOn.Shutdown();
        }
    }

    /// <summary>
    /// The client with the add-on: carries out what a user does, given as commands.
    /// </summary>
    public class Client
    {
        #region Private members

        private const string HELP = @"Commands (items, matrices and grids by their ID; rows of a matrix count from 1, of a grid from 0):
  menus                          the menu tree
  menu <uid>                     choose a menu entry (1281 find, 1282 add, 1288-1291 next/previous/first/last, 1293 delete row, 1304 refresh)
  show [all]                     the active form (all: hidden items too)
  forms | activate <form> | close   the open forms, activate one, close the active one
  set <item> <text>              type into a field ('set <item>' empties it)
  key <item> <key>               press a key in a field: a character or tab, up, down, home, end
  select <item> [<value>]        pick a value of a combo box (without one, the blank entry)
  click <item>                   press a button
  link <item>                    press a linked button
  choose <item> <key>            choose from the field's list the row with that key
  cell-select <matrix> <row> <column> <value>   pick a combo value in a cell
  cell-choose <matrix> <row> <column> <key>     choose from the cell's list
  cell-click | cell-dblclick <matrix> <row> [<column>]   click a cell (no column: the row), e.g. before menu 1293
  cell-link <matrix|grid> <row> <column>        press the link arrow in a cell
  rightclick <matrix> <row>
  rows <grid> <row>[,<row>...]   select grid rows
  quit";

        private readonly TextWriter m_output;

        #endregion

        public Client(string connectionString, string pluginType, TextWriter output, Func<string> readAnswer)
        {
            m_output = output;
            AddOn = new SboAddOn(connectionString, new SboHost(output, readAnswer));
            AddOn.LoadPlugin(Type.GetType(pluginType, true));
            m_output.WriteLine("Connected; type help for the commands");
        }

        public SboAddOn AddOn { get; private set; }

        /// <summary>
        /// Carries out one command; false when the user quits.
        /// </summary>
        public bool Execute(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return true;
            }
            string Arg(int index) => index < words.Length ? words[index] : null;
            string Rest(int index) => string.Join(" ", words.Skip(index));
            SboForm form = AddOn.ActiveForm;
            try
            {
                switch (words[0].ToLowerInvariant())
                {
                    case "quit":
                        return false;
                    case "help":
                        m_output.WriteLine(HELP);
                        break;
                    case "menus":
                        foreach (MenuEntry entry in AddOn.RootMenu.Entries)
                        {
                            ShowMenu(entry, "");
                        }
                        break;
                    case "menu":
                        AddOn.ActivateMenu(Arg(1));
                        break;
                    case "forms":
                        foreach (SboForm open in AddOn.Forms.Reverse())
                        {
                            m_output.WriteLine("{0} {1} '{2}'{3}", open.UniqueID, open.FormType, open.Title, open == form ? " (active)" : "");
                        }
                        break;
                    case "activate":
                        AddOn.ActivateForm(AddOn.Forms.First(f => f.UniqueID == Arg(1)));
                        break;
                    case "close":
                        form.Close();
                        break;
                    case "show":
                        Show(form, Arg(1) == "all");
                        break;
                    case "set":
                        var multiLine = Item(form, Arg(1)) as SboMultiLineEditText;
                        if (multiLine != null)
                        {
                            multiLine.Type(Rest(2));
                        }
                        else if (!Item<SboEditText>(form, Arg(1)).Type(Rest(2)))
                        {
                            m_output.WriteLine("Value refused");
                        }
                        break;
                    case "key":
                        Item<SboEditText>(form, Arg(1)).PressKey(Key(Arg(2)));
                        break;
                    case "select":
                        Item<SboComboBox>(form, Arg(1)).Choose(words.Length > 2 ? Rest(2) : " ");
                        break;
                    case "click":
                        Item<SboButton>(form, Arg(1)).PerformClick();
                        break;
                    case "link":
                        Item<SboLinkedButton>(form, Arg(1)).Press();
                        break;
                    case "choose":
                        Item<SboEditText>(form, Arg(1)).PickFromList(Rest(2));
                        break;
                    case "cell-select":
                        Item<SboMatrix>(form, Arg(1)).ChooseCell(Arg(3), int.Parse(Arg(2)), Rest(4));
                        break;
                    case "cell-choose":
                        Item<SboMatrix>(form, Arg(1)).PickFromListCell(Arg(3), int.Parse(Arg(2)), Rest(4));
                        break;
                    case "cell-click":
                        var clicked = Item<SboMatrix>(form, Arg(1));
                        clicked.ClickCell(Arg(3) ?? clicked.Columns[0].UniqueID, int.Parse(Arg(2)));
                        break;
                    case "cell-dblclick":
                        var doubleClicked = Item<SboMatrix>(form, Arg(1));
                        doubleClicked.DoubleClickCell(Arg(3) ?? doubleClicked.Columns[0].UniqueID, int.Parse(Arg(2)));
                        break;
                    case "cell-link":
                        var grid = Item(form, Arg(1)) as SboGrid;
                        if (grid != null)
                        {
                            grid.PressLink(Arg(3), int.Parse(Arg(2)));
                        }
                        else
                        {
                            Item<SboMatrix>(form, Arg(1)).PressLink(Arg(3), int.Parse(Arg(2)));
                        }
                        break;
                    case "rightclick":
                        Item<SboMatrix>(form, Arg(1)).RightClickRow(int.Parse(Arg(2)));
                        break;
                    case "rows":
                        Item<SboGrid>(form, Arg(1)).SelectRows((Arg(2) ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray());
                        break;
                    default:
                        m_output.WriteLine("Unknown command; type help");
                        break;
                }
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is ArgumentException || ex is FormatException || ex is NullReferenceException && form == null)
            {
                m_output.WriteLine("Refused: " + (form == null ? "no form is open" : ex.Message));
            }
            catch (Exception ex)
            {
                m_output.WriteLine("Error: " + ex);
            }
            return true;
        }

        #region Private methods

        private void ShowMenu(MenuEntry entry, string indent)
        {
            m_output.WriteLine("{0}{1} {2}", indent, entry.UID, entry.Caption);
            foreach (MenuEntry child in entry.Entries)
            {
                ShowMenu(child, indent + "  ");
            }
        }

        private void Show(SboForm form, bool all)
        {
            m_output.WriteLine("Form {0} {1} '{2}' - {3} mode", form.UniqueID, form.FormType, form.Title, form.FormMode.ToString().Replace("fm_", "").Replace("_MODE", ""));
            foreach (SboControl control in form.Controls)
            {
                // An item is listed when it is visible and not placed at a negative Left or Top,
                // since the client shows a user neither hidden items nor items off the form. With
                // all, hidden and off-form items are listed too.
                if (control.Visible && control.Left >= 0 && control.Top >= 0 || all)
                {
                    m_output.WriteLine("  " + control + (control.Visible ? "" : "  (hidden)"));
                }
            }
        }

        private static SboControl Item(SboForm form, string uniqueId)
        {
            SboControl control = form.Controls.Find(uniqueId);
            if (control == null)
            {
                throw new ArgumentException("No item " + uniqueId + " on the form");
            }
            return control;
        }

        private static T Item<T>(SboForm form, string uniqueId) where T : SboControl
        {
            var control = Item(form, uniqueId) as T;
            if (control == null)
            {
                throw new ArgumentException("Item " + uniqueId + " is not a " + typeof(T).Name.Replace("Sbo", ""));
            }
            return control;
        }

        private static int Key(string key)
        {
            switch ((key ?? "").ToLowerInvariant())
            {
                case "tab": return 9;
                case "end": return 35;
                case "home": return 36;
                case "up": return 38;
                case "down": return 40;
                // Only tab, end, home, up and down have names. Any other word gives the
                // upper-cased code of its first character, so key f1 presses F (70) and key enter
                // presses E (69), while the client passes on whatever key the user presses.
                default: return char.ToUpperInvariant(key[0]);
            }
        }

        #endregion
    }
}
