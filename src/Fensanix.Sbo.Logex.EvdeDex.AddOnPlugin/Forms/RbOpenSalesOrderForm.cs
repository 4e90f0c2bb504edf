/*
 * Shows open sales documents for a chosen warehouse in a multi-select grid and turns the selected
 * rows into pick list proposals. Initialize wires the controls from the SRF, fills the warehouse
 * and dock combo boxes, and loads the grid through LoadFormData, which runs InitializeGrid,
 * LayoutColumns and LayoutTotalGrid in that order. Choosing a warehouse reloads the docks and the
 * grid, and refresh reloads the grid; the isLoading flag stops either from reloading while a load
 * is already running. The Generate button reads the selected rows, runs the proposal provider per
 * order or for all orders at once, and reports documents in error. It then opens one or more
 * proposal forms, and finally a form listing documents that got no proposal or only a partial one.
 */
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;
using Fensanix.Foundation.Data.Sbo.DataObjects;
using Fensanix.Foundation.Data.Sbo.Providers;
using Fensanix.Foundation.Data.Sbo.Utilities;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Foundation.Globalization;
using Fensanix.Foundation.SboGui;
using Fensanix.Foundation.SboGui.Attributes;
using Fensanix.Foundation.SboGui.Controls;
using Fensanix.Foundation.SboGui.Controls.ComboBox;
using Fensanix.Foundation.SboGui.Controls.Grid;
using Fensanix.Foundation.SboGui.Data;
using Fensanix.Foundation.SboGui.Utilities;
using Fensanix.Sbo.Logex.AddOn;
using Fensanix.Sbo.Logex.EvdeDex.AddOnPlugin.Definitions;
using Fensanix.Sbo.Logex.AddOn.Forms;
using Fensanix.Sbo.Logex.AddOn.Utilities;
using Fensanix.Sbo.Logex.Data.Providers;
using Fensanix.Sbo.Logex.Gui;
using SAPbouiCOM;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Transactions;
using System.Windows.Forms;

namespace Fensanix.Sbo.Logex.EvdeDex.AddOnPlugin.Forms
{
    /// <summary>
    /// Ties the class to its form type and menu ID, and names the embedded SRF resource that
    /// defines the controls and data table whose IDs are kept in Definitions.
    /// </summary>
    [SboForm(SboFormLoadType.OnceOnStartup, TordeniaFormTypeEvdeDex.OPEN_SALES_ORDERS, TordeniaMenuUIDEvdeDex.OPEN_SALES_ORDERS, SBOResourceFileName = "Fensanix.Sbo.Logex.EvdeDex.AddOnPlugin.Forms.Srf.TordeniaOpenSalesOrderForm.srf")]
    public class RbOpenSalesOrderForm : SboForm
    {
        #region Definitions
        /// <summary>
        /// Logger shared by every instance, keyed on this class's type.
        /// </summary>
        private static readonly ILog s_log = LogProvider.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Control and data table IDs as they appear in the SRF; a renamed control there must be
        /// renamed here too, or the Controls.Get lookups in Initialize will not find it.
        /// </summary>
        private static class Definitions
        {
            /// <summary>
            /// Name of Cancel button control in Srf.
            /// </summary>
            public const string BTN_CANCEL_ID = "2";

            /// <summary>
            /// Name of Ok button in Srf.
            /// </summary>
            public const string BTN_OK_ID = "1";

            /// <summary>
            /// Name of Grid object in Srf.
            /// </summary>
            public const string GRID_ID = "GRID_SO";

            /// <summary>
            /// Unique ID of Sales orders datatable as defined in the SRF.
            /// </summary>
            public const string DATA_TABLE_SALES_ORDERS_ID = "DT_OSO";

            /// <summary>
            /// ID of the Generate pick list button.
            /// </summary>
            public const string BTN_GENERATE_PICKLIST_ID = "BTN_GEN_PL";

            /// <summary>
            /// ID of the warehouse combo box; its selection drives both the dock list and the grid
            /// query.
            /// </summary>
            public const string CMB_WAREHOUSE_ID = "CMB_WH";

            /// <summary>
            /// ID of the loading dock combo box; its first entry is a blank value added by
            /// LoadComboBoxDocks.
            /// </summary>
            public const string CMB_DOCK_ID = "CMB_DK";
        }
        #endregion
        private SboGrid m_openSalesOrderGrid;
        private SboButton m_btnCancel;
        private SboButton m_btnOk;
        private SboButton m_btnGeneratePickList;
        private SboDataTable m_openSalesOrdersDataTable;
        private SboComboBox m_cmbWarehouse;
        private SboComboBox m_cmbDock;
        /// <summary>
        /// Unique ID of the last Ok or Cancel button pressed, set by their click handlers.
        /// </summary>
        private string m_lastButtonClicked;
        /// <summary>
        /// When true, OnFormClose cancels exactly one close and then resets the flag.
        /// </summary>
        private bool m_suppressNextFormClose;
        /// <summary>
        /// Exists only while pick list generation runs; it is created in the Generate click
        /// handler, advanced by pickListProposalGenerator_ProgressChanged, and disposed and nulled
        /// again before the handler ends.
        /// </summary>
        private SboProgressBar m_progressBar;
        /// <summary>
        /// True while the form is loading data; the refresh and warehouse-select handlers check it
        /// so they do not start a second LoadFormData inside the first.
        /// </summary>
        private bool isLoading;
        /// <summary>
        /// Warehouse code handed to the open sales orders query by InitializeGrid; null means
        /// nothing was selected.
        /// </summary>
        private string warehouse; //odabrani skladiste unutar bex combobox-a, default je prvi
        /// <summary>
        /// One-based grid column position of DocDueDate found by LayoutColumns; LayoutTotalGrid
        /// subtracts one to read the data table column.
        /// </summary>
        private int m_docDueDateColIndex;

        public RbOpenSalesOrderForm(SboAddOn parent, string formUID, SboForm parentForm)
            : base(parent, formUID, parentForm)
        {
        }

        public RbOpenSalesOrderForm(SboAddOn parent, SboForm parentForm)
            : base(parent, parentForm)
        {
        }

        /// <summary>
        /// Binds controls and events, then loads combo boxes and grid data on one shared
        /// connection; isLoading is true for the whole run and is cleared in the finally block even
        /// when loading throws.
        /// </summary>
        public override void Initialize()
        {
            try
            {
                InternalSboFormObject.Settings.Enabled = true;
                isLoading = true;
                base.Initialize();

                FormMode = SboFormMode.Find; //form is initilized in 'FIND' mode, so we dont have the 'ADD' button in menu and toolbar.

                // The combo boxes are set not to affect form mode, so picking a warehouse or dock
                // does not switch the form out of Find mode.
                m_cmbWarehouse = Controls.Get<SboComboBox>(Definitions.CMB_WAREHOUSE_ID);
                m_cmbWarehouse.AffectsFormMode = false;
                m_cmbWarehouse.Select += m_cmbWarehouse_Select;

                m_cmbDock = Controls.Get<SboComboBox>(Definitions.CMB_DOCK_ID);
                m_cmbDock.AffectsFormMode = false;

                m_btnCancel = Controls.Get<SboButton>(Definitions.BTN_CANCEL_ID);
                m_btnCancel.Click += m_btnCancel_Click;

                m_btnGeneratePickList = Controls.Get<SboButton>(Definitions.BTN_GENERATE_PICKLIST_ID);
                m_btnGeneratePickList.Click += m_btnGeneratePickList_Click;

                m_btnOk = Controls.Get<SboButton>(Definitions.BTN_OK_ID);
                m_btnOk.Click += m_btnOk_Click;

                m_openSalesOrdersDataTable = DataTables.Get(Definitions.DATA_TABLE_SALES_ORDERS_ID);
                m_openSalesOrderGrid = Controls.Get<SboGrid>(Definitions.GRID_ID);
                // Multi selection lets several sales documents be passed to pick list generation
                // in one click.
                m_openSalesOrderGrid.SelectionMode = SboGridSelectionMode.Multi;
                m_openSalesOrderGrid.Click += m_openSalesOrderGrid_Click;
                m_openSalesOrderGrid.LinkPressed += m_openSalesOrderGrid_LinkPressed;
                m_openSalesOrderGrid.Visible = true;
                m_openSalesOrderGrid.Enabled = true;

                DisableMenu("1290");
                DisableMenu("1289");
                DisableMenu("1288");
                DisableMenu("1291");
                DisableMenu("1293");

                // One connection serves all three loads. Docks are loaded with false so the dock
                // list is always rebuilt, and this happens before LoadFormData selects the first
                // warehouse.
                using (var dbConn = TordeniaDbConnectionMgr.GI.GetOpenDbConnection(TordeniaDbConnectionType.Internal))
                {
                    LoadComboBoxWarehouses(dbConn);
                    LoadComboBoxDocks(dbConn, false);
                    LoadFormData(dbConn);
                }
                // Form settings are disabled, pointed at the grid, and enabled again;
                // OnRefreshPressed repeats the same steps after every reload.
                InternalSboFormObject.Settings.Enabled = false;
                InternalSboFormObject.Settings.MatrixUID = Definitions.GRID_ID;
                InternalSboFormObject.Settings.Enabled = true;

                EnableMenu("1304");
            }

            finally
            {
                isLoading = false;
            }
        }

        /// <summary>
        /// After the refresh action has run, reloads the grid under a Freezer unless a load is
        /// already running, and points the form settings back at the grid.
        /// </summary>
        protected override void OnRefreshPressed(MenuEventArgs e)
        {
            base.OnRefreshPressed(e);
            if (!e.BeforeAction)
            {
                using (new Freezer(this))
                {
                    InternalSboFormObject.Settings.Enabled = false;

                    if (!isLoading) // prevent unnecessary refreshing of form
                    {
                        LoadFormData();
                    }
     
                    InternalSboFormObject.Settings.MatrixUID = Definitions.GRID_ID;
                    InternalSboFormObject.Settings.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Runs after a warehouse is picked. It rebuilds the dock list only if the new warehouse
        /// has docks; if it has none, the old dock entries stay, the event is cancelled and an
        /// error is shown. The grid is reloaded for the new warehouse in either case, unless a load
        /// is in progress.
        /// </summary>
        private void m_cmbWarehouse_Select(object sender, SboComboBoxEventArgs e)
        {
            if (!e.BeforeAction)
            {
                if (m_cmbWarehouse.Selected != null && !String.IsNullOrEmpty(m_cmbWarehouse.Selected.Value))
                {
                    using (var dbConn = TordeniaDbConnectionMgr.GI.GetOpenDbConnection(TordeniaDbConnectionType.Internal))
                    {
                        // Clears any earlier status message, such as a previous "No loading dock
                        // found".
                        Parent.SetStatusBarMessage("", SboStatusBarMessageTime.Medium, SboStatusBarMessageType.None);
                        if (!LoadComboBoxDocks(dbConn, true))
                        {
                            e.Cancel = true;
                            Parent.SetStatusBarMessageLocalized("Sbo.AddOn.TordeniaOpenSalesOrderForm.NoLoadingDockFound", "No loading dock found.", SboStatusBarMessageTime.VeryLong, SboStatusBarMessageType.Error);                            
                        }
                    }
                    if (!isLoading)
                    {
                        LoadFormData();
                    }
                }
            }
        }

        /// <summary>
        /// Pick list generator event handler for updating the SBO progress bar.
        /// </summary>
        private void pickListProposalGenerator_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Null check because the provider may report progress when no bar is active; the bar
            // is created with a maximum of 100, matching ProgressPercentage.
            if (m_progressBar != null)
            {
                m_progressBar.Value = e.ProgressPercentage;
            }
        }

        /// <summary>
        /// Handles the Click event of the button for generating new Pick lists.
        /// </summary>
        private void m_btnGeneratePickList_Click(object sender, SboButtonEventArgs e)
        {
            // Generates pick list proposals for the selected rows in the chosen warehouse.
            // ClearListOfWhsByOse is called with true on entry and with false in the finally
            // block, so the two calls bracket every path through the method, including early
            // returns and exceptions.
            try
            {
                TordeniaOseWarehouseProvider.ClearListOfWhsByOse(true);

                if (m_cmbWarehouse.Selected != null && !string.IsNullOrEmpty(m_cmbWarehouse.Selected.Value))
                {
                    m_progressBar = Parent.Host.CreateProgressBarLocalized("Logex.AddOn.TordeniaOpenSalesOrderForm.Messages.GeneratingNewPickListProposal", 100, false);

                    string whsCode = m_cmbWarehouse.Selected.Value;
                    // Selected rows become DocumentRef values of object type and DocEntry; an
                    // empty selection skips generation and every follow-up form.
                    Collection<DocumentRef> generateDocumentRefs = GetListOfSalesDocEntries();
                    Collection<DocumentRef> documentsInError = new Collection<DocumentRef>();

                    if (generateDocumentRefs != null && generateDocumentRefs.Count > 0)
                    {
                        Collection<int> listPickListEntries = new Collection<int>();
                        string loadDock = null;
                        bool isProposalPerOrder = true;
                        using (var dbConn = TordeniaDbConnectionMgr.GI.GetOpenDbConnection(TordeniaDbConnectionType.Internal))
                        {
                            TordeniaPickListProposalProvider provider = new TordeniaPickListProposalProvider(dbConn);
                            // When the provider reports grouping off, each order gets its own
                            // proposal run and transaction. Otherwise all selected orders go
                            // through one call in one transaction.
                            isProposalPerOrder = !provider.IsGroupOrders();
                        }
                        // Per-order path: one connection is shared, and each order gets its own
                        // TransactionScope into which the open connection is explicitly enlisted.
                        // An exception on one order logs it, stops the progress bar, shows the
                        // message and returns. Scopes already completed for earlier orders keep
                        // their proposals, and no result forms are opened.
                        if (isProposalPerOrder)
                        {
                            using (var dbConn = TordeniaDbConnectionMgr.GI.GetOpenDbConnection(TordeniaDbConnectionType.Internal))
                            {

                                foreach (DocumentRef item in generateDocumentRefs)
                                {
                                    try
                                    {
                                        var collection = new Collection<DocumentRef>();
                                        collection.Add(item);
                                        using (TransactionScope scope = TordeniaDbConnection.GetNewTransactionScope())
                                        {
                                            dbConn.EnlistTransaction(Transaction.Current);
                                            // The dock is read again for each order. The blank " "
                                            // entry, or no selection, counts as whitespace and
                                            // falls back to the warehouse's first loading dock.
                                            // Once set, loadDock keeps its value for later orders
                                            // unless a dock is selected.
                                            if (m_cmbDock.Selected != null)
                                            {
                                                loadDock = m_cmbDock.Selected.Value.ToString();
                                            }
                                            if (string.IsNullOrWhiteSpace(loadDock))
                                            {
                                                TordeniaOseDockProvider oseDockProvider = new TordeniaOseDockProvider(dbConn);
                                                loadDock = oseDockProvider.GetFirstLoadingDockOfWarehouse(whsCode);
                                            }
                                            Collection<DocumentRef> documentsInErrorTemp = null;
                                            // The provider gets a one-element collection, so each
                                            // transaction covers a single order; the new proposal
                                            // entries are added to the overall list.
                                            foreach (int newPickListEntry in new TordeniaPickListProposalProvider(dbConn).GeneratePickListProposalsForSalesOrders(
                                                    collection, whsCode, loadDock, pickListProposalGenerator_ProgressChanged, null, out documentsInErrorTemp)
                                                    )
                                            {
                                                listPickListEntries.Add(newPickListEntry);
                                            }
                                            if (documentsInError != null)
                                            {
                                                // Errors from each order are merged into
                                                // documentsInError without duplicates, so a document
                                                // is reported at most once.
                                                foreach (DocumentRef documentInError in documentsInErrorTemp)
                                                {
                                                    if (!documentsInError.Contains(documentInError))
                                                    {
                                                        documentsInError.Add(documentInError);
                                                    }
                                                }
                                            }
                                            scope.Complete();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        s_log.Error(ex.Message, ex);
                                        if (m_progressBar != null)
                                        {
                                            m_progressBar.Stop();
                                            m_progressBar.Dispose();
                                            m_progressBar = null;
                                        }
                                        Parent.SetStatusBarMessage(ex.Message, SboStatusBarMessageTime.Medium, SboStatusBarMessageType.Error);
                                        return;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Grouped path: every selected order goes to one provider call inside
                            // a single TransactionScope. The connection is opened inside the
                            // scope, so no explicit enlist call is made here. An exception leaves
                            // the scope without Complete and propagates to the finally block.
                            using (TransactionScope scope = TordeniaDbConnection.GetNewTransactionScope())
                            {
                                using (var dbConn = TordeniaDbConnectionMgr.GI.GetOpenDbConnection(TordeniaDbConnectionType.Internal))
                                {
                                    if (m_cmbDock.Selected != null)
                                    {
                                        loadDock = m_cmbDock.Selected.Value.ToString();
                                    }
                                    if (string.IsNullOrWhiteSpace(loadDock))
                                    {
                                        TordeniaOseDockProvider oseDockProvider = new TordeniaOseDockProvider(dbConn);
                                        loadDock = oseDockProvider.GetFirstLoadingDockOfWarehouse(whsCode);
                                    }
                                    TordeniaPickListProposalProvider provider = new TordeniaPickListProposalProvider(dbConn);
                                    listPickListEntries = provider.GeneratePickListProposalsForSalesOrders(
                                        generateDocumentRefs, whsCode, loadDock, pickListProposalGenerator_ProgressChanged, null, out documentsInError);
                                }
                                scope.Complete();
                            }
                        }
                        // The progress bar is stopped before any message box or form opens;
                        // setting it to null keeps the finally block from stopping it a second
                        // time.
                        if (m_progressBar != null)
                        {
                            m_progressBar.Stop();
                            m_progressBar.Dispose();
                            m_progressBar = null;
                        }
                        // Builds one message from the localized prefix and each failed document.
                        // For two failed entries 101 and 102 the text is the prefix, then " <type>
                        // - 101", then ", <type> - 102", where <type> is localized from
                        // "SboObjectType.<DocType>".
                        if (documentsInError != null && documentsInError.Count > 0)
                        {
                            string documentsWithErrorString = GetLocalizedMessage("Sbo.AddOn.TordeniaOpenSalesOrderForm.SalesDocumentsInError");
                            string delimiter = "";
                            foreach (DocumentRef documentRef in documentsInError)
                            {
                                documentsWithErrorString += String.Format(@"{0} {1} - {2}", delimiter, GetLocalizedMessage(@"SboObjectType." + documentRef.DocType), documentRef.DocEntry.ToString());
                                delimiter = @",";
                            }
                            s_log.Warn(documentsWithErrorString);
                            Parent.ShowMessageBox(documentsWithErrorString, MessageBoxButtons.OK);
                        }

                        // One new proposal opens its detail form, more than one opens the list of
                        // generated proposals, and zero opens neither.
                        if (listPickListEntries.Count == 1)
                        {
                            TordeniaPickListProposalForm pickListProposalForm = new TordeniaPickListProposalForm(
                                Parent, SboApplicationHelper.GetUniqueID(), this);
                            pickListProposalForm.ProposalEntry = listPickListEntries[0];

                            Parent.AddUserForm(pickListProposalForm);
                        }
                        else
                        {
                            if (listPickListEntries.Count > 1)
                            {
                                TordeniaGeneratedPickListProposalForm pickListProposalForm = new TordeniaGeneratedPickListProposalForm(
                                    Parent, SboApplicationHelper.GetUniqueID(), this);
                                pickListProposalForm.ProposalEntries = listPickListEntries;

                                Parent.AddUserForm(pickListProposalForm);
                            }
                        }

                        // Checks the same documents again after generation. Headers with no
                        // proposal and lines with only a partial proposal fill separate tables of
                        // one form, which opens only if either query returned rows.
                        TordeniaCommandProviderInternal commandProvider;
                        using (var dbConn = TordeniaDbConnectionMgr.GI.GetOpenDbConnection(TordeniaDbConnectionType.Internal))
                        {
                            commandProvider = new TordeniaCommandProviderInternal(dbConn);

                            string queryAllSalesDocumentsNoProposalsMade =
                                SboCommands.GetAllSalesDocumentsNoProposalsMade(generateDocumentRefs, CultureInfo.CurrentCulture);
                            bool bDocumentsFound = false;
                            TordeniaSalesNoProposalsMadeForm noProposalsMadeForm = new TordeniaSalesNoProposalsMadeForm(Parent, SboApplicationHelper.GetUniqueID(), this);
                            using (ISboRecordset recordSet = commandProvider.RunQuery(queryAllSalesDocumentsNoProposalsMade))
                            {
                                if (recordSet.RecordCount > 0)
                                {
                                    bDocumentsFound = true;
                                    noProposalsMadeForm.SalesHeaders = SboRecordsetHelper.ConvertRecordsetToDataSet(s_log, recordSet).Tables[0];
                                }
                            }

                            string queryAllSalesDocumentsPartiallyProposalsMade =
                                SboCommands.GetAllSalesDocumentsPartiallyProposalsMade(generateDocumentRefs, CultureInfo.CurrentCulture, dbConn.DbTool);

                            using (ISboRecordset recordSet = commandProvider.RunQuery(queryAllSalesDocumentsPartiallyProposalsMade))
                            {
                                if (recordSet.RecordCount > 0)
                                {
                                    bDocumentsFound = true;
                                    noProposalsMadeForm.SalesLines = SboRecordsetHelper.ConvertRecordsetToDataSet(s_log, recordSet).Tables[0];
                                }
                            }
                            if(bDocumentsFound)
                            {
                                Parent.AddUserForm(noProposalsMadeForm);
                            }
                        }


                        // Returns after a full run; the finally block still runs.
                        return;
                    }

                }
                else
                {
                    // Generation needs a warehouse; without a selection only this message is
                    // shown.
                    Parent.SetStatusBarMessageLocalized("Sbo.AddOn.TordeniaOpenSalesOrderForm.SelectWarehouse", "Please select a warehouse.", SboStatusBarMessageTime.VeryLong, SboStatusBarMessageType.Error);
                }

            }
            finally
            {
                TordeniaOseWarehouseProvider.ClearListOfWhsByOse(false);
                if (m_progressBar != null)
                {
                    m_progressBar.Stop();
                    m_progressBar.Dispose();
                    m_progressBar = null;
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the Ok button.
        /// </summary>
        private void m_btnOk_Click(object sender, SboButtonEventArgs e)
        {
            // The sender is cast to SboButton because this handler is only attached to the Ok
            // button.
            m_lastButtonClicked = ((SboButton)sender).UniqueID;

            try
            {
                // Any exception is logged and shown on the status bar, and e.Cancel is set to stop
                // the Ok action.
                PressOkButton();
            }
            catch (Exception ex)
            {
                s_log.Error(ex.Message, ex);
                Parent.SetStatusBarMessage(ex.Message, SboStatusBarMessageTime.Medium, SboStatusBarMessageType.Error);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Handles the Click event of the Cancel button.
        /// </summary>
        private void m_btnCancel_Click(object sender, SboButtonEventArgs e)
        {
            m_lastButtonClicked = ((SboButton)sender).UniqueID;
            Close();
        }

        /// <summary>
        /// Called when the Add pressed event arrived.
        /// </summary>
        protected override void OnAddPressed(bool beforeAction)
        {
            base.OnAddPressed(beforeAction);
        }

        /// <summary>
        /// Called when form is closing.
        /// </summary>
        protected override void OnFormClose(SboForm sender, CancelEventArgs e)
        {
            // Blocks only one close: the flag is reset in the same step, so the following close
            // proceeds.
            if (m_suppressNextFormClose)
            {
                e.Cancel = true;
                m_suppressNextFormClose = false;
            }
        }

        /// <summary>
        /// After the click, enables Generate only when at least one row is selected.
        /// </summary>
        private void m_openSalesOrderGrid_Click(object sender, SboGridEventArgs e)
        {
            if (!e.BeforeAction)
            {
                int[] selectedRows = m_openSalesOrderGrid.GetSelectedRows();
                m_btnGeneratePickList.Enabled = selectedRows.Length > 0;
            }
        }

        /// <summary>
        /// Before the link is followed, sets the DocEntry column's linked object type from the
        /// row's ObjType, so the link opens a sales order or an invoice to match that row. The grid
        /// row is first mapped to its data table row, since the sortable columns can reorder the
        /// grid.
        /// </summary>
        private void m_openSalesOrderGrid_LinkPressed(object sender, SboLinkPressedEventArgs e)
        {
            if (e.BeforeAction && e.ColumnID == "DocEntry")
            {
                int dataTableQueryRow = m_openSalesOrderGrid.GetDataTableRowIndex(e.Row);
                m_openSalesOrderGrid.Columns.GetColumn<SboGridEditTextColumn>(e.ColumnID).LinkedObjectType = m_openSalesOrdersDataTable.Rows[dataTableQueryRow]["ObjType"].ToString();
            }
        }

        /// <summary>
        /// Setup column appearance properties.
        /// </summary>
        /// <param name="grid"></param>
        private void LayoutColumns(SboGrid grid)
        {
            // Makes every column read-only and sortable, and gives DocEntry, ObjType and
            // DocDueDate their special setup.
            int columnCount = grid.Columns.Count;
            for (int i = 0; i < columnCount; i++)
            {
                SboGridColumn column = grid.Columns[i];
                column.Editable = false;
                column.Sortable = true;
                switch (column.UniqueID)
                {
                    // Sales order is the default link target; m_openSalesOrderGrid_LinkPressed
                    // overrides it per row.
                    case "DocEntry":
                        ((SboGridEditTextColumn)column).LinkedObjectType = SboBusinessObjectTypeHelper.BusinessObjectTypeAsString(SboBusinessObjectType.SalesOrder);
                        break;

                    case "ObjType":
                        // After its type changes to combo box, the column is read again from the
                        // grid before the casts to SboGridComboBoxColumn below.
                        column.InternalSboColumnObject.Type = BoGridColumnType.gct_ComboBox;
                        column = grid.Columns[i];
                        ((SboGridComboBoxColumn)column).DisplayValidValueDescription = true;
                        ((SboGridComboBoxColumn)column).ValidValues.AddLocalizedDescription(
                            ((long)SboBusinessObjectType.SalesOrder).ToString(), string.Format(@"SboObjectType.{0}", (long)SboBusinessObjectType.SalesOrder), Parent.ScreenLocalizer);
                        ((SboGridComboBoxColumn)column).ValidValues.AddLocalizedDescription(
                        ((long)SboBusinessObjectType.Invoice).ToString(), string.Format(@"SboObjectType.{0}", (long)SboBusinessObjectType.Invoice), Parent.ScreenLocalizer);
                        break;
                    case "DocDueDate":
                        // Stored one-based; for example, DocDueDate at index 3 gives 4, so
                        // LayoutTotalGrid reads data table column 3 and styles grid cell column 4.
                        m_docDueDateColIndex = i + 1;
                        break;
                }
            }
        }

        /// <summary>
        /// Setup grid appearance properties.
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="dataTable"></param>
        private void LayoutTotalGrid(SboGrid grid, SboDataTable dataTable)
        {
            // Shows DocDueDate in bold for rows due today and in plain style for all others, using
            // one-based row and column positions for the cell style. The date is compared as text:
            // a value whose ToString equals DateTime.Today.ToString() is bold. A null value leaves
            // that cell's style unchanged.
            using (new Freezer(this))
            {
                int rows = grid.RowCount;
                CommonSetting settings = grid.InternalSboGridObject.CommonSetting;
                for (int row = 0; row < rows; row++)
                {
                    object objValue = dataTable.Rows[row][m_docDueDateColIndex - 1];
                    if (objValue != null)
                    {
                        settings.SetCellFontStyle(row + 1, m_docDueDateColIndex, (objValue.ToString() == DateTime.Today.ToString()) ? BoFontStyle.fs_Bold : BoFontStyle.fs_Plain);
                    }
                }
            }
        }

        /// <summary>
        /// Maps each selected grid row to its data table row and reads ObjType and DocEntry from
        /// it; the result follows the order returned by GetSelectedRows and is empty when nothing
        /// is selected.
        /// </summary>
        private Collection<DocumentRef> GetListOfSalesDocEntries()
        {
            Collection<DocumentRef> selectedDocEntries = new Collection<DocumentRef>();

            int[] selectedRows = m_openSalesOrderGrid.GetSelectedRows();
            for (int i = 0; i < selectedRows.Length; i++)
            {
                int dataTableQueryRow = m_openSalesOrderGrid.GetDataTableRowIndex(selectedRows[i]);
                string docType = m_openSalesOrdersDataTable.GetValue("ObjType", dataTableQueryRow).ToString();
                int docEntry = Convert.ToInt32(m_openSalesOrdersDataTable.GetValue("DocEntry", dataTableQueryRow));
                selectedDocEntries.Add(new DocumentRef(docType, docEntry));
            }
            return selectedDocEntries;
        }

        /// <summary>
        /// Refills the warehouse list from the provider view and disables the combo box when the
        /// view has no records, leaving the list empty.
        /// </summary>
        private void LoadComboBoxWarehouses(TordeniaDbConnection dbConn)
        {
            TordeniaOseWarehouseProvider provider = new TordeniaOseWarehouseProvider(dbConn);

            m_cmbWarehouse.ValidValues.Clear();
            using (var view = provider.GetAllOseWarehousesNotCancelled(true))
            {
                while (!view.EoF)
                {
                    m_cmbWarehouse.ValidValues.Add(view.Code, view.Name);
                    view.MoveNext();
                }
                if (view.RecordCount <= 0)
                {
                    //no data to load - disable the control
                    m_cmbWarehouse.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Loads loading docks for the selected warehouse, or with a null code when none is
        /// selected, limited to the warehouses in VisibleSboWarehouses. With
        /// onlyClearValuesWhenDocksAreFound false, the list is always cleared and restarted with a
        /// blank entry. With true, an empty result keeps the old entries. Returns whether the query
        /// found any dock.
        /// </summary>
        private bool LoadComboBoxDocks(TordeniaDbConnection dbConn, bool onlyClearValuesWhenDocksAreFound)
        {
            bool docksFound = false;
            
            string whsCode = null;     
            if (m_cmbWarehouse.Selected != null)
            {
                whsCode = m_cmbWarehouse.Selected.Value.ToString();
            }

            TordeniaCommandProviderInternal commandProvider = new TordeniaCommandProviderInternal(dbConn);
            string query = SboCommands.GetQueryGetAllDestinationsForPickList(whsCode, LogexGuiData.GI.VisibleSboWarehouses.Keys, dbConn.DbTool);
            using (ISboRecordset recordSet = commandProvider.RunQuery(query))
            {
                docksFound = !recordSet.EoF;

                if (!onlyClearValuesWhenDocksAreFound || docksFound)
                {
                    m_cmbDock.ValidValues.Clear();
                    // The blank entry lets the user choose no dock, which the Generate handler
                    // then replaces with the warehouse's first loading dock.
                    m_cmbDock.ValidValues.Add(" ", " ");
                }

                while (!recordSet.EoF)
                {
                    string code = recordSet.GetTypedValue<string>("Code");
                    string name = recordSet.GetTypedValue<string>("Name");
                    m_cmbDock.ValidValues.Add(code, name);
                    recordSet.MoveNext();
                }
            }

            return docksFound;
        }

        /// <summary>
        /// Opens its own connection for callers outside Initialize, such as refresh and warehouse
        /// select.
        /// </summary>
        private void LoadFormData()
        {
            using (var dbConn = TordeniaDbConnectionMgr.GI.GetOpenDbConnection(TordeniaDbConnectionType.Internal))
            {
                LoadFormData(dbConn);
            }
        }

        /// <summary>
        /// Loads form data.
        /// </summary>
        private void LoadFormData(TordeniaDbConnection dbConn)
        {
            // Reloads the grid for the selected warehouse under a Freezer. On the first load it
            // selects the first warehouse, then keeps isLoading true so handlers triggered during
            // the reload do not reload again. Errors are logged and shown on the status bar rather
            // than rethrown, and the finally block always clears isLoading.
            try
            {
                using (new Freezer(this))
                {
                    //select first by default
                    if (isLoading)
                    {
                        m_cmbWarehouse.SetSelection(0);
                    }
                    isLoading = true;
                    warehouse = null;

                    if (m_cmbWarehouse.Selected != null && !String.IsNullOrEmpty(m_cmbWarehouse.Selected.Value))
                    {
                        warehouse = m_cmbWarehouse.Selected.Value;
                    }
                    InitializeGrid(dbConn);
                    LayoutColumns(m_openSalesOrderGrid);
                    LayoutTotalGrid(m_openSalesOrderGrid, m_openSalesOrdersDataTable);
                }
                isLoading = false;
            }
            catch (Exception ex)
            {
                s_log.Error(ex.Message, ex);
                Parent.SetStatusBarMessage(ex.Message, SboStatusBarMessageTime.Medium, SboStatusBarMessageType.Error);
            }
            finally
            {
                isLoading = false;
            }
        }

        /// <summary>
        /// Handles the Ok button depending on the current form mode.
        /// </summary>
        private void PressOkButton()
        {
            switch (FormMode)
            {
                case SboFormMode.Update:

                    break;

                case SboFormMode.Find:

                    break;

                case SboFormMode.Ok:
                    break;

                case SboFormMode.Add:

                    break;

                case SboFormMode.NoMode:

                    break;

                case SboFormMode.BlockedByMessageBox:

                    break;
            }
        }

        /// <summary>
        /// The provider's query text may hold several batches separated by "\r\nGO\r\n". All but
        /// the last run on the data table before it is bound, and the last runs after binding, so
        /// its result fills the grid. For "A\r\nGO\r\nB", A runs first and B fills the grid; text
        /// without a separator runs only after binding.
        /// </summary>
        private void InitializeGrid(TordeniaDbConnection dbConn)
        {
            TordeniaSalesOrderProvider provider = new TordeniaSalesOrderProvider(Parent.SboConnection);

            string queryOpenSalesOrders = provider.GetOpenSalesOrdersQuery(warehouse);
            string[] queries = queryOpenSalesOrders.Split(new string[] { "\r\nGO\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < queries.Length - 1; ++i)
            {
                m_openSalesOrdersDataTable.ExecuteQuery(queries[i]);
            }
            queryOpenSalesOrders = queries[queries.Length - 1];

            // The localization key is set before the data table is bound and queried, so the
            // column headers can be localized when the columns appear.
            m_openSalesOrderGrid.LocalizationKey = provider.GetOpenSalesOrderScreenLocalizationKey();
            m_openSalesOrderGrid.DataTable(m_openSalesOrdersDataTable);
            m_openSalesOrdersDataTable.ExecuteQuery(queryOpenSalesOrders);
        }
    }
}
