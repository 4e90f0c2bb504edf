/*
 * Creates, finds, browses and edits transport orders. Each order groups sales deliveries,
 * warehouse transfers and sales return requests, and carries cost, invoice and status fields.
 * Initialize builds the controls in code and ends by entering find mode. LoadFormData fills the
 * header from a TordeniaTransportOrderRB and the deliveries matrix from a per-order lines query,
 * and EnableControls with EnableControlsByTransportStatus then decide what is editable from the
 * document status, the transport status and the form mode. Edits pass through ContentChanged,
 * which sets m_isContentChanged and can recompute volume, weight, loading length and ship-to
 * address from the listed documents. SaveFormData copies fields and rows into a new or re-read
 * business object inside a transaction and reloads the stored order; a search with several hits
 * swaps the view for a results matrix until a row is chosen.
 */
#region Using Directives

using Fensanix.Foundation;
using Fensanix.Foundation.Data.DbClient;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;
using Fensanix.Foundation.Data.Sbo.BusinessObjects.Convertors;
using Fensanix.Foundation.Data.Sbo.DataObjects;
using Fensanix.Foundation.Data.Sbo.Providers;
using Fensanix.Foundation.Data.Sbo.Utilities;
using Fensanix.Foundation.Data.SqlClient;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Foundation.Globalization;
using Fensanix.Foundation.SboGui;
using Fensanix.Foundation.SboGui.Attributes;
using Fensanix.Foundation.SboGui.Controls;
using Fensanix.Foundation.SboGui.Controls.ComboBox;
using Fensanix.Foundation.SboGui.Controls.Matrix;
using Fensanix.Foundation.SboGui.Data;
using Fensanix.Foundation.SboGui.Utilities;
using Fensanix.Sbo.Logex.AddOn.Forms;
using Fensanix.Sbo.Logex.Data.BusinessObjects.Definitions.Tables;
using Fensanix.Sbo.Logex.Data.DataObjects;
using Fensanix.Sbo.Logex.EvdeDex.AddOnPlugin.Definitions;
using Fensanix.Sbo.Logex.EvdeDex.BusinessObjects;
using Fensanix.Sbo.Logex.EvdeDex.BusinessObjects.Definitions;
using Fensanix.Sbo.Logex.EvdeDex.BusinessObjects.Convertors;
using Fensanix.Sbo.Logex.EvdeDex.DataObjects;
using Fensanix.Sbo.Logex.EvdeDex.Providers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;

#endregion

namespace Fensanix.Sbo.Logex.EvdeDex.AddOnPlugin.Forms
{
    [SboForm(SboFormLoadType.FromXml, TordeniaFormTypeEvdeDex.TRANSPORT_ORDER, TordeniaMenuUIDEvdeDex.TRANSPORT_ORDER)]
    internal partial class RbTransportOrderForm : SboForm
    {
        #region Fields

        /// <summary>
        /// Edit text that Initialize places off-screen at (-110, -10) but leaves enabled.
        /// SetDummyValue writes the current date into it before controls are enabled or the view is
        /// switched, and SwitchVisibilityOfControls never changes its visibility.
        /// </summary>
        private SboEditText m_dummy;
        private SboButton m_okButton;
        private SboButton m_cancelButton;
        /// <summary>
        /// UniqueID of the last of the OK or cancel buttons clicked. OnFormClose skips its save
        /// prompt while this holds the cancel button ID, and the cancel handler sets it back to
        /// null when the click only leaves list mode.
        /// </summary>
        private string m_lastButtonClicked;
        private SboButton m_printTransportOrderButton;
        private SboButton m_calculateTransportCostsButton;
        private SboButton m_chooseFromListButton;
        /// <summary>
        /// Long-text user data source behind the transporter field. The transporter
        /// choose-from-list handler and LoadFormData write the card code here rather than into the
        /// control itself.
        /// </summary>
        private SboUserDataSource m_transporterDataSource;
        private SboChooseFromList m_transporterChooseFromList;
        private SboStaticText m_transporterStaticText;
        private SboLinkedButton m_transporterLinkedButton;
        private SboEditText m_transporterEditText;
        private SboStaticText m_transporterNameStaticText;
        private SboEditText m_transporterNameEditText;
        private SboStaticText m_transportStatusStaticText;
        private SboComboBox m_transportStatusComboBox;
        private SboStaticText m_shipToAddressStaticText;
        private SboMultiLineEditText m_shipToAddressMultiLineEditText;
        private SboStaticText m_totalVolumeStaticText;
        private SboEditText m_totalVolumeEditText;
        private SboStaticText m_totalWeightStaticText;
        private SboEditText m_totalWeightEditText;
        private SboStaticText m_loadingLengthStaticText;
        private SboEditText m_loadingLengthEditText;
        private SboStaticText m_estimatedCostStaticText;
        private SboEditText m_estimatedCostEditText;
        private SboStaticText m_remarksStaticText;
        private SboMultiLineEditText m_remarksMultiLineEditText;
        private SboStaticText m_invoicingStaticText;
        /// <summary>
        /// Holds the chosen invoice's DocEntry for the hidden invoice number field; SaveFormData
        /// and FindTransportOrder read the entry back through that hidden field.
        /// </summary>
        private SboUserDataSource m_invoiceDataSource;
        /// <summary>
        /// Holds the invoice document number shown in the visible invoice field, which is the one
        /// that opens the invoice choose-from-list.
        /// </summary>
        private SboUserDataSource m_invoiceDocNumDataSource;
        private SboChooseFromList m_invoiceChooseFromList;
        private SboStaticText m_invoiceNumberStaticText;
        private SboLinkedButton m_invoiceNumberLinkedButton;
        /// <summary>
        /// Never made visible: it sits at the same position as m_invoiceDocNumberEditText and only
        /// carries the invoice DocEntry through INVOICE_DATA_SOURCE_ID.
        /// </summary>
        private SboEditText m_invoiceNumberEditText;
        private SboEditText m_invoiceDocNumberEditText;
        private SboStaticText m_totalAmountStaticText;
        private SboEditText m_totalAmountEditText;
        private SboStaticText m_amountStaticText;
        private SboEditText m_amountEditText;
        private SboStaticText m_dieselTaxStaticText;
        private SboEditText m_dieselTaxEditText;
        private SboStaticText m_insuranceStaticText;
        private SboEditText m_insuranceEditText;
        private SboStaticText m_extraCostsStaticText;
        private SboEditText m_extraCostsEditText;
        private SboStaticText m_docEntryStaticText;
        private SboEditText m_docEntryEditText;
        private SboStaticText m_statusStaticText;
        private SboComboBox m_statusComboBox;
        private SboStaticText m_loadDateStaticText;
        private SboEditText m_loadDateEditText;
        private SboStaticText m_routeNumberStaticText;
        private SboEditText m_routeNumberEditText;
        private SboStaticText m_secondDeliveryStaticText;
        private SboEditText m_secondDeliveryEditText;
        private SboStaticText m_vertollingStaticText;
        private SboEditText m_vertollingEditText;
        private SboStaticText m_deliveryToIslandStaticText;
        private SboEditText m_deliveryToIslandEditText;
        private SboStaticText m_cashOnDeliveryStaticText;
        private SboEditText m_cashOnDeliveryEditText;
        private SboStaticText m_smallVechileStaticText;
        private SboComboBox m_smallVechileComboBox;
        private SboStaticText m_findStaticText;
        private SboEditText m_findEditText;
        /// <summary>
        /// Rows behind the deliveries matrix. Its columns come from the order lines query that
        /// LoadFormData runs, and table index i is matrix row i + 1.
        /// </summary>
        private SboDataTable m_deliveriesDataTable;
        /// <summary>
        /// Results of FindTransportOrder; StartChooseFromListMode binds the results matrix columns
        /// to its columns by position, not by name.
        /// </summary>
        private SboDataTable m_chooseFromListDataTable;
        private SboMatrix m_deliveriesMatrix;
        private SboMatrix m_chooseFromListMatrix;
        /// <summary>
        /// One choose-from-list per document type. Before a list opens, the matrix handler points
        /// the document entry column at one of these three according to the row's document type.
        /// </summary>
        private SboChooseFromList m_deliveriesMatrixDeliveryNoteChooseFromList;
        private SboChooseFromList m_deliveriesMatrixWhsTransferChooseFromList;
        private SboChooseFromList m_deliveriesMatrixSalesRetReqChooseFromList;
        /// <summary>
        /// Bound to the LineNum column. SaveFormData matches table rows to stored order lines by
        /// this value; rows added through AddAndInitializeNewMatrixRow do not set it, so they
        /// become new lines.
        /// </summary>
        private SboMatrixEditTextColumn m_deliveriesMatrixLineNumberColumn;
        private SboMatrixComboBoxColumn m_deliveriesMatrixDocumentTypeColumn;
        /// <summary>
        /// Linked-button column for the base document's entry. Both its choose-from-list and its
        /// linked business object are switched per row from that row's document type.
        /// </summary>
        private SboMatrixLinkedButtonColumn m_deliveriesMatrixDocEntryColumn;
        private SboMatrixEditTextColumn m_deliveriesMatrixDocNumColumn;
        private SboMatrixEditTextColumn m_deliveriesMatrixDateColumn;
        private SboMatrixLinkedButtonColumn m_deliveriesMatrixCardCodeColumn;
        private SboMatrixEditTextColumn m_deliveriesMatrixCardNameColumn;
        private SboMatrixEditTextColumn m_deliveriesMatrixCountryColumn;
        private SboMatrixEditTextColumn m_deliveriesMatrixCityColumn;
        private SboMatrixEditTextColumn m_deliveriesMatrixZipCodeColumn;
        private SboMatrixEditTextColumn m_deliveriesMatrixStreetColumn;
        /// <summary>
        /// True while the results matrix replaces the order view. The double-click, choose, cancel
        /// and close paths all set it back to false and restore the order view.
        /// </summary>
        private bool m_chooseFromListMode;
        /// <summary>
        /// Carries the answer to the lose-changes prompt from the before event of the add menu to
        /// its after event.
        /// </summary>
        private bool m_newOrderConfirmed;
        /// <summary>
        /// Counts row deletions since the last LoadFormData. While it is above zero, RefreshMatrix
        /// also deletes matrix rows that have no document type selected.
        /// </summary>
        private int m_deliveriesMatrixDeletedLinesCount;
        /// <summary>
        /// Set by ContentChanged on any edit and cleared as the last step of LoadFormData. It
        /// decides whether an order in add mode counts as changed for the save and lose-changes
        /// prompts and for ValidateData.
        /// </summary>
        private bool m_isContentChanged;
        /// <summary>
        /// Computed in EnableControls: true for a new order outside find mode or for an open order
        /// outside find mode. EnableControlsByTransportStatus and OnRightClick require it before
        /// allowing edits.
        /// </summary>
        private bool m_enableEditTransportOrder;
        /// <summary>
        /// The cost request form opened by the calculate button. OnFormActivated checks it on each
        /// activation and, once it is no longer running, applies CalculatedCost and TransporterCode
        /// and drops the reference.
        /// </summary>
        private RbRequestTransportCostsForm m_calculateTransportCostsForm;

        /// <summary>
        /// Convert between business object properties and combo box values in both directions:
        /// LoadFormData converts properties to column values and SaveFormData converts the selected
        /// values back.
        /// </summary>
        private readonly TordeniaTransportStatusRBConvertor m_transportStatusConvertor = new TordeniaTransportStatusRBConvertor();
        private readonly TordeniaDocumentStatusConvertor m_statusConvertor = new TordeniaDocumentStatusConvertor();
        private readonly SboBooleanConvertor m_smallVechileConvertor = new SboBooleanConvertor();
        /// <summary>
        /// Column names passed to the find query and used as titles of the results matrix columns.
        /// TryToFind reads the results table by these names, so the query must return columns with
        /// the same names.
        /// </summary>
        private readonly List<string> m_chooseFromListSelectColumns = new List<string>();

        /// <summary>
        /// Shared logger for the class; SaveFormData, LoadFormData and OnFormClose log caught
        /// exceptions to it at debug level.
        /// </summary>
        private static readonly ILog s_log = LogProvider.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region Properties

        /// <summary>
        /// This class never sets CalculatedCost. OnFormActivated copies it into EstimatedCost of
        /// the current order after the cost request form closes, but only when TransporterCode is
        /// not empty.
        /// </summary>
        public double CalculatedCost { get; set; }

        /// <summary>
        /// The order last loaded by LoadFormData. Its DocEntry drives previous/next navigation, the
        /// availability queries and saving, and its Version is compared with the stored order
        /// before an update.
        /// </summary>
        public TordeniaTransportOrderRB CurrentTransportOrder { get; set; }

        /// <summary>
        /// Starts empty and is set back to empty after use. A non-empty value when the cost request
        /// form has stopped running tells OnFormActivated to apply the calculated cost to the
        /// current order.
        /// </summary>
        public string TransporterCode { get; set; } = "";

        #endregion

        /// <summary>
        /// Constructor taking an explicit form UID; CurrentTransportOrder is set to null so
        /// navigation and saves start with no order.
        /// </summary>
        public RbTransportOrderForm(SboAddOn parent, string formUID, SboForm parentForm)
            : base(parent, formUID, parentForm)
        {
            CurrentTransportOrder = null;
        }

        /// <summary>
        /// Constructor without a form UID; CurrentTransportOrder keeps its default of null.
        /// </summary>
        public RbTransportOrderForm(SboAddOn parent, SboForm parentForm)
            : base(parent, parentForm)
        {
        }

        #region Initialize

        /// <summary>
        /// Builds the form in code: user data sources, the bottom buttons, three columns of header
        /// fields, the deliveries matrix and the hidden results controls. Rows step by
        /// NEXT_CONTROL_HEIGHT (15); the left column runs from y=5 down to y=155 and the deliveries
        /// matrix starts at y=215. It ends by enabling four menus and entering find mode.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Title = @"Transport Order";
            Location = new System.Drawing.Point(400, 100);
            LocalizationKey = @"Logex.AddOn.RbTransportOrderForm";
            // Vertical position of the current row. Every field pair on one row shares it, and it
            // only increases until the results controls reuse it at the end of the method.
            int controlPositionY = 5;
            // Left edge of the right-hand column: its labels start here and its fields at
            // rightStartPoint + OFFSET_EDIT. On a form 700 pixels wide the label sits at x=475 and
            // the field at x=580, ending at x=680.
            int rightStartPoint = Width - 225;
            // The dummy field is added enabled but outside the visible area, so SetDummyValue can
            // write into it without the user seeing it.
            m_dummy = Controls.Add<SboEditText>(Definitions.DUMMY_ID);
            m_dummy.Enabled = true;
            m_dummy.Location = new System.Drawing.Point(-110, -10);
            // The invoice's entry and document number are kept in two separate short-text sources;
            // the transporter source is long text.
            m_invoiceDataSource = UserDataSources.Add(Definitions.INVOICE_DATA_SOURCE_ID, SboUserDataSourceDataType.dt_SHORT_TEXT);
            m_invoiceDocNumDataSource = UserDataSources.Add(Definitions.INVOICE_DOCNUM_DATA_SOURCE_ID, SboUserDataSourceDataType.dt_SHORT_TEXT);
            m_transporterDataSource = UserDataSources.Add(Definitions.TRANSPORTER_DATA_SOURCE_ID, SboUserDataSourceDataType.dt_LONG_TEXT);
            // These user data sources give the bound edit texts below a date, price or quantity
            // data type; the fields write and read them through their Value.
            UserDataSources.Add(Definitions.LOAD_DATE_DATA_SOURCE_ID, SboUserDataSourceDataType.dt_DATE);
            UserDataSources.Add(Definitions.TOTAL_VOLUME_DATA_SOURCE_ID, SboUserDataSourceDataType.dt_PRICE);
            UserDataSources.Add(Definitions.TOTAL_WEIGHT_DATA_SOURCE_ID, SboUserDataSourceDataType.dt_PRICE);
            UserDataSources.Add(Definitions.LOADING_LENGTH_DATA_SOURCE_ID, SboUserDataSourceDataType.dt_PRICE);
            UserDataSources.Add(Definitions.ESTIMATED_COST_DATA_SOURCE_ID, SboUserDataSourceDataType.dt_QUANTITY);
            UserDataSources.Add(Definitions.DIESEL_TAX_DATA_SOURCE_ID, SboUserDataSourceDataType.dt_QUANTITY);
            UserDataSources.Add(Definitions.AMOUNT_DATA_SOURCE_ID, SboUserDataSourceDataType.dt_QUANTITY);
            UserDataSources.Add(Definitions.INSURANCE_DATA_SOURCE_ID, SboUserDataSourceDataType.dt_QUANTITY);
            UserDataSources.Add(Definitions.EXTRA_COSTS_DATA_SOURCE_ID, SboUserDataSourceDataType.dt_QUANTITY);
            UserDataSources.Add(Definitions.VERTOLLING_DATA_SOURCE_ID, SboUserDataSourceDataType.dt_QUANTITY);
            UserDataSources.Add(Definitions.DELIVERY_TO_ISLAND_DATA_SOURCE_ID, SboUserDataSourceDataType.dt_QUANTITY);
            UserDataSources.Add(Definitions.CASH_ON_DELIVERY_DATA_SOURCE_ID, SboUserDataSourceDataType.dt_QUANTITY);
            // The OK button sits 60 pixels above the bottom edge of the form; the cancel, print,
            // calculate and choose buttons all align to its top.
            m_okButton = Controls.Add<SboButton>(Definitions.OK_BUTTON_ID);
            m_okButton.Location = new System.Drawing.Point(5, Size.Height - 60);
            m_okButton.Size = new System.Drawing.Size(65, Definitions.BUTTON_HEIGHT);
            m_okButton.Click += m_okButton_Click;
            // Makes the OK button the default button; SwitchVisibilityOfControls moves this to the
            // choose button while the results list is shown.
            DefButton = Definitions.OK_BUTTON_ID;
            m_cancelButton = Controls.Add<SboButton>(Definitions.CANCEL_BUTTON_ID);
            m_cancelButton.Location = new System.Drawing.Point(110, m_okButton.Top);
            m_cancelButton.Size = new System.Drawing.Size(65, Definitions.BUTTON_HEIGHT);
            m_cancelButton.Click += m_cancelButton_Click;
            // The calculate button starts 170 pixels left of the right edge and the print button
            // at Width - 325, so with both 150 wide there is a 5 pixel gap between them.
            m_calculateTransportCostsButton = Controls.Add<SboButton>(Definitions.CALCULATE_TRANSPORT_COSTS_BUTTON_ID);
            m_calculateTransportCostsButton.Location = new System.Drawing.Point(Width - 170, m_okButton.Top);
            m_calculateTransportCostsButton.Size = new System.Drawing.Size(150, Definitions.BUTTON_HEIGHT);
            m_calculateTransportCostsButton.Click += m_calculateTransportCostsButton_Click;
            m_calculateTransportCostsButton.Caption = @"Calculate Transport Costs";
            m_calculateTransportCostsButton.LocalizationKey = @"Logex.AddOn.RbTransportOrderForm.BtnCalculateTransportCosts";
            m_printTransportOrderButton = Controls.Add<SboButton>(Definitions.PRINT_TRANSPORT_ORDER_BUTTON_ID);
            m_printTransportOrderButton.Location = new System.Drawing.Point(Width - 325, m_okButton.Top);
            m_printTransportOrderButton.Size = new System.Drawing.Size(150, Definitions.BUTTON_HEIGHT);
            m_printTransportOrderButton.LinkTo = Definitions.CALCULATE_TRANSPORT_COSTS_BUTTON_ID;
            m_printTransportOrderButton.Click += m_printTransportOrderButton_Click;
            m_printTransportOrderButton.Caption = @"Print Transport Order";
            m_printTransportOrderButton.LocalizationKey = @"Logex.AddOn.RbTransportOrderForm.BtnPrintTransportOrder";
            // The transporter list offers only business partners whose U_TORDENIA_RB_TRCD is
            // neither null nor empty; GetTransporterName later reads that same field as the name
            // shown next to the code.
            m_transporterChooseFromList = ChooseFromLists.Add(Definitions.TRANSPORTER_CHOOSE_FROM_LIST_ID, SboBusinessObjectType.cfl_BUSINESS_PARTNERS, false);
            m_transporterChooseFromList.Conditions.Add(@"U_TORDENIA_RB_TRCD", SboConditionOperation.co_NOT_NULL, null, SboConditionReleationship.cr_AND);
            m_transporterChooseFromList.Conditions.Add(@"U_TORDENIA_RB_TRCD", SboConditionOperation.co_NOT_EQUAL, string.Empty);
            m_transporterEditText = Controls.Add<SboEditText>(Definitions.TRANSPORTER_EDIT_TEXT_ID);
            m_transporterEditText.Location = new System.Drawing.Point(Definitions.LEFT_EDIT, controlPositionY);
            m_transporterEditText.Size = new System.Drawing.Size(Definitions.EDIT_WIDTH, 14);
            m_transporterEditText.LinkTo = Definitions.TRANSPORTER_STATIC_TEXT_ID;
            m_transporterEditText.AffectsFormMode = true;
            m_transporterEditText.Enabled = false;
            // Bound to the transporter user data source and fed from the list by CardCode; the
            // handler for the list also fills the name field.
            m_transporterEditText.BindToUserDataSource(Definitions.TRANSPORTER_DATA_SOURCE_ID);
            m_transporterEditText.SetChooseFromList(Definitions.TRANSPORTER_CHOOSE_FROM_LIST_ID, @"CardCode");
            m_transporterEditText.ChooseFromList += m_transporterEditText_ChooseFromList;
            m_transporterStaticText = Controls.Add<SboStaticText>(Definitions.TRANSPORTER_STATIC_TEXT_ID);
            m_transporterStaticText.Location = new System.Drawing.Point(Definitions.LEFT_STATIC, controlPositionY);
            m_transporterStaticText.Size = new System.Drawing.Size(Definitions.STATIC_WIDTH, 14);
            m_transporterStaticText.LinkTo = Definitions.TRANSPORTER_EDIT_TEXT_ID;
            m_transporterStaticText.Caption = @"Transporter";
            m_transporterStaticText.LocalizationKey = @"Logex.AddOn.RbTransportOrderForm.LblTransporter";
            // Linked button at x=95, just left of the transporter field at LEFT_EDIT (110),
            // opening the business partner in that field.
            m_transporterLinkedButton = Controls.Add<SboLinkedButton>(Definitions.TRANSPORT_LINKED_BUTTON_ID);
            m_transporterLinkedButton.Location = new System.Drawing.Point(95, controlPositionY);
            m_transporterLinkedButton.LinkedBusinessObject = SboBusinessObjectType.cfl_BUSINESS_PARTNERS;
            m_transporterLinkedButton.LinkTo = Definitions.TRANSPORTER_EDIT_TEXT_ID;
            m_transporterLinkedButton.Size = new System.Drawing.Size(9, 9);
            m_transporterLinkedButton.Enabled = true;
            // The order number field is enabled only in find mode, where it becomes a search
            // filter; its validation rejects text that is not an integer.
            m_docEntryEditText = Controls.Add<SboEditText>(Definitions.DOCENTRY_EDIT_TEXT_ID);
            m_docEntryEditText.Location = new System.Drawing.Point(rightStartPoint + Definitions.OFFSET_EDIT, controlPositionY);
            m_docEntryEditText.Size = new System.Drawing.Size(Definitions.EDIT_WIDTH, 14);
            m_docEntryEditText.LinkTo = Definitions.DOCENTRY_STATIC_TEXT_ID;
            m_docEntryEditText.AffectsFormMode = true;
            m_docEntryEditText.Enabled = false;
            m_docEntryEditText.Validate += m_integerEditText_Validate;
            m_docEntryStaticText = Controls.Add<SboStaticText>(Definitions.DOCENTRY_STATIC_TEXT_ID);
            m_docEntryStaticText.Location = new System.Drawing.Point(rightStartPoint, controlPositionY);
            m_docEntryStaticText.Size = new System.Drawing.Size(Definitions.STATIC_WIDTH, 14);
            m_docEntryStaticText.LinkTo = Definitions.DOCENTRY_EDIT_TEXT_ID;
            m_docEntryStaticText.Caption = @"Number";
            m_docEntryStaticText.LocalizationKey = @"Logex.AddOn.RbTransportOrderForm.LblNumber";
            controlPositionY += Definitions.NEXT_CONTROL_HEIGHT;
            m_transporterNameEditText = Controls.Add<SboEditText>(Definitions.TRANSPORTER_NAME_EDIT_TEXT_ID);
            m_transporterNameEditText.Location = new System.Drawing.Point(Definitions.LEFT_EDIT, controlPositionY);
            m_transporterNameEditText.Size = new System.Drawing.Size(Definitions.EDIT_WIDTH, 14);
            m_transporterNameEditText.LinkTo = Definitions.TRANSPORTER_EDIT_TEXT_ID;
            m_transporterNameEditText.AffectsFormMode = false;
            m_transporterNameEditText.Enabled = false;
            m_transporterNameStaticText = Controls.Add<SboStaticText>(Definitions.TRANSPORTER_NAME_STATIC_TEXT_ID);
            m_transporterNameStaticText.Location = new System.Drawing.Point(Definitions.LEFT_STATIC, controlPositionY);
            m_transporterNameStaticText.Size = new System.Drawing.Size(Definitions.STATIC_WIDTH, 14);
            m_transporterNameStaticText.LinkTo = Definitions.TRANSPORTER_NAME_EDIT_TEXT_ID;
            m_transporterNameStaticText.Caption = @"Name";
            m_transporterNameStaticText.LocalizationKey = @"Logex.AddOn.RbTransportOrderForm.LblTransporterName";
            // Document status combo. SetDocStatusComboBoxValidValues refills its values on each
            // load, and SaveFormData closes an updated order when it reads C from it.
            m_statusComboBox = Controls.Add<SboComboBox>(Definitions.STATUS_COMBO_BOX_ID);
            m_statusComboBox.Location = new System.Drawing.Point(rightStartPoint + Definitions.OFFSET_EDIT, controlPositionY);
            m_statusComboBox.Size = new System.Drawing.Size(Definitions.EDIT_WIDTH, 14);
            m_statusComboBox.LinkTo = Definitions.DOCENTRY_EDIT_TEXT_ID;
            m_statusComboBox.AffectsFormMode = true;
            m_statusComboBox.Enabled = false;
            m_statusComboBox.DisplayValidValueDescription = true;
            m_statusStaticText = Controls.Add<SboStaticText>(Definitions.STATUS_STATIC_TEXT_ID);
            m_statusStaticText.Location = new System.Drawing.Point(rightStartPoint, controlPositionY);
            m_statusStaticText.Size = new System.Drawing.Size(Definitions.STATIC_WIDTH, 14);
            m_statusStaticText.LinkTo = Definitions.STATUS_COMBO_BOX_ID;
            m_statusStaticText.Caption = @"Status";
            m_statusStaticText.LocalizationKey = @"Logex.AddOn.RbTransportOrderForm.LblStatus";
            controlPositionY += Definitions.NEXT_CONTROL_HEIGHT;
            // A change of selection re-runs EnableControlsByTransportStatus, so the set of
            // editable fields follows the chosen transport status at once.
            m_transportStatusComboBox = Controls.Add<SboComboBox>(Definitions.TRANSPORT_STATUS_COMBO_BOX_ID);
            m_transportStatusComboBox.Location = new System.Drawing.Point(Definitions.LEFT_EDIT, controlPositionY);
            m_transportStatusComboBox.Size = new System.Drawing.Size(Definitions.EDIT_WIDTH, 14);
            m_transportStatusComboBox.LinkTo = Definitions.TRANSPORTER_EDIT_TEXT_ID;
            m_transportStatusComboBox.AffectsFormMode = true;
            m_transportStatusComboBox.Enabled = false;
            m_transportStatusComboBox.DisplayValidValueDescription = true;
            m_transportStatusComboBox.Select += m_transportStatusComboBox_Select;
            m_transportStatusStaticText = Controls.Add<SboStaticText>(Definitions.TRANSPORT_STATUS_STATIC_TEXT_ID);
            m_transportStatusStaticText.Location = new System.Drawing.Point(Definitions.LEFT_STATIC, controlPositionY);
            m_transportStatusStaticText.Size = new System.Drawing.Size(Definitions.STATIC_WIDTH, 14);
            m_transportStatusStaticText.LinkTo = Definitions.TRANSPORT_STATUS_COMBO_BOX_ID;
            m_transportStatusStaticText.Caption = @"Transport status";
            m_transportStatusStaticText.LocalizationKey = @"Logex.AddOn.RbTransportOrderForm.LblTransportStatus";
            m_loadDateEditText = Controls.Add<SboEditText>(Definitions.LOAD_DATE_EDIT_TEXT_ID);
            m_loadDateEditText.Location = new System.Drawing.Point(rightStartPoint + Definitions.OFFSET_EDIT, controlPositionY);
            m_loadDateEditText.Size = new System.Drawing.Size(Definitions.EDIT_WIDTH, 14);
            m_loadDateEditText.LinkTo = Definitions.DOCENTRY_STATIC_TEXT_ID;
            m_loadDateEditText.AffectsFormMode = true;
            m_loadDateEditText.Enabled = false;
            m_loadDateEditText.BindToDataSource(string.Empty, Definitions.LOAD_DATE_DATA_SOURCE_ID);
            m_loadDateStaticText = Controls.Add<SboStaticText>(Definitions.LOAD_DATE_STATIC_TEXT_ID);
            m_loadDateStaticText.Location = new System.Drawing.Point(rightStartPoint, controlPositionY);
            m_loadDateStaticText.Size = new System.Drawing.Size(Definitions.STATIC_WIDTH, 14);
            m_loadDateStaticText.LinkTo = Definitions.LOAD_DATE_EDIT_TEXT_ID;
            m_loadDateStaticText.Caption = @"Load date";
            m_loadDateStaticText.LocalizationKey = @"Logex.AddOn.RbTransportOrderForm.LblLoadDate";
            controlPositionY += Definitions.NEXT_CONTROL_HEIGHT;
            // Multi-line field 44 pixels high starting at y=50, so it covers the left column down
            // to y=94; the next left-column field starts at y=95 after the double step below.
            m_shipToAddressMultiLineEditText = Controls.Add<SboMultiLineEditText>(Definitions.SHIP_TO_ADDRESS_MULTILINE_EDIT_TEXT_ID);
            m_shipToAddressMultiLineEditText.Location = new System.Drawing.Point(Definitions.LEFT_EDIT, controlPositionY);
            m_shipToAddressMultiLineEditText.Size = new System.Drawing.Size(Definitions.EDIT_WIDTH, 44);
            m_shipToAddressMultiLineEditText.LinkTo = Definitions.TRANSPORTER_EDIT_TEXT_ID;
            m_shipToAddressMultiLineEditText.AffectsFormMode = false;
            // The ship-to address is written by ContentChanged and LoadFormData only; no method
            // enables it for typing.
            m_shipToAddressMultiLineEditText.Enabled = false;
            m_shipToAddressStaticText = Controls.Add<SboStaticText>(Definitions.SHIP_TO_ADDRESS_STATIC_TEXT_ID);
            m_shipToAddressStaticText.Location = new System.Drawing.Point(Definitions.LEFT_STATIC, controlPositionY);
            m_shipToAddressStaticText.Size = new System.Drawing.Size(Definitions.STATIC_WIDTH, 14);
            m_shipToAddressStaticText.LinkTo = Definitions.SHIP_TO_ADDRESS_MULTILINE_EDIT_TEXT_ID;
            m_shipToAddressStaticText.Caption = @"Ship to address";
            m_shipToAddressStaticText.LocalizationKey = @"Logex.AddOn.RbTransportOrderForm.LblShipToAddress";
            controlPositionY += Definitions.NEXT_CONTROL_HEIGHT;
            // The Invoicing heading sits in the centre column at y=65, the row the ship-to block
            // leaves free in that column.
            m_invoicingStaticText = Controls.Add<SboStaticText>(Definitions.INVOICING_STATIC_TEXT_ID);
            m_invoicingStaticText.Location = new System.Drawing.Point(Definitions.CENTER_STATIC, controlPositionY);
            m_invoicingStaticText.Size = new System.Drawing.Size(Definitions.STATIC_WIDTH, 14);
            m_invoicingStaticText.LinkTo = Definitions.TRANSPORTER_EDIT_TEXT_ID;
            m_invoicingStaticText.Caption = @"Invoicing";
            m_invoicingStaticText.LocalizationKey = @"Logex.AddOn.RbTransportOrderForm.LblInvoicing";
            // Double step from y=65 to y=95, clearing both the ship-to block and the heading row.
            controlPositionY += 2 * Definitions.NEXT_CONTROL_HEIGHT;
            m_totalVolumeEditText = Controls.Add<SboEditText>(Definitions.TOTAL_VOLUME_EDIT_TEXT_ID);
            m_totalVolumeEditText.Location = new System.Drawing.Point(Definitions.LEFT_EDIT, controlPositionY);
            m_totalVolumeEditText.Size = new System.Drawing.Size(Definitions.EDIT_WIDTH, 14);
            m_totalVolumeEditText.LinkTo = Definitions.TRANSPORTER_EDIT_TEXT_ID;
            m_totalVolumeEditText.AffectsFormMode = true;
            m_totalVolumeEditText.Enabled = false;
            m_totalVolumeEditText.BindToDataSource(string.Empty, Definitions.TOTAL_VOLUME_DATA_SOURCE_ID);
            m_totalVolumeStaticText = Controls.Add<SboStaticText>(Definitions.TOTAL_VOLUME_STATIC_TEXT_ID);
            m_totalVolumeStaticText.Location = new System.Drawing.Point(Definitions.LEFT_STATIC, controlPositionY);
            m_totalVolumeStaticText.Size = new System.Drawing.Size(Definitions.STATIC_WIDTH, 14);
            m_totalVolumeStaticText.LinkTo = Definitions.TOTAL_VOLUME_EDIT_TEXT_ID;
            m_totalVolumeStaticText.Caption = @"Total volume";
            m_totalVolumeStaticText.LocalizationKey = @"Logex.AddOn.RbTransportOrderForm.LblTotalVolume";
            // Invoice list: open purchase invoices with no transport order reference in
            // U_TORDENIA_RB_TROR. The CardCode condition here is only a starting value that the
            // before event of the invoice list rewrites each time it opens.
            m_invoiceChooseFromList = ChooseFromLists.Add(Definitions.INVOICE_CHOOSE_FROM_LIST_ID, SboBusinessObjectType.cfl_PURCHASE_INVOICES, false);
            m_invoiceChooseFromList.Conditions.Add(@"DocStatus", SboConditionOperation.co_EQUAL, @"O", SboConditionReleationship.cr_AND);
            m_invoiceChooseFromList.Conditions.Add(@"U_TORDENIA_RB_TROR", SboConditionOperation.co_IS_NULL, null, SboConditionReleationship.cr_AND);
            m_invoiceChooseFromList.Conditions.Add(@"CardCode", SboConditionOperation.co_NOT_EQUAL, @"");
            // Hidden field carrying the invoice DocEntry through INVOICE_DATA_SOURCE_ID.
            // SaveFormData and FindTransportOrder read the entry from here, while the visible
            // field added below at the same position shows the document number.
            m_invoiceNumberEditText = Controls.Add<SboEditText>(Definitions.INVOICE_NUMBER_EDIT_TEXT_ID);
            m_invoiceNumberEditText.Location = new System.Drawing.Point(Definitions.CENTER_EDIT, controlPositionY);
            m_invoiceNumberEditText.Size = new System.Drawing.Size(Definitions.EDIT_WIDTH, 14);
            m_invoiceNumberEditText.LinkTo = Definitions.TRANSPORTER_EDIT_TEXT_ID;
            m_invoiceNumberEditText.AffectsFormMode = true;
            m_invoiceNumberEditText.Enabled = true;
            m_invoiceNumberEditText.Visible = false;
            m_invoiceNumberEditText.Validate += m_integerEditText_Validate;
            m_invoiceNumberEditText.BindToUserDataSource(Definitions.INVOICE_DATA_SOURCE_ID);
            m_invoiceNumberStaticText = Controls.Add<SboStaticText>(Definitions.INVOICE_NUMBER_STATIC_TEXT_ID);
            m_invoiceNumberStaticText.Location = new System.Drawing.Point(Definitions.CENTER_STATIC, controlPositionY);
            m_invoiceNumberStaticText.Size = new System.Drawing.Size(Definitions.STATIC_WIDTH, 14);
            m_invoiceNumberStaticText.LinkTo = Definitions.INVOICE_NUMBER_EDIT_TEXT_ID;
            m_invoiceNumberStaticText.Caption = @"Invoice number";
            m_invoiceNumberStaticText.LocalizationKey = @"Logex.AddOn.RbTransportOrderForm.LblInvoiceNumber";
            // The linked button is linked to the hidden entry field rather than the visible number
            // field, so it works from the invoice's DocEntry.
            m_invoiceNumberLinkedButton = Controls.Add<SboLinkedButton>(Definitions.INVOICE_NUMBER_LINKED_BUTTON_ID);
            m_invoiceNumberLinkedButton.Location = new System.Drawing.Point(Definitions.CENTER_EDIT - 15, controlPositionY);
            m_invoiceNumberLinkedButton.LinkedBusinessObject = SboBusinessObjectType.cfl_PURCHASE_INVOICES;
            m_invoiceNumberLinkedButton.LinkTo = Definitions.INVOICE_NUMBER_EDIT_TEXT_ID;
            m_invoiceNumberLinkedButton.Size = new System.Drawing.Size(9, 9);
            m_invoiceNumberLinkedButton.Enabled = true;
            // Visible invoice field. Choosing from its list stores the list's DocEntry key in the
            // hidden field's data source and the selected name value in this field's own data
            // source.
            m_invoiceDocNumberEditText = Controls.Add<SboEditText>(Definitions.INVOICE_DOCNUMBER_EDIT_TEXT_ID);
            m_invoiceDocNumberEditText.Location = new System.Drawing.Point(Definitions.CENTER_EDIT, controlPositionY);
            m_invoiceDocNumberEditText.Size = new System.Drawing.Size(Definitions.EDIT_WIDTH, 14);
            m_invoiceDocNumberEditText.LinkTo = Definitions.TRANSPORTER_EDIT_TEXT_ID;
            m_invoiceDocNumberEditText.AffectsFormMode = true;
            m_invoiceDocNumberEditText.Enabled = true;
            m_invoiceDocNumberEditText.Validate += m_integerEditText_Validate;
            m_invoiceDocNumberEditText.BindToUserDataSource(Definitions.INVOICE_DOCNUM_DATA_SOURCE_ID);
            m_invoiceDocNumberEditText.SetChooseFromList(Definitions.INVOICE_CHOOSE_FROM_LIST_ID, @"DocEntry");
            m_invoiceDocNumberEditText.ChooseFromList += m_invoiceEditText_ChooseFromList;
            // Route number; LoadFormData fills it from the order's DocNum and SaveFormData writes
            // it back there, null when empty.
            m_routeNumberEditText = Controls.Add<SboEditText>(Definitions.ROUTE_NUMBER_EDIT_TEXT_ID);
            m_routeNumberEditText.Location = new System.Drawing.Point(rightStartPoint + Definitions.OFFSET_EDIT, controlPositionY);
            m_routeNumberEditText.Size = new System.Drawing.Size(Definitions.EDIT_WIDTH, 14);
            m_routeNumberEditText.LinkTo = Definitions.DOCENTRY_STATIC_TEXT_ID;
            m_routeNumberEditText.AffectsFormMode = true;
            m_routeNumberEditText.Enabled = false;
            m_routeNumberStaticText = Controls.Add<SboStaticText>(Definitions.ROUTE_NUMBER_STATIC_TEXT_ID);
            m_routeNumberStaticText.Location = new System.Drawing.Point(rightStartPoint, controlPositionY);
            m_routeNumberStaticText.Size = new System.Drawing.Size(Definitions.STATIC_WIDTH, 14);
            m_routeNumberStaticText.LinkTo = Definitions.ROUTE_NUMBER_EDIT_TEXT_ID;
            m_routeNumberStaticText.Caption = @"Route number";
            m_routeNumberStaticText.LocalizationKey = @"Logex.AddOn.RbTransportOrderForm.LblRouteNumber";
            controlPositionY += Definitions.NEXT_CONTROL_HEIGHT;
            // Second delivery is a single-line field despite its ID; SaveFormData stores it as
            // text, null when empty.
            m_secondDeliveryEditText = Controls.Add<SboEditText>(Definitions.SECOND_DELIVERY_MULTILINE_EDIT_TEXT_ID);
            m_secondDeliveryEditText.Location = new System.Drawing.Point(rightStartPoint + Definitions.OFFSET_EDIT, controlPositionY);
            m_secondDeliveryEditText.Size = new System.Drawing.Size(Definitions.EDIT_WIDTH, 14);
            m_secondDeliveryEditText.LinkTo = Definitions.DOCENTRY_STATIC_TEXT_ID;
            m_secondDeliveryEditText.AffectsFormMode = true;
            m_secondDeliveryEditText.Enabled = false;
            m_secondDeliveryStaticText = Controls.Add<SboStaticText>(Definitions.SECOND_DELIVERY_STATIC_TEXT_ID);
            m_secondDeliveryStaticText.Location = new System.Drawing.Point(rightStartPoint, controlPositionY);
            m_secondDeliveryStaticText.Size = new System.Drawing.Size(Definitions.STATIC_WIDTH, 14);
            m_secondDeliveryStaticText.LinkTo = Definitions.SECOND_DELIVERY_MULTILINE_EDIT_TEXT_ID;
            m_secondDeliveryStaticText.Caption = @"Second delivery";
            m_secondDeliveryStaticText.LocalizationKey = @"Logex.AddOn.RbTransportOrderForm.LblSecondDelivery";
            m_totalWeightEditText = Controls.Add<SboEditText>(Definitions.TOTAL_WEIGHT_EDIT_TEXT_ID);
            m_totalWeightEditText.Location = new System.Drawing.Point(Definitions.LEFT_EDIT, controlPositionY);
            m_totalWeightEditText.Size = new System.Drawing.Size(Definitions.EDIT_WIDTH, 14);
            m_totalWeightEditText.LinkTo = Definitions.TRANSPORTER_EDIT_TEXT_ID;
            m_totalWeightEditText.AffectsFormMode = true;
            m_totalWeightEditText.Enabled = false;
            m_totalWeightEditText.BindToDataSource(string.Empty, Definitions.TOTAL_WEIGHT_DATA_SOURCE_ID);
            m_totalWeightStaticText = Controls.Add<SboStaticText>(Definitions.TOTAL_WEIGHT_STATIC_TEXT_ID);
            m_totalWeightStaticText.Location = new System.Drawing.Point(Definitions.LEFT_STATIC, controlPositionY);
            m_totalWeightStaticText.Size = new System.Drawing.Size(Definitions.STATIC_WIDTH, 14);
            m_totalWeightStaticText.LinkTo = Definitions.TOTAL_WEIGHT_EDIT_TEXT_ID;
            m_totalWeightStaticText.Caption = @"Total weight";
            m_totalWeightStaticText.LocalizationKey = @"Logex.AddOn.RbTransportOrderForm.LblTotalWeight";
            // Total amount is filled from the chosen invoice's DocTotal; no method enables it for
            // typing.
            m_totalAmountEditText = Controls.Add<SboEditText>(Definitions.TOTAL_AMOUNT_EDIT_TEXT_ID);
            m_totalAmountEditText.Location = new System.Drawing.Point(Definitions.CENTER_EDIT, controlPositionY);
            m_totalAmountEditText.Size = new System.Drawing.Size(Definitions.EDIT_WIDTH, 14);
            m_totalAmountEditText.LinkTo = Definitions.TRANSPORTER_EDIT_TEXT_ID;
            m_totalAmountEditText.AffectsFormMode = false;
            m_totalAmountEditText.Enabled = false;
            m_totalAmountStaticText = Controls.Add<SboStaticText>(Definitions.TOTAL_AMOUNT_STATIC_TEXT_ID);
            m_totalAmountStaticText.Location = new System.Drawing.Point(Definitions.CENTER_STATIC, controlPositionY);
            m_totalAmountStaticText.Size = new System.Drawing.Size(Definitions.STATIC_WIDTH, 14);
            m_totalAmountStaticText.LinkTo = Definitions.TOTAL_AMOUNT_EDIT_TEXT_ID;
            m_totalAmountStaticText.Caption = @"Total amount";
            m_totalAmountStaticText.LocalizationKey = @"Logex.AddOn.RbTransportOrderForm.LblTotalAmount";
            controlPositionY += Definitions.NEXT_CONTROL_HEIGHT;
            m_loadingLengthEditText = Controls.Add<SboEditText>(Definitions.LOADING_LENGTH_EDIT_TEXT_ID);
            m_loadingLengthEditText.Location = new System.Drawing.Point(Definitions.LEFT_EDIT, controlPositionY);
            m_loadingLengthEditText.Size = new System.Drawing.Size(Definitions.EDIT_WIDTH, 14);
            m_loadingLengthEditText.LinkTo = Definitions.TRANSPORTER_EDIT_TEXT_ID;
            m_loadingLengthEditText.AffectsFormMode = true;
            m_loadingLengthEditText.Enabled = false;
            m_loadingLengthEditText.BindToDataSource(string.Empty, Definitions.LOADING_LENGTH_DATA_SOURCE_ID);
            m_loadingLengthStaticText = Controls.Add<SboStaticText>(Definitions.LOADING_LENGTH_STATIC_TEXT_ID);
            m_loadingLengthStaticText.Location = new System.Drawing.Point(Definitions.LEFT_STATIC, controlPositionY);
            m_loadingLengthStaticText.Size = new System.Drawing.Size(Definitions.STATIC_WIDTH, 14);
            m_loadingLengthStaticText.LinkTo = Definitions.LOADING_LENGTH_EDIT_TEXT_ID;
            m_loadingLengthStaticText.Caption = @"Loading length";
            m_loadingLengthStaticText.LocalizationKey = @"Logex.AddOn.RbTransportOrderForm.LblLoadingLength";
            m_amountEditText = Controls.Add<SboEditText>(Definitions.AMOUNT_EDIT_TEXT_ID);
            m_amountEditText.Location = new System.Drawing.Point(Definitions.CENTER_EDIT, controlPositionY);
            m_amountEditText.Size = new System.Drawing.Size(Definitions.EDIT_WIDTH, 14);
            m_amountEditText.LinkTo = Definitions.TRANSPORTER_EDIT_TEXT_ID;
            m_amountEditText.AffectsFormMode = false;
            m_amountEditText.Enabled = false;
            m_amountEditText.BindToDataSource(string.Empty, Definitions.AMOUNT_DATA_SOURCE_ID);
            m_amountStaticText = Controls.Add<SboStaticText>(Definitions.AMOUNT_STATIC_TEXT_ID);
            m_amountStaticText.Location = new System.Drawing.Point(Definitions.CENTER_STATIC, controlPositionY);
            m_amountStaticText.Size = new System.Drawing.Size(Definitions.STATIC_WIDTH, 14);
            m_amountStaticText.LinkTo = Definitions.AMOUNT_EDIT_TEXT_ID;
            m_amountStaticText.Caption = @"Amount";
            m_amountStaticText.LocalizationKey = @"Logex.AddOn.RbTransportOrderForm.LblAmount";
            m_vertollingEditText = Controls.Add<SboEditText>(Definitions.VERTOLLING_EDIT_TEXT_ID);
            m_vertollingEditText.Location = new System.Drawing.Point(rightStartPoint + Definitions.OFFSET_EDIT, controlPositionY);
            m_vertollingEditText.Size = new System.Drawing.Size(Definitions.EDIT_WIDTH, 14);
            m_vertollingEditText.LinkTo = Definitions.DOCENTRY_STATIC_TEXT_ID;
            m_vertollingEditText.AffectsFormMode = true;
            m_vertollingEditText.Enabled = false;
            m_vertollingEditText.BindToDataSource(string.Empty, Definitions.VERTOLLING_DATA_SOURCE_ID);
            m_vertollingStaticText = Controls.Add<SboStaticText>(Definitions.VERTOLLING_STATIC_TEXT_ID);
            m_vertollingStaticText.Location = new System.Drawing.Point(rightStartPoint, controlPositionY);
            m_vertollingStaticText.Size = new System.Drawing.Size(Definitions.STATIC_WIDTH, 14);
            m_vertollingStaticText.LinkTo = Definitions.VERTOLLING_EDIT_TEXT_ID;
            m_vertollingStaticText.Caption = @"Vertolling";
            m_vertollingStaticText.LocalizationKey = @"Logex.AddOn.RbTransportOrderForm.LblVertolling";
            controlPositionY += Definitions.NEXT_CONTROL_HEIGHT;
            m_estimatedCostEditText = Controls.Add<SboEditText>(Definitions.ESTIMATED_COST_EDIT_TEXT_ID);
            m_estimatedCostEditText.Location = new System.Drawing.Point(Definitions.LEFT_EDIT, controlPositionY);
            m_estimatedCostEditText.Size = new System.Drawing.Size(Definitions.EDIT_WIDTH, 14);
            m_estimatedCostEditText.LinkTo = Definitions.TRANSPORTER_EDIT_TEXT_ID;
            m_estimatedCostEditText.AffectsFormMode = true;
            m_estimatedCostEditText.Enabled = false;
            m_estimatedCostEditText.BindToDataSource(string.Empty, Definitions.ESTIMATED_COST_DATA_SOURCE_ID);
            m_estimatedCostStaticText = Controls.Add<SboStaticText>(Definitions.ESTIMATED_COST_STATIC_TEXT_ID);
            m_estimatedCostStaticText.Location = new System.Drawing.Point(Definitions.LEFT_STATIC, controlPositionY);
            m_estimatedCostStaticText.Size = new System.Drawing.Size(Definitions.STATIC_WIDTH, 14);
            m_estimatedCostStaticText.LinkTo = Definitions.ESTIMATED_COST_EDIT_TEXT_ID;
            m_estimatedCostStaticText.Caption = @"Estimated cost";
            m_estimatedCostStaticText.LocalizationKey = @"Logex.AddOn.RbTransportOrderForm.LblEstimatedCost";
            m_dieselTaxEditText = Controls.Add<SboEditText>(Definitions.DIESEL_TAX_EDIT_TEXT_ID);
            m_dieselTaxEditText.Location = new System.Drawing.Point(Definitions.CENTER_EDIT, controlPositionY);
            m_dieselTaxEditText.Size = new System.Drawing.Size(Definitions.EDIT_WIDTH, 14);
            m_dieselTaxEditText.LinkTo = Definitions.TRANSPORTER_EDIT_TEXT_ID;
            m_dieselTaxEditText.AffectsFormMode = true;
            m_dieselTaxEditText.Enabled = false;
            m_dieselTaxEditText.BindToDataSource(string.Empty, Definitions.DIESEL_TAX_DATA_SOURCE_ID);
            m_dieselTaxStaticText = Controls.Add<SboStaticText>(Definitions.DIESEL_TAX_STATIC_TEXT_ID);
            m_dieselTaxStaticText.Location = new System.Drawing.Point(Definitions.CENTER_STATIC, controlPositionY);
            m_dieselTaxStaticText.Size = new System.Drawing.Size(Definitions.STATIC_WIDTH, 14);
            m_dieselTaxStaticText.LinkTo = Definitions.DIESEL_TAX_EDIT_TEXT_ID;
            m_dieselTaxStaticText.Caption = @"Diesel tax";
            m_dieselTaxStaticText.LocalizationKey = @"Logex.AddOn.RbTransportOrderForm.LblDieselTax";
            m_deliveryToIslandEditText = Controls.Add<SboEditText>(Definitions.DELIVERY_TO_ISLAND_EDIT_TEXT_ID);
            m_deliveryToIslandEditText.Location = new System.Drawing.Point(rightStartPoint + Definitions.OFFSET_EDIT, controlPositionY);
            m_deliveryToIslandEditText.Size = new System.Drawing.Size(Definitions.EDIT_WIDTH, 14);
            m_deliveryToIslandEditText.LinkTo = Definitions.DOCENTRY_STATIC_TEXT_ID;
            m_deliveryToIslandEditText.AffectsFormMode = true;
            m_deliveryToIslandEditText.Enabled = false;
            m_deliveryToIslandEditText.BindToDataSource(string.Empty, Definitions.DELIVERY_TO_ISLAND_DATA_SOURCE_ID);
            m_deliveryToIslandStaticText = Controls.Add<SboStaticText>(Definitions.DELIVERY_TO_ISLAND_STATIC_TEXT_ID);
            m_deliveryToIslandStaticText.Location = new System.Drawing.Point(rightStartPoint, controlPositionY);
            m_deliveryToIslandStaticText.Size = new System.Drawing.Size(Definitions.STATIC_WIDTH, 14);
            m_deliveryToIslandStaticText.LinkTo = Definitions.DELIVERY_TO_ISLAND_EDIT_TEXT_ID;
            m_deliveryToIslandStaticText.Caption = @"Delivery to island";
            m_deliveryToIslandStaticText.LocalizationKey = @"Logex.AddOn.RbTransportOrderForm.LblDeliveryToIsland";
            controlPositionY += Definitions.NEXT_CONTROL_HEIGHT;
            m_remarksMultiLineEditText = Controls.Add<SboMultiLineEditText>(Definitions.REMARKS_MULTILINE_EDIT_TEXT_ID);
            m_remarksMultiLineEditText.Location = new System.Drawing.Point(Definitions.LEFT_EDIT, controlPositionY);
            m_remarksMultiLineEditText.Size = new System.Drawing.Size(Definitions.EDIT_WIDTH, 44);
            m_remarksMultiLineEditText.LinkTo = Definitions.TRANSPORTER_EDIT_TEXT_ID;
            m_remarksMultiLineEditText.AffectsFormMode = true;
            m_remarksMultiLineEditText.Enabled = false;
            m_remarksStaticText = Controls.Add<SboStaticText>(Definitions.REMARKS_STATIC_TEXT_ID);
            m_remarksStaticText.Location = new System.Drawing.Point(Definitions.LEFT_STATIC, controlPositionY);
            m_remarksStaticText.Size = new System.Drawing.Size(Definitions.STATIC_WIDTH, 14);
            m_remarksStaticText.LinkTo = Definitions.REMARKS_MULTILINE_EDIT_TEXT_ID;
            m_remarksStaticText.Caption = @"Remarks";
            m_remarksStaticText.LocalizationKey = @"Logex.AddOn.RbTransportOrderForm.LblRemarks";
            m_insuranceEditText = Controls.Add<SboEditText>(Definitions.INSURANCE_EDIT_TEXT_ID);
            m_insuranceEditText.Location = new System.Drawing.Point(Definitions.CENTER_EDIT, controlPositionY);
            m_insuranceEditText.Size = new System.Drawing.Size(Definitions.EDIT_WIDTH, 14);
            m_insuranceEditText.LinkTo = Definitions.TRANSPORTER_EDIT_TEXT_ID;
            m_insuranceEditText.AffectsFormMode = true;
            m_insuranceEditText.Enabled = false;
            m_insuranceEditText.BindToDataSource(string.Empty, Definitions.INSURANCE_DATA_SOURCE_ID);
            m_insuranceStaticText = Controls.Add<SboStaticText>(Definitions.INSURANCE_STATIC_TEXT_ID);
            m_insuranceStaticText.Location = new System.Drawing.Point(Definitions.CENTER_STATIC, controlPositionY);
            m_insuranceStaticText.Size = new System.Drawing.Size(Definitions.STATIC_WIDTH, 14);
            m_insuranceStaticText.LinkTo = Definitions.INSURANCE_EDIT_TEXT_ID;
            m_insuranceStaticText.Caption = @"Insurance";
            m_insuranceStaticText.LocalizationKey = @"Logex.AddOn.RbTransportOrderForm.LblInsurance";
            m_cashOnDeliveryEditText = Controls.Add<SboEditText>(Definitions.CASH_ON_DELIVERY_EDIT_TEXT_ID);
            m_cashOnDeliveryEditText.Location = new System.Drawing.Point(rightStartPoint + Definitions.OFFSET_EDIT, controlPositionY);
            m_cashOnDeliveryEditText.Size = new System.Drawing.Size(Definitions.EDIT_WIDTH, 14);
            m_cashOnDeliveryEditText.LinkTo = Definitions.DOCENTRY_STATIC_TEXT_ID;
            m_cashOnDeliveryEditText.AffectsFormMode = true;
            m_cashOnDeliveryEditText.Enabled = false;
            m_cashOnDeliveryEditText.BindToDataSource(string.Empty, Definitions.CASH_ON_DELIVERY_DATA_SOURCE_ID);
            m_cashOnDeliveryStaticText = Controls.Add<SboStaticText>(Definitions.CASH_ON_DELIVERY_STATIC_TEXT_ID);
            m_cashOnDeliveryStaticText.Location = new System.Drawing.Point(rightStartPoint, controlPositionY);
            m_cashOnDeliveryStaticText.Size = new System.Drawing.Size(Definitions.STATIC_WIDTH, 14);
            m_cashOnDeliveryStaticText.LinkTo = Definitions.CASH_ON_DELIVERY_EDIT_TEXT_ID;
            m_cashOnDeliveryStaticText.Caption = @"Cash on delivery";
            m_cashOnDeliveryStaticText.LocalizationKey = @"Logex.AddOn.RbTransportOrderForm.LblCashOnDelivery";
            controlPositionY += Definitions.NEXT_CONTROL_HEIGHT;
            m_extraCostsEditText = Controls.Add<SboEditText>(Definitions.EXTRA_COSTS_EDIT_TEXT_ID);
            m_extraCostsEditText.Location = new System.Drawing.Point(Definitions.CENTER_EDIT, controlPositionY);
            m_extraCostsEditText.Size = new System.Drawing.Size(Definitions.EDIT_WIDTH, 14);
            m_extraCostsEditText.LinkTo = Definitions.TRANSPORTER_EDIT_TEXT_ID;
            m_extraCostsEditText.AffectsFormMode = true;
            m_extraCostsEditText.Enabled = false;
            m_extraCostsEditText.BindToDataSource(string.Empty, Definitions.EXTRA_COSTS_DATA_SOURCE_ID);
            m_extraCostsStaticText = Controls.Add<SboStaticText>(Definitions.EXTRA_COSTS_STATIC_TEXT_ID);
            m_extraCostsStaticText.Location = new System.Drawing.Point(Definitions.CENTER_STATIC, controlPositionY);
            m_extraCostsStaticText.Size = new System.Drawing.Size(Definitions.STATIC_WIDTH, 14);
            m_extraCostsStaticText.LinkTo = Definitions.EXTRA_COSTS_EDIT_TEXT_ID;
            m_extraCostsStaticText.Caption = @"Extra costs";
            m_extraCostsStaticText.LocalizationKey = @"Logex.AddOn.RbTransportOrderForm.LblExtraCosts";
            // Small vehicle combo; its two values are added below once, unlike the status combos,
            // which are refilled on each load.
            m_smallVechileComboBox = Controls.Add<SboComboBox>(Definitions.SMALL_VECHILE_COMBO_BOX_ID);
            m_smallVechileComboBox.Location = new System.Drawing.Point(rightStartPoint + Definitions.OFFSET_EDIT, controlPositionY);
            m_smallVechileComboBox.Size = new System.Drawing.Size(Definitions.EDIT_WIDTH, 14);
            m_smallVechileComboBox.LinkTo = Definitions.DOCENTRY_STATIC_TEXT_ID;
            m_smallVechileComboBox.AffectsFormMode = true;
            m_smallVechileComboBox.Enabled = false;
            m_smallVechileComboBox.DisplayValidValueDescription = true;
            m_smallVechileStaticText = Controls.Add<SboStaticText>(Definitions.SMALL_VECHILE_STATIC_TEXT_ID);
            m_smallVechileStaticText.Location = new System.Drawing.Point(rightStartPoint, controlPositionY);
            m_smallVechileStaticText.Size = new System.Drawing.Size(Definitions.STATIC_WIDTH, 14);
            m_smallVechileStaticText.LinkTo = Definitions.SMALL_VECHILE_COMBO_BOX_ID;
            m_smallVechileStaticText.Caption = @"Small vehicle";
            m_smallVechileStaticText.LocalizationKey = @"Logex.AddOn.RbTransportOrderForm.LblSmallVehicle";
            // Y and N are the values LoadFormData selects through the boolean convertor and
            // SaveFormData passes back to it.
            m_smallVechileComboBox.ValidValues.AddLocalizedDescription(@"Y", "Logex.AddOn.Boolean.Yes", Parent.ScreenLocalizer, "Yes");
            m_smallVechileComboBox.ValidValues.AddLocalizedDescription(@"N", "Logex.AddOn.Boolean.No", Parent.ScreenLocalizer, "No");
            // Triple step from the last header row at y=170 to y=215, leaving a gap above the
            // deliveries matrix.
            controlPositionY += 3 * Definitions.NEXT_CONTROL_HEIGHT;
            // The table is created empty here; it gets its columns only when LoadFormData runs the
            // order lines query.
            m_deliveriesDataTable = DataTables.Add(Definitions.DELIVERIES_DATA_TABLE_ID);
            m_deliveriesMatrix = Controls.Add<SboMatrix>(Definitions.DELIVERIES_MATRIX_ID);
            m_deliveriesMatrix.Location = new System.Drawing.Point(Definitions.LEFT_STATIC, controlPositionY);
            // The form height cancels out, so the height is the OK button top minus y minus 15:
            // the matrix ends 15 pixels above the buttons. With the OK button at Height - 60 the
            // matrix is Height - 290 tall.
            m_deliveriesMatrix.Size = new System.Drawing.Size(Width - 10, Height - controlPositionY - Definitions.NEXT_CONTROL_HEIGHT - (Height - m_okButton.Location.Y));
            m_deliveriesMatrix.SelectionMode = SboMatrixSelectionMode.smx_ROW_SELECTION;
            m_deliveriesMatrix.LocalizationKey = @"Logex.AddOn.RbTransportOrderForm.DeliveriesMatrix";
            m_deliveriesMatrix.AffectsFormMode = true;
            m_deliveriesMatrix.Click += m_deliveriesMatrix_Click;
            m_deliveriesMatrix.ChooseFromList += m_deliveriesMatrix_ChooseFromList;
            m_deliveriesMatrix.KeyDown += m_deliveriesMatrix_KeyDown;
            m_deliveriesMatrix.ComboBoxSelect += m_deliveriesMatrix_ComboBoxSelect;
            m_deliveriesMatrix.LinkPressed += m_deliveriesMatrix_LinkPressed;
            m_deliveriesMatrixLineNumberColumn = m_deliveriesMatrix.Columns.Add<SboMatrixEditTextColumn>(Definitions.DELIVERIES_MATRIX_LINE_NUMBER_COLUMN_ID);
            m_deliveriesMatrixLineNumberColumn.Title = @"#";
            m_deliveriesMatrixLineNumberColumn.Width = 30;
            m_deliveriesMatrixLineNumberColumn.Editable = false;
            m_deliveriesMatrixLineNumberColumn.RightJustified = false;
            // Document type column. The values 15, 67 and 234000031 are what the table stores as
            // BaseType and what the choose-from-list and link handlers switch on.
            m_deliveriesMatrixDocumentTypeColumn = m_deliveriesMatrix.Columns.Add<SboMatrixComboBoxColumn>(Definitions.DELIVERIES_MATRIX_DOCUMENT_TYPE_COLUMN_ID);
            m_deliveriesMatrixDocumentTypeColumn.Title = @"Document type";
            m_deliveriesMatrixDocumentTypeColumn.Width = 110;
            m_deliveriesMatrixDocumentTypeColumn.Editable = false;
            m_deliveriesMatrixDocumentTypeColumn.RightJustified = false;
            m_deliveriesMatrixDocumentTypeColumn.DisplayValidValueDescription = true;
            m_deliveriesMatrixDocumentTypeColumn.ValidValues.AddLocalizedDescription(@"15", "SboObjectType.15", Parent.ScreenLocalizer, "Sales delivery");
            m_deliveriesMatrixDocumentTypeColumn.ValidValues.AddLocalizedDescription(@"67", "SboObjectType.67", Parent.ScreenLocalizer, "Warehouse transfer");
            m_deliveriesMatrixDocumentTypeColumn.ValidValues.AddLocalizedDescription(@"234000031", "SboObjectType.234000031", Parent.ScreenLocalizer, "Sales return request");
            // Each document list offers only open documents that have no transport order reference
            // in U_TORDENIA_RB_TROR.
            m_deliveriesMatrixDeliveryNoteChooseFromList = ChooseFromLists.Add(Definitions.DELIVERY_NOTE_CHOOSE_FROM_LIST_ID, SboBusinessObjectType.cfl_DELIVERY_NOTES, false);
            m_deliveriesMatrixDeliveryNoteChooseFromList.Conditions.Add(@"U_TORDENIA_RB_TROR", SboConditionOperation.co_IS_NULL, null, SboConditionReleationship.cr_AND);
            m_deliveriesMatrixDeliveryNoteChooseFromList.Conditions.Add(@"DocStatus", SboConditionOperation.co_EQUAL, @"O");
            m_deliveriesMatrixWhsTransferChooseFromList = ChooseFromLists.Add(Definitions.WHS_TRANSFER_CHOOSE_FROM_LIST_ID, SboBusinessObjectType.cfl_INVENTORY_TRANSFERS, false);
            m_deliveriesMatrixWhsTransferChooseFromList.Conditions.Add(@"U_TORDENIA_RB_TROR", SboConditionOperation.co_IS_NULL, null, SboConditionReleationship.cr_AND);
            m_deliveriesMatrixWhsTransferChooseFromList.Conditions.Add(@"DocStatus", SboConditionOperation.co_EQUAL, @"O");
            m_deliveriesMatrixSalesRetReqChooseFromList = ChooseFromLists.Add(Definitions.SALES_RETURN_REQUEST_CHOOSE_FROM_LIST_ID, SboBusinessObjectType.cfl_RETURN_REQUEST, false);
            m_deliveriesMatrixSalesRetReqChooseFromList.Conditions.Add(@"U_TORDENIA_RB_TROR", SboConditionOperation.co_IS_NULL, null, SboConditionReleationship.cr_AND);
            m_deliveriesMatrixSalesRetReqChooseFromList.Conditions.Add(@"DocStatus", SboConditionOperation.co_EQUAL, @"O");
            // The link column starts on delivery notes; the LinkPressed handler changes its target
            // per row before a link opens.
            m_deliveriesMatrixDocEntryColumn = m_deliveriesMatrix.Columns.Add<SboMatrixLinkedButtonColumn>(Definitions.DELIVERIES_MATRIX_DOCENTRY_COLUMN_ID);
            m_deliveriesMatrixDocEntryColumn.Width = 18;
            m_deliveriesMatrixDocEntryColumn.Editable = false;
            m_deliveriesMatrixDocEntryColumn.RightJustified = false;
            m_deliveriesMatrixDocEntryColumn.LinkedBusinessObject = SboBusinessObjectType.cfl_DELIVERY_NOTES;
            m_deliveriesMatrixDocNumColumn = m_deliveriesMatrix.Columns.Add<SboMatrixEditTextColumn>(Definitions.DELIVERIES_MATRIX_DOCNUM_COLUMN_ID);
            m_deliveriesMatrixDocNumColumn.Title = @"Document number";
            m_deliveriesMatrixDocNumColumn.Width = 80;
            m_deliveriesMatrixDocNumColumn.Editable = false;
            m_deliveriesMatrixDocNumColumn.RightJustified = false;
            m_deliveriesMatrixDateColumn = m_deliveriesMatrix.Columns.Add<SboMatrixEditTextColumn>(Definitions.DELIVERIES_MATRIX_DATE_COLUMN_ID);
            m_deliveriesMatrixDateColumn.Title = @"Date";
            m_deliveriesMatrixDateColumn.Width = 60;
            m_deliveriesMatrixDateColumn.Editable = false;
            m_deliveriesMatrixDateColumn.RightJustified = false;
            m_deliveriesMatrixCardCodeColumn = m_deliveriesMatrix.Columns.Add<SboMatrixLinkedButtonColumn>(Definitions.DELIVERIES_MATRIX_CARDCODE_COLUMN_ID);
            m_deliveriesMatrixCardCodeColumn.Title = @"Customer";
            m_deliveriesMatrixCardCodeColumn.Width = 80;
            m_deliveriesMatrixCardCodeColumn.Editable = false;
            m_deliveriesMatrixCardCodeColumn.RightJustified = false;
            m_deliveriesMatrixCardNameColumn = m_deliveriesMatrix.Columns.Add<SboMatrixEditTextColumn>(Definitions.DELIVERIES_MATRIX_CARDNAME_COLUMN_ID);
            m_deliveriesMatrixCardNameColumn.Title = @"Customer name";
            m_deliveriesMatrixCardNameColumn.Width = 80;
            m_deliveriesMatrixCardNameColumn.Editable = false;
            m_deliveriesMatrixCardNameColumn.RightJustified = false;
            m_deliveriesMatrixCountryColumn = m_deliveriesMatrix.Columns.Add<SboMatrixEditTextColumn>(Definitions.DELIVERIES_MATRIX_COUNTRY_COLUMN_ID);
            m_deliveriesMatrixCountryColumn.Title = @"Country";
            m_deliveriesMatrixCountryColumn.Width = 80;
            m_deliveriesMatrixCountryColumn.Editable = false;
            m_deliveriesMatrixCountryColumn.RightJustified = false;
            m_deliveriesMatrixCityColumn = m_deliveriesMatrix.Columns.Add<SboMatrixEditTextColumn>(Definitions.DELIVERIES_MATRIX_CITY_COLUMN_ID);
            m_deliveriesMatrixCityColumn.Title = @"City";
            m_deliveriesMatrixCityColumn.Width = 80;
            m_deliveriesMatrixCityColumn.Editable = false;
            m_deliveriesMatrixCityColumn.RightJustified = false;
            m_deliveriesMatrixZipCodeColumn = m_deliveriesMatrix.Columns.Add<SboMatrixEditTextColumn>(Definitions.DELIVERIES_MATRIX_ZIPCODE_COLUMN_ID);
            m_deliveriesMatrixZipCodeColumn.Title = @"Zip Code";
            m_deliveriesMatrixZipCodeColumn.Width = 60;
            m_deliveriesMatrixZipCodeColumn.Editable = false;
            m_deliveriesMatrixZipCodeColumn.RightJustified = false;
            m_deliveriesMatrixStreetColumn = m_deliveriesMatrix.Columns.Add<SboMatrixEditTextColumn>(Definitions.DELIVERIES_MATRIX_STREET_COLUMN_ID);
            m_deliveriesMatrixStreetColumn.Title = @"Street";
            m_deliveriesMatrixStreetColumn.Width = 80;
            m_deliveriesMatrixStreetColumn.Editable = false;
            m_deliveriesMatrixStreetColumn.RightJustified = false;
            // The choose button takes the OK button's position and width and stays hidden until
            // the results list is shown.
            m_chooseFromListButton = Controls.Add<SboButton>(Definitions.CHOOSE_FROM_LIST_BUTTON_ID);
            m_chooseFromListButton.Location = new System.Drawing.Point(m_okButton.Left, m_okButton.Top);
            m_chooseFromListButton.Size = new System.Drawing.Size(m_okButton.Width, Definitions.BUTTON_HEIGHT);
            m_chooseFromListButton.Click += m_chooseFromListButton_Click;
            m_chooseFromListButton.Caption = @"Choose";
            m_chooseFromListButton.LocalizationKey = @"Logex.AddOn.LookUpSearchScreen.BtnChoose";
            m_chooseFromListButton.Visible = false;
            // The results controls reuse the position variable from the top: the find field goes
            // at y=5 and the results matrix at y=20, laid over the order header.
            controlPositionY = Definitions.LEFT_STATIC;
            m_findEditText = Controls.Add<SboEditText>(Definitions.FIND_EDIT_TEXT_ID);
            m_findEditText.Location = new System.Drawing.Point(Definitions.LEFT_EDIT, controlPositionY);
            m_findEditText.Size = new System.Drawing.Size(Definitions.STATIC_WIDTH, 14);
            m_findEditText.LinkTo = Definitions.TRANSPORTER_EDIT_TEXT_ID;
            m_findEditText.AffectsFormMode = false;
            m_findEditText.Enabled = false;
            m_findEditText.Visible = false;
            m_findEditText.KeyDown += m_findEditText_KeyDown;
            m_findStaticText = Controls.Add<SboStaticText>(Definitions.FIND_STATIC_TEXT_ID);
            m_findStaticText.Location = new System.Drawing.Point(Definitions.LEFT_STATIC, controlPositionY);
            m_findStaticText.Size = new System.Drawing.Size(Definitions.STATIC_WIDTH, 14);
            m_findStaticText.LinkTo = Definitions.FIND_EDIT_TEXT_ID;
            m_findStaticText.Caption = @"Find";
            m_findStaticText.LocalizationKey = @"Logex.AddOn.LookUpSearchScreen.LblFind";
            m_findStaticText.Visible = false;
            controlPositionY += Definitions.NEXT_CONTROL_HEIGHT;
            m_chooseFromListDataTable = DataTables.Add(Definitions.CHOOSE_FROM_LIST_DATA_TABLE_ID);
            m_chooseFromListMatrix = Controls.Add<SboMatrix>(Definitions.CHOOSE_FROM_LIST_MATRIX_ID);
            m_chooseFromListMatrix.Location = new System.Drawing.Point(Definitions.LEFT_STATIC, controlPositionY);
            // Same height rule as the deliveries matrix: it ends 15 pixels above the buttons, so
            // starting at y=20 it is Height - 95 tall.
            m_chooseFromListMatrix.Size = new System.Drawing.Size(Width - 10, Height - controlPositionY - Definitions.NEXT_CONTROL_HEIGHT - (Height - m_okButton.Location.Y));
            m_chooseFromListMatrix.SelectionMode = SboMatrixSelectionMode.smx_ROW_SELECTION;
            m_chooseFromListMatrix.LocalizationKey = @"Logex.AddOn.RbTransportOrderForm.ChooseFromListMatrix";
            m_chooseFromListMatrix.AffectsFormMode = false;
            m_chooseFromListMatrix.Visible = false;
            m_chooseFromListMatrix.Click += m_chooseFromListMatrix_Click;
            m_chooseFromListMatrix.DoubleClick += m_chooseFromListMatrix_DoubleClick;
            // The order of these names fixes the order of the titled results columns, and the find
            // query receives the same list.
            m_chooseFromListSelectColumns.Add(@"DocEntry");
            m_chooseFromListSelectColumns.Add(@"DocStatus");
            m_chooseFromListSelectColumns.Add(@"TransporterCardCode");
            m_chooseFromListSelectColumns.Add(@"TransportStatus");
            m_chooseFromListSelectColumns.Add(@"LoadDate");
            m_chooseFromListSelectColumns.Add(@"InvoiceDocEntry");
            m_chooseFromListSelectColumns.Add(@"Remarks");
            m_chooseFromListSelectColumns.Add(@"ShipToAddress");
            // Column 00 is hidden and zero wide. StartChooseFromListMode binds it to the first
            // results column, and the double-click and choose handlers parse it as the order
            // number passed to LoadFormData.
            SboMatrixEditTextColumn chooseFromListMatrixColumn = m_chooseFromListMatrix.Columns.Add<SboMatrixEditTextColumn>(Definitions.CHOOSE_FROM_LIST_MATRIX_COLUMN_ID_PREFIX + @"00");
            chooseFromListMatrixColumn.Title = @"#";
            chooseFromListMatrixColumn.Width = 0;
            chooseFromListMatrixColumn.Editable = false;
            chooseFromListMatrixColumn.RightJustified = false;
            chooseFromListMatrixColumn.Visible = false;
            for(int i = 0; i < m_chooseFromListSelectColumns.Count; ++i)
            {
                // The titled columns follow as PMXMF_01 to PMXMF_08, one per select column, so the
                // matrix has nine columns and the results table must return at least nine.
                string columnUid = string.Format(@"{0}{1:00}", Definitions.CHOOSE_FROM_LIST_MATRIX_COLUMN_ID_PREFIX, i + 1);
                SboMatrixEditTextColumn matrixColumn = m_chooseFromListMatrix.Columns.Add<SboMatrixEditTextColumn>(columnUid);
                matrixColumn.Title = m_chooseFromListSelectColumns[i];
                matrixColumn.Width = 80;
                matrixColumn.Editable = false;
                matrixColumn.RightJustified = false;
            }
            // Enables the four menus that SwitchVisibilityOfControls later turns off while the
            // results list is shown.
            EnableMenu(@"1290");
            EnableMenu(@"1289");
            EnableMenu(@"1288");
            EnableMenu(@"1291");
            // Runs the before-event path of find: unless the form is in update mode or has changes
            // in add mode, no prompt appears, and NewTransportOrder(false) loads an empty order in
            // find mode.
            OnFindPressed(true);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Clears and refills the three transport status values on each load. A null or blank
        /// argument, as LoadFormData passes in find mode, leaves nothing selected, so
        /// FindTransportOrder sees an empty filter.
        /// </summary>
        private void SetTransportStatusComboBoxValidValues(string setValue)
        {
            m_transportStatusComboBox.Clear();
            m_transportStatusComboBox.ValidValues.AddLocalizedDescription(@"U", "TordeniaTransportStatusRB.U", Parent.ScreenLocalizer, "Unknown");
            m_transportStatusComboBox.ValidValues.AddLocalizedDescription(@"N", "TordeniaTransportStatusRB.N", Parent.ScreenLocalizer, "Not picked");
            m_transportStatusComboBox.ValidValues.AddLocalizedDescription(@"P", "TordeniaTransportStatusRB.P", Parent.ScreenLocalizer, "Picked up");
            if (!string.IsNullOrWhiteSpace(setValue))
            {
                m_transportStatusComboBox.SetSelection(setValue);
            }
        }

        /// <summary>
        /// Same pattern for the document status; a null or blank argument leaves the combo empty as
        /// a search filter.
        /// </summary>
        private void SetDocStatusComboBoxValidValues(string setValue)
        {
            m_statusComboBox.Clear();
            m_statusComboBox.ValidValues.AddLocalizedDescription(@"O", "TordeniaDocumentStatus.O", Parent.ScreenLocalizer, "Open");
            m_statusComboBox.ValidValues.AddLocalizedDescription(@"C", "TordeniaDocumentStatus.C", Parent.ScreenLocalizer, "Closed");
            if (!string.IsNullOrWhiteSpace(setValue))
            {
                m_statusComboBox.SetSelection(setValue);
            }
        }

        /// <summary>
        /// Handles the transporter list closing: stores the chosen card code, looks up its name and
        /// marks the order changed.
        /// </summary>
        private void m_transporterEditText_ChooseFromList(object sender, SboChooseFromListEventArgs e)
        {
            // Only the after event acts; what the list offers is fixed by the conditions set in
            // Initialize.
            if (e.BeforeAction) return;
            // An empty selection clears the code and the name and returns without marking the form
            // changed.
            if (string.IsNullOrEmpty(e.SelectedCodeValue))
            {
                m_transporterDataSource.Value = "";
                m_transporterNameEditText.Value = "";
                return;
            }
            m_transporterDataSource.Value = e.SelectedCodeValue;
            m_transporterNameEditText.Value = GetTransporterName(e.SelectedCodeValue);
            // ContentChanged(false) marks the change and disables print and calculate without
            // recomputing totals, because the delivery rows did not change.
            ContentChanged(false);
            // Moves a loaded, unchanged order into update mode so that OK saves it; add and find
            // modes are left as they are.
            if (FormMode == SboFormMode.fm_OK_MODE) FormMode = SboFormMode.fm_UPDATE_MODE;
        }

        /// <summary>
        /// Records that the form was edited. When asked, it also recomputes total volume, total
        /// weight, loading length and ship-to address from the documents listed in the deliveries
        /// table, using one provider call for all of them.
        /// </summary>
        private void ContentChanged(bool recalculateTransportOrderInfo)
        {
            m_isContentChanged = true;
            // Print and calculate stay disabled until EnableControls runs again on the next load.
            m_printTransportOrderButton.Enabled = false;
            m_calculateTransportCostsButton.Enabled = false;
            if (recalculateTransportOrderInfo)
            {
                SetDummyValue();
                using (new Freezer(this))
                using (TordeniaDbConnection connection = TordeniaDbConnectionMgr.GI.GetOpenDbConnection(TordeniaDbConnectionType.Sbo))
                {
                    var docRefs = new List<DocumentRef>();
                    // Example: rows (15, "120"), (67, an entry that does not parse) and
                    // (234000031, "88") give two references; the row that fails TryParse, or has
                    // an entry of 0 or less, is skipped.
                    foreach(SboDataTableRow row in m_deliveriesDataTable.Rows)
                    {
                        int baseEntry;
                        // Both columns are read with a string cast, so the table must hold them as
                        // text.
                        if (int.TryParse((string)row[Definitions.DELIVERIES_DATA_TABLE_DOCENTRY_COLUMN_ID], out baseEntry) && baseEntry > 0)
                        {
                            docRefs.Add(new DocumentRef((string)row[Definitions.DELIVERIES_DATA_TABLE_DOCUMENT_TYPE_COLUMN_ID], baseEntry));
                        }
                    }
                    // With no usable row the four fields are reset instead of queried.
                    if (docRefs.Count > 0)
                    {
                        var info = new TordeniaTransportOrderRBProvider(connection).getTransportOrderInfo(docRefs);
                        // Written with the invariant culture because SaveFormData parses these
                        // fields with the invariant culture; 12.5 is written and read back as
                        // "12.5" whatever the user's settings.
                        m_totalVolumeEditText.Value = info.TotalVolume.ToString(CultureInfo.InvariantCulture);
                        m_totalWeightEditText.Value = info.TotalWeight.ToString(CultureInfo.InvariantCulture);
                        m_loadingLengthEditText.Value = info.LoadingLength.ToString(CultureInfo.InvariantCulture);
                        m_shipToAddressMultiLineEditText.Value = info.ShipToAddress;
                    }
                    else
                    {
                        // Reset values until the transport order is saved or the base type/entry are supplied.
                        m_totalVolumeEditText.Value = @"0";
                        m_totalWeightEditText.Value = @"0";
                        m_loadingLengthEditText.Value = @"0";
                        m_shipToAddressMultiLineEditText.Value = @"";
                    }
                }
            }
        }

        /// <summary>
        /// Writes the current date as text into the off-screen dummy field. Any exception from the
        /// write is swallowed, so it never interrupts the enabling or view switch that calls it.
        /// </summary>
        private void SetDummyValue()
        {
            //Fake event to enable ok button.
            try
            {
                m_dummy.Value = DateTime.Now.ToLongDateString();
            }
            catch { }
        }

        /// <summary>
        /// Runs after a new transport status is chosen, outside find mode. Passing false keeps the
        /// calculate button disabled until the order is loaded again.
        /// </summary>
        private void m_transportStatusComboBox_Select(object sender, SboComboBoxEventArgs e)
        {
            if (FormMode != SboFormMode.fm_FIND_MODE && !e.BeforeAction)
            {
                EnableControlsByTransportStatus(false);
            }
        }

        /// <summary>
        /// Checks whether an invoice may be linked to the current order. Text that is not an
        /// integer returns false with no message. Otherwise the availability query runs for this
        /// invoice and the current order's DocEntry; a first row with DocEntry above 0 shows an
        /// error and returns false, while no row or a 0 returns true.
        /// </summary>
        private bool ValidateInvoiceNumber(string invoiceDocEntry)
        {
            int invoiceDocEntryValue;
            if (int.TryParse(invoiceDocEntry, out invoiceDocEntryValue))
            {
                using (TordeniaDbConnection connection = TordeniaDbConnectionMgr.GI.GetOpenSboConnection())
                using (var dr = connection.CreateCommand(SboCommands.GetQueryGetInvoiceAvailability(CurrentTransportOrder.DocEntry, invoiceDocEntryValue, connection)).ExecuteReader())
                {
                    if (dr.Read() && (int)dr[@"DocEntry"] > 0)
                    {
                        Parent.SetStatusBarMessageLocalized("Logex.AddOn.RbTransportOrderForm.Errors.NotAvailableInvoice", SboStatusBarMessageTime.bmt_Short, SboStatusBarMessageType.smt_Error);
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Handles the invoice list. Before it opens, the CardCode condition becomes equal to the
        /// trimmed transporter code, or not equal to empty text when no transporter is set, so only
        /// that transporter's invoices are offered once one is chosen.
        /// </summary>
        private void m_invoiceEditText_ChooseFromList(object sender, SboChooseFromListEventArgs e)
        {
            if (e.BeforeAction)
            {
                if (string.IsNullOrEmpty(m_transporterEditText.Value))
                {
                    m_invoiceChooseFromList.Conditions.ChangeCondition(@"CardCode", SboConditionOperation.co_NOT_EQUAL, @"");
                    return;
                }
                m_invoiceChooseFromList.Conditions.ChangeCondition(@"CardCode", SboConditionOperation.co_EQUAL, m_transporterEditText.Value.Trim());
                return;
            }
            // After the list closes, a chosen and available invoice fills its entry, document
            // number and total amount and marks the form changed; any other outcome clears only
            // the stored entry.
            if (!string.IsNullOrEmpty(e.SelectedCodeValue) && ValidateInvoiceNumber(e.SelectedCodeValue))
            {
                m_invoiceDataSource.Value = e.SelectedCodeValue;
                m_invoiceDocNumDataSource.Value = e.SelectedNameValue;
                m_totalAmountEditText.Value = GetTotalAmountFromInvoice(e.SelectedCodeValue);
                ContentChanged(false);
                if (FormMode == SboFormMode.fm_OK_MODE) FormMode = SboFormMode.fm_UPDATE_MODE;
            }
            else
            {
                m_invoiceDataSource.Value = "";
            }            
        }

        /// <summary>
        /// Shared by the order number, invoice number and invoice document number fields. Empty
        /// text passes; other text must parse as an integer in the database culture, or the status
        /// bar shows an error and ActionSucces is set to false.
        /// </summary>
        private void m_integerEditText_Validate(object sender, ItemEventArgs e)
        {
            int value;
            if (e.BeforeAction && !string.IsNullOrEmpty(((SboEditText)sender).Value) && !int.TryParse(((SboEditText)sender).Value, NumberStyles.Integer, Parent.SboConnection.DbCultureInfo, out value))
            {
                Parent.SetStatusBarMessageLocalized("Logex.AddOn.Errors.NotNumeric", SboStatusBarMessageTime.bmt_Short, SboStatusBarMessageType.smt_Error);
                e.ActionSucces = false;
            }
        }

        /// <summary>
        /// True when the document entry cell of the given 1-based matrix row holds any text; the
        /// value is not checked against the database.
        /// </summary>
        private bool IsValidDocEntry(int matrixRow)
        {
            return !string.IsNullOrEmpty(((SboMatrixEditTextCell)m_deliveriesMatrix.GetCell(Definitions.DELIVERIES_MATRIX_DOCENTRY_COLUMN_ID, matrixRow)).Value);
        }


        /// <summary>
        /// Handles the list on the document entry column: chooses the right list before it opens
        /// and fills the row from the chosen document afterwards.
        /// </summary>
        private void m_deliveriesMatrix_ChooseFromList(object sender, SboChooseFromListEventArgs e)
        {
            if (e.ColumnID == Definitions.DELIVERIES_MATRIX_DOCENTRY_COLUMN_ID)
            {
                // Before the list opens, the column is pointed at the list for the row's document
                // type; a type outside the three keeps whichever list was set last.
                if (e.BeforeAction)
                {
                    string baseType = ((SboMatrixComboBoxCell)m_deliveriesMatrix.GetCell(Definitions.DELIVERIES_MATRIX_DOCUMENT_TYPE_COLUMN_ID, e.Row)).Selected.Value;
                    switch (baseType)
                    {
                        case @"15":
                            m_deliveriesMatrixDocEntryColumn.ChooseFromListUID = Definitions.DELIVERY_NOTE_CHOOSE_FROM_LIST_ID;
                            m_deliveriesMatrixDocEntryColumn.ChooseFromListAlias = @"DocEntry";
                            break;
                        case @"67":
                            m_deliveriesMatrixDocEntryColumn.ChooseFromListUID = Definitions.WHS_TRANSFER_CHOOSE_FROM_LIST_ID;
                            m_deliveriesMatrixDocEntryColumn.ChooseFromListAlias = @"DocEntry";
                            break;
                        case @"234000031":
                            m_deliveriesMatrixDocEntryColumn.ChooseFromListUID = Definitions.SALES_RETURN_REQUEST_CHOOSE_FROM_LIST_ID;
                            m_deliveriesMatrixDocEntryColumn.ChooseFromListAlias = @"DocEntry";
                            break;
                    }
                }
                else
                {
                    // When no selected objects come back, the else branch below restores the row
                    // instead of filling it.
                    if (e.SelectedObjects != null)
                    {                       
                        // Flushed first so the table holds the row's current combo value and edits
                        // before the row is filled.
                        m_deliveriesMatrix.FlushToDataSource();
                        string baseType = ((SboMatrixComboBoxCell)m_deliveriesMatrix.GetCell(Definitions.DELIVERIES_MATRIX_DOCUMENT_TYPE_COLUMN_ID, e.Row)).Selected.Value;                       

                        // The matrix is 1-based and the table 0-based: matrix row 3 is filled into
                        // table index 2.
                        if (FillDataTableRow(e.SelectedCodeValue, baseType, e.Row - 1))
                        {
                            if (FormMode == SboFormMode.fm_OK_MODE) FormMode = SboFormMode.fm_UPDATE_MODE;
                            ContentChanged(true);
                            // If the filled row is the table's last row (3 rows, row 3 filled: 3
                            // <= 3), a new entry row is appended; otherwise the matrix is only
                            // reloaded.
                            if (m_deliveriesDataTable.Rows.Count <= e.Row)
                            {
                                AddAndInitializeNewMatrixRow();
                            }
                            else
                            {
                                RefreshMatrix();
                            }
                        }
                    }
                    else
                    {
                        // No document chosen: if the row exists in the table and its stored entry
                        // is empty, the text typed into the cell is cleared; if the row already
                        // holds a document, reloading the matrix restores it.
                        if (m_deliveriesDataTable.Rows.Count >= e.Row)
                        {
                            if (string.IsNullOrEmpty(m_deliveriesDataTable.GetValue(Definitions.DELIVERIES_DATA_TABLE_DOCENTRY_COLUMN_ID, e.Row - 1).ToString()))
                            {
                                ((SboMatrixEditTextCell)m_deliveriesMatrix.GetCell(Definitions.DELIVERIES_MATRIX_DOCENTRY_COLUMN_ID, e.Row)).Value = @"";
                            }
                            else
                            {
                                RefreshMatrix();
                            }
                        }
                    }
                }
            }
        }
                
        /// <summary>
        /// Guards clicks on the deliveries matrix. Row 0 is the title row, and clicks there are
        /// cancelled on both events.
        /// </summary>
        private void m_deliveriesMatrix_Click(object sender, SboMatrixEventArgs e)
        {
            if (e.Row == 0)
            {
                e.Cancel = true;
                return;
            }
            if (!e.BeforeAction)
            {
                // After a click on a document entry cell that holds no text, a Tab keystroke is
                // sent through the host, moving the cursor on from that cell.
                if ((e.ColumnID == Definitions.DELIVERIES_MATRIX_DOCENTRY_COLUMN_ID) && !IsValidDocEntry(e.Row))
                {
                    Parent.Host.SendKeys(@"{TAB}");
                }
            }
            else
            {
                // Before event: when the row has no document type selected, clicks on the type or
                // the entry cell are cancelled.
                if (e.ColumnID == Definitions.DELIVERIES_MATRIX_DOCUMENT_TYPE_COLUMN_ID || e.ColumnID == Definitions.DELIVERIES_MATRIX_DOCENTRY_COLUMN_ID)
                {
                    if (((SboMatrixComboBoxCell)m_deliveriesMatrix.GetCell(Definitions.DELIVERIES_MATRIX_DOCUMENT_TYPE_COLUMN_ID, e.Row)).Selected == null)
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// After a Tab keystroke in the document type column, one more Tab is sent through the
        /// host.
        /// </summary>
        private void m_deliveriesMatrix_KeyDown(object sender, KeyDownEventArgs e)
        {
            if (!e.BeforeAction)
            {
                if (e.Key == '\t' && e.ColumnId == Definitions.DELIVERIES_MATRIX_DOCUMENT_TYPE_COLUMN_ID)
                {
                    Parent.Host.SendKeys(@"{TAB}");
                }
            }
        }

        /// <summary>
        /// Runs after a new document type is chosen on a row that already shows an entry. The
        /// comparison reads the table before the flush, so the table still holds the old type; on a
        /// difference the row's entry, number, date, customer and address are cleared, so a
        /// document of the old type does not stay under the new type.
        /// </summary>
        private void m_deliveriesMatrix_ComboBoxSelect(object sender, SboMatrixEventArgs e)
        {
            if (!e.BeforeAction && e.ColumnID == Definitions.DELIVERIES_MATRIX_DOCUMENT_TYPE_COLUMN_ID && ((SboMatrixComboBoxCell)m_deliveriesMatrix.GetCell(Definitions.DELIVERIES_MATRIX_DOCUMENT_TYPE_COLUMN_ID, e.Row)).Selected.Value != (string)m_deliveriesDataTable.GetValue(Definitions.DELIVERIES_DATA_TABLE_DOCUMENT_TYPE_COLUMN_ID, e.Row - 1) && IsValidDocEntry(e.Row))
            {
                m_deliveriesMatrix.FlushToDataSource();
                m_deliveriesDataTable.SetValue(Definitions.DELIVERIES_DATA_TABLE_DOCENTRY_COLUMN_ID, e.Row - 1, Definitions.DOCENTRY_FAKE_VALUE);
                m_deliveriesDataTable.SetValue(Definitions.DELIVERIES_DATA_TABLE_DOCNUM_COLUMN_ID, e.Row - 1, Definitions.DOCNUM_FAKE_VALUE);
                m_deliveriesDataTable.SetValue(Definitions.DELIVERIES_DATA_TABLE_DATE_COLUMN_ID, e.Row - 1, @"");
                m_deliveriesDataTable.SetValue(Definitions.DELIVERIES_DATA_TABLE_CARDCODE_COLUMN_ID, e.Row - 1, @"");
                m_deliveriesDataTable.SetValue(Definitions.DELIVERIES_DATA_TABLE_CARDNAME_COLUMN_ID, e.Row - 1, @"");
                m_deliveriesDataTable.SetValue(Definitions.DELIVERIES_DATA_TABLE_COUNTRY_COLUMN_ID, e.Row - 1, @"");
                m_deliveriesDataTable.SetValue(Definitions.DELIVERIES_DATA_TABLE_CITY_COLUMN_ID, e.Row - 1, @"");
                m_deliveriesDataTable.SetValue(Definitions.DELIVERIES_DATA_TABLE_ZIPCODE_COLUMN_ID, e.Row - 1, @"");
                m_deliveriesDataTable.SetValue(Definitions.DELIVERIES_DATA_TABLE_STREET_COLUMN_ID, e.Row - 1, @"");
                RefreshMatrix();
            }
        }

        /// <summary>
        /// A row may hold a delivery, an inventory transfer or a return request, so the link
        /// target is set from that row's document type just before the link opens.
        /// </summary>
        private void m_deliveriesMatrix_LinkPressed(object sender, SboMatrixEventArgs e)
        {
            if (e.BeforeAction && e.ColumnID == Definitions.DELIVERIES_MATRIX_DOCENTRY_COLUMN_ID)
            {
                // A type outside the three leaves the link target from the previous press.
                switch (((SboMatrixComboBoxCell)m_deliveriesMatrix.GetCell(Definitions.DELIVERIES_MATRIX_DOCUMENT_TYPE_COLUMN_ID, e.Row)).Selected.Value)
                {
                    case @"15":
                        m_deliveriesMatrixDocEntryColumn.LinkedBusinessObject = SboBusinessObjectType.cfl_DELIVERY_NOTES;
                        break;
                    case @"67":
                        m_deliveriesMatrixDocEntryColumn.LinkedBusinessObject = SboBusinessObjectType.cfl_INVENTORY_TRANSFERS;
                        break;
                    case @"234000031":
                        m_deliveriesMatrixDocEntryColumn.LinkedBusinessObject = SboBusinessObjectType.cfl_RETURN_REQUEST;
                        break;
                }
            }
        }

        /// <summary>
        /// Searches column by column: every row is checked for the first name in the list before
        /// any row is checked for the next, and the first hit is selected. Example: searching "12"
        /// where row 3 has DocEntry 120 and row 1 has Remarks "12 pallets" selects row 3, because
        /// DocEntry comes first. Matching is a case-sensitive substring test, so empty search text
        /// selects row 1 when there are results.
        /// </summary>
        private void TryToFind()
        {
            foreach (string column in m_chooseFromListSelectColumns)
            {
                for (int i = 0; i < m_chooseFromListDataTable.Rows.Count; i++)
                {
                    if (m_chooseFromListDataTable.GetValue(column, i).ToString().Contains(m_findEditText.Value))
                    {
                        // Table index i is matrix row i + 1.
                        m_chooseFromListMatrix.SelectRow(i+1);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Keys in the find field of the results list either search or move the selection.
        /// </summary>
        private void m_findEditText_KeyDown(object sender, KeyDownEventArgs e)
        {
            if (!e.BeforeAction)
            {
                // Only after events act. Keys.D0 is 48, and Down, Up, Home and End are 40, 38, 36
                // and 35, so the navigation keys never start a search; other keys below 48, such
                // as Backspace (8), do nothing.
                int key = e.Key;
                // Key codes from the 0 key upward are treated as typed text and trigger a search.
                // Lower codes are handled as navigation.
                if (key >= (int)Keys.D0)
                {
                    TryToFind();
                    return;
                }
                // GetRealSelectedRow gives the 1-based selected row; Down stops at the last row
                // and Up stops at row 1.
                int current = m_chooseFromListMatrix.GetRealSelectedRow(this);
                switch (key)
                {
                    case (int)Keys.Down:
                        if (current < m_chooseFromListMatrix.RowCount)
                        {
                            m_chooseFromListMatrix.SelectRow(current + 1);
                        }
                        break;
                    case (int)Keys.Up:
                        if (current > 1)
                        {
                            m_chooseFromListMatrix.SelectRow(current - 1);
                        }
                        break;
                    case (int)Keys.Home:
                        m_chooseFromListMatrix.SelectRow(1);
                        break;
                    case (int)Keys.End:
                        m_chooseFromListMatrix.SelectRow(m_chooseFromListMatrix.RowCount);
                        break;
                    default: break;
                }
            }
        }

        /// <summary>
        /// Clicking a result row selects it; clicks on the title row are cancelled.
        /// </summary>
        private void m_chooseFromListMatrix_Click(object sender, SboMatrixEventArgs e)
        {
            if (e.Row == 0)
            {
                e.Cancel = true;
                return;
            }
            if (!e.BeforeAction && e.Row > 0)
            {
                m_chooseFromListMatrix.SelectRow(e.Row);
            }
        }

        /// <summary>
        /// Opens the double-clicked result: hidden column 00 is parsed as the order number, the
        /// order view comes back, and a positive number loads that order in OK mode. Text that does
        /// not parse leaves 0, so the view returns with nothing loaded.
        /// </summary>
        private void m_chooseFromListMatrix_DoubleClick(object sender, SboMatrixEventArgs e)
        {
            if (e.Row == 0)
            {
                e.Cancel = true;
                return;
            }
            if (!e.BeforeAction && e.Row > 0)
            {
                int transportOrderId;
                int.TryParse(((SboMatrixEditTextCell)m_chooseFromListMatrix.GetCell(Definitions.CHOOSE_FROM_LIST_MATRIX_COLUMN_ID_PREFIX + @"00", e.Row)).Value, out transportOrderId);
                m_chooseFromListMode = false;
                SwitchVisibilityOfControls(true);
                if (transportOrderId > 0)
                {
                    FormMode = SboFormMode.fm_OK_MODE;
                    LoadFormData(transportOrderId);
                }
            }
        }
        #endregion

        #region Navigation

        /// <summary>
        /// First record: an empty condition in ascending order, so the lowest DocEntry is loaded.
        /// </summary>
        protected override void OnFirstRecordPressed(bool beforeAction)
        {
            base.OnFirstRecordPressed(beforeAction);
            Navigate(beforeAction, Parent.SboConnection.DbTool.GetQueryBuilder(false), false);
        }

        /// <summary>
        /// Shared by the four record buttons: loads the first order matching the condition when
        /// sorted by DocEntry, ascending or, with desc, descending. Find mode is left on both
        /// events, but the query runs only on the before event and only when the user accepts
        /// losing changes. With no match the current order stays as it is.
        /// </summary>
        private void Navigate(bool beforeAction, DbQueryBuilder whereClause, bool desc)
        {
            if (FormMode == SboFormMode.fm_FIND_MODE) FormMode = SboFormMode.fm_OK_MODE;
            if (!beforeAction)
                return;
            if (!CheckIfChangesWillBeLostAndShowMessage())
            {
                return;
            }
            // The read runs inside a transaction scope that is completed after the connection has
            // been released.
            using (var ts = TordeniaDbConnection.GetNewTransactionScope())
            {
                using (TordeniaDbConnection connection = TordeniaDbConnectionMgr.GI.GetOpenDbConnection(TordeniaDbConnectionType.Sbo))
                {
                    DbQueryBuilder queryOrder = connection.DbTool.GetQueryBuilder(false).EscTableColumnName(@"TORDENIA_TOHE_RB", @"DocEntry");
                    
                    if (desc)
                    {
                        queryOrder = queryOrder.Desc;
                    }
                    List<TordeniaTransportOrderRB> toList = new List<TordeniaTransportOrderRB>();
                    // The helper fills toList; only its first element is used.
                    TordeniaInternalBusinessObjectHelper.GetBOsByWhereClause(s_log, connection, typeof(TordeniaTransportOrderRB), whereClause.ToString(), queryOrder.ToString(), 1, false, toList);
                    if (toList.Count > 0)
                    {
                        LoadFormData(toList[0], false);
                    }
                }
                ts.Complete();
            }
        }

        /// <summary>
        /// Previous record: DocEntry below the current one, descending. With current order 42 and
        /// orders 17, 40 and 41 stored, 41 is loaded. Without a saved current order the condition
        /// stays empty and the highest DocEntry is loaded, as for last record.
        /// </summary>
        protected override void OnPreviousRecordPressed(bool beforeAction)
        {
            base.OnPreviousRecordPressed(beforeAction);
            DbQueryBuilder whereClause = Parent.SboConnection.DbTool.GetQueryBuilder(false);
            if ((CurrentTransportOrder != null) && (CurrentTransportOrder.DocEntry.HasValue))
            {
                whereClause = whereClause.EscTableColumnName(@"TORDENIA_TOHE_RB", @"DocEntry").Lt.Append(SqlCommandHelper.FormatAndEscapeColumnValue(CurrentTransportOrder.DocEntry.Value, Parent.SboConnection.DbCultureInfo));
            }
            Navigate(beforeAction, whereClause, true);
        }

        /// <summary>
        /// Next record: DocEntry above the current one, ascending. From 42 with 43 and 50 stored,
        /// 43 is loaded; without a saved current order the lowest DocEntry is loaded.
        /// </summary>
        protected override void OnNextRecordPressed(bool beforeAction)
        {
            base.OnNextRecordPressed(beforeAction);
            DbQueryBuilder whereClause = Parent.SboConnection.DbTool.GetQueryBuilder(false);
            if ((CurrentTransportOrder != null) && (CurrentTransportOrder.DocEntry.HasValue))
            {
                whereClause = whereClause.EscTableColumnName(@"TORDENIA_TOHE_RB", @"DocEntry").Gt.Append(SqlCommandHelper.FormatAndEscapeColumnValue(CurrentTransportOrder.DocEntry.Value, Parent.SboConnection.DbCultureInfo));
            }
            Navigate(beforeAction, whereClause, false);
        }

        /// <summary>
        /// Last record: an empty condition in descending order, so the highest DocEntry is loaded.
        /// </summary>
        protected override void OnLastRecordPressed(bool beforeAction)
        {
            base.OnLastRecordPressed(beforeAction);
            Navigate(beforeAction, Parent.SboConnection.DbTool.GetQueryBuilder(false), true);
        }

        /// <summary>
        /// On the before event, and only when pending changes may be dropped, loads an empty order
        /// and switches to find mode.
        /// </summary>
        protected override void OnFindPressed(bool beforeAction)
        {
            base.OnFindPressed(beforeAction);
            if(beforeAction)
            {
                if (!CheckIfChangesWillBeLostAndShowMessage())
                {
                    return;
                }
                NewTransportOrder(false);
            }
        }

        /// <summary>
        /// Splits the work over both events of the add menu; the after event loads the empty order
        /// in add mode with a fresh entry row.
        /// </summary>
        protected override void OnAddPressed(bool beforeAction)
        {
            base.OnAddPressed(beforeAction);
            // The new empty order is loaded on the after event only when the user did not cancel
            // the warning.
            if (beforeAction)
            {
                m_newOrderConfirmed = CheckIfChangesWillBeLostAndShowMessage();
            }
            else if (m_newOrderConfirmed)
            {
                NewTransportOrder(true);
            }
        }

        /// <summary>
        /// Reloads on the before event from the in-memory CurrentTransportOrder rather than from a
        /// new read: header fields come from that object, while the lines are queried again by its
        /// DocEntry.
        /// </summary>
        protected override void OnRefreshPressed(MenuEventArgs e)
        {
            base.OnRefreshPressed(e);
            if (e.BeforeAction)
            {
                if (!CheckIfChangesWillBeLostAndShowMessage())
                {
                    return;
                }
                if (CurrentTransportOrder != null)
                {
                    LoadFormData(CurrentTransportOrder, false);
                }
            }
        }

        /// <summary>
        /// Returns false only when there is something to lose, meaning add mode with
        /// m_isContentChanged set or update mode, and the user does not answer OK to the prompt. In
        /// OK or find mode it returns true without asking.
        /// </summary>
        private bool CheckIfChangesWillBeLostAndShowMessage()
        {
            if (((FormMode == SboFormMode.fm_ADD_MODE && m_isContentChanged) || FormMode == SboFormMode.fm_UPDATE_MODE) && 
                Parent.ShowMessageBoxLocalized("Logex.AddOn.Messages.ChangesLost", MessageBoxButtons.OKCancel) != DialogResult.OK)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Loads a new empty business object from the provider. Add mode is set before loading so
        /// EnableControls treats the order as new; for find mode the form is then switched to find
        /// mode and the transporter text cleared. The freezer holds off redrawing until the using
        /// blocks end.
        /// </summary>
        private void NewTransportOrder(bool isAddMode)
        {
            using (new Freezer(this))
            using (TordeniaDbConnection connection = TordeniaDbConnectionMgr.GI.GetOpenDbConnection(TordeniaDbConnectionType.Sbo))
            using (TordeniaTransportOrderRB transportOrder = new TordeniaTransportOrderRBProvider(connection).GetNewBO())
            {
                FormMode = SboFormMode.fm_ADD_MODE;
                LoadFormData(transportOrder, !isAddMode);
                if (!isAddMode)
                {
                    FormMode = SboFormMode.fm_FIND_MODE;
                    m_transporterEditText.Value = "";
                }
            }
        }

        /// <summary>
        /// Adds a matrix row, and a table row only when the table is shorter than the matrix, so
        /// both stay the same length. Example: after two lines are loaded the matrix gets row 3 and
        /// the table gets index 2, which InitializeNewRow fills.
        /// </summary>
        private void AddAndInitializeNewMatrixRow()
        {
            m_deliveriesMatrix.AddRow();
            if (m_deliveriesDataTable.Rows.Count < m_deliveriesMatrix.RowCount)
            {
                m_deliveriesDataTable.Rows.Add();
            }
            InitializeNewRow();
            RefreshMatrix();
        }

        /// <summary>
        /// Gives the last row type 15 and DOCENTRY_FAKE_VALUE as its entry, and resets the entry
        /// column's list alias. Nothing is written while the table has no columns, that is before
        /// any lines query has run.
        /// </summary>
        private void InitializeNewRow()
        {
            if ((m_deliveriesDataTable.Columns.Count > 0) && (m_deliveriesMatrix.RowCount > 0))
            {
                m_deliveriesDataTable.SetValue(Definitions.DELIVERIES_DATA_TABLE_DOCUMENT_TYPE_COLUMN_ID, m_deliveriesMatrix.RowCount - 1, @"15");
                m_deliveriesDataTable.SetValue(Definitions.DELIVERIES_DATA_TABLE_DOCENTRY_COLUMN_ID, m_deliveriesMatrix.RowCount - 1, Definitions.DOCENTRY_FAKE_VALUE);
                m_deliveriesMatrixDocEntryColumn.ChooseFromListAlias = @"DocEntry";
            }
        }

        /// <summary>
        /// Reads the order with this DocEntry and shows it; when the provider returns null the form
        /// keeps its current content.
        /// </summary>
        public void LoadFormData(int docEntry)
        {
            using (new Freezer(this))
            using (TordeniaDbConnection connection = TordeniaDbConnectionMgr.GI.GetOpenDbConnection(TordeniaDbConnectionType.Sbo))
            using (TordeniaTransportOrderRB transportOrder = new TordeniaTransportOrderRBProvider(connection).GetBO(docEntry))
            {
                if (transportOrder != null)
                {
                    LoadFormData(transportOrder, false);
                }
            }
        }

        /// <summary>
        /// Fills table row row from the database for the chosen document. Returns false only for a
        /// duplicate. An entry that is not a positive integer, or a document the data query does
        /// not find, returns true with nothing written. A document the availability query reports
        /// as taken only raises a warning and is still added.
        /// </summary>
        private bool FillDataTableRow(string strDocEntry, string docType, int row)
        {
            int value;
            if (int.TryParse(strDocEntry, out value) && value > 0)
            {
                for (int i = 0; i < m_deliveriesDataTable.Rows.Count; i++)
                {
                    // A duplicate is another row with the same type and entry text. Example: row 0
                    // holds (15, "120") and row 2 now gets delivery 120, so the loop hits row 0
                    // and rejects it; the same entry with type 67 is accepted.
                    if (i != row && docType == m_deliveriesDataTable.GetValue(Definitions.DELIVERIES_DATA_TABLE_DOCUMENT_TYPE_COLUMN_ID, i).ToString() && strDocEntry == m_deliveriesDataTable.GetValue(Definitions.DELIVERIES_DATA_TABLE_DOCENTRY_COLUMN_ID, i).ToString() )
                    {
                        Parent.SetStatusBarMessageLocalized("Logex.AddOn.RbTransportOrderForm.Errors.DuplicateDocEntry", SboStatusBarMessageTime.bmt_Short, SboStatusBarMessageType.smt_Error);
                        return false;
                    }
                }

                using (TordeniaDbConnection connection = TordeniaDbConnectionMgr.GI.GetOpenSboConnection())
                {
                    // The availability query gets the current order's DocEntry with the document;
                    // a first row with DocEntry above 0 only shows a warning.
                    using (var dr = connection.CreateCommand(SboCommands.GetQueryGetDocumentAvailability(CurrentTransportOrder.DocEntry, value, docType, connection)).ExecuteReader())
                    {
                        if (dr.Read() && (int)dr[@"DocEntry"] > 0)
                        {
                            Parent.SetStatusBarMessageLocalized(@"Logex.AddOn.RbTransportOrderForm.Errors.NotAvailableDocEntry", SboStatusBarMessageTime.bmt_Short, SboStatusBarMessageType.smt_Warning);
                        }
                    }
                    using (var dr = connection.CreateCommand(SboCommands.GetQueryGetDocumentData(value, docType, connection)).ExecuteReader())
                    {
                        if (dr.Read())
                        {
                            m_deliveriesDataTable.SetValue(Definitions.DELIVERIES_DATA_TABLE_DOCENTRY_COLUMN_ID, row, strDocEntry);
                            // The query must return DocNum as Int32 and DocDate as DateTime. A
                            // document without a partner or ship-to address returns NULL in the
                            // customer and address fields; those cells are left empty.
                            m_deliveriesDataTable.SetValue(Definitions.DELIVERIES_DATA_TABLE_DOCNUM_COLUMN_ID, row, (int)dr[@"DocNum"]);
                            m_deliveriesDataTable.SetValue(Definitions.DELIVERIES_DATA_TABLE_DATE_COLUMN_ID, row, (DateTime)dr[@"DocDate"]);
                            m_deliveriesDataTable.SetValue(Definitions.DELIVERIES_DATA_TABLE_CARDCODE_COLUMN_ID, row, dr[@"CardCode"].ToString());
                            m_deliveriesDataTable.SetValue(Definitions.DELIVERIES_DATA_TABLE_CARDNAME_COLUMN_ID, row, dr[@"CardName"].ToString());
                            m_deliveriesDataTable.SetValue(Definitions.DELIVERIES_DATA_TABLE_COUNTRY_COLUMN_ID, row, dr[@"Country"].ToString());
                            m_deliveriesDataTable.SetValue(Definitions.DELIVERIES_DATA_TABLE_CITY_COLUMN_ID, row, dr[@"City"].ToString());
                            m_deliveriesDataTable.SetValue(Definitions.DELIVERIES_DATA_TABLE_ZIPCODE_COLUMN_ID, row, dr[@"ZipCode"].ToString());
                            m_deliveriesDataTable.SetValue(Definitions.DELIVERIES_DATA_TABLE_STREET_COLUMN_ID, row, dr[@"Street"].ToString());
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the invoice's DocTotal as invariant text, so 1234.5 becomes "1234.5", or empty
        /// text when the argument is not an integer or no row comes back.
        /// </summary>
        private static string GetTotalAmountFromInvoice(string invoiceNumber)
        {
            int invoiceEntryValue;
            if (int.TryParse(invoiceNumber, out invoiceEntryValue))
            {
                using (TordeniaDbConnection connection = TordeniaDbConnectionMgr.GI.GetOpenSboConnection())
                using (var dr = connection.CreateCommand(SboCommands.GetQueryGetInvoiceDocTotal(invoiceEntryValue, connection)).ExecuteReader())
                {
                    if (dr.Read())
                    {
                        double docTotal = Convert.ToDouble(dr[@"DocTotal"]);
                        return docTotal.ToString(CultureInfo.InvariantCulture);
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the partner's U_TORDENIA_RB_TRCD value, shown as the transporter name; empty
        /// text for an empty code or when no row is found.
        /// </summary>
        private static string GetTransporterName(string cardCode)
        {
            if (!string.IsNullOrEmpty(cardCode))
            {
                using (TordeniaDbConnection connection = TordeniaDbConnectionMgr.GI.GetOpenSboConnection())
                using (var dr = connection.CreateCommand(SboCommands.GetQueryGetTransporterName(cardCode, connection)).ExecuteReader())
                {
                    if (dr.Read())
                    {
                        return (string)dr[@"U_TORDENIA_RB_TRCD"];
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Shows an order and sets what may be edited. The grid is emptied first; then header
        /// fields, combos and lines are filled, an entry row is added for open saved orders and for
        /// new orders outside find mode, and EnableControls runs. Any exception is logged and shown
        /// on the status bar, and the form keeps whatever was filled before it.
        /// </summary>
        private void LoadFormData(TordeniaTransportOrderRB transport, bool isFindMode)
        {
            try
            {
                using (new Freezer(this))
                using (TordeniaDbConnection connection = TordeniaDbConnectionMgr.GI.GetOpenSboConnection())
                {
                    // Clearing the table and reloading the matrix empties the grid before
                    // CurrentTransportOrder changes.
                    m_deliveriesDataTable.Clear();
                    m_deliveriesMatrix.LoadFromDataSource();
                    // From here CurrentTransportOrder is the loaded object; the availability
                    // queries and SaveFormData use its DocEntry and Version.
                    CurrentTransportOrder = transport;
                    m_invoiceNumberEditText.Value = string.Empty;

                    m_docEntryEditText.Value = transport.DocEntry.HasValue ? transport.DocEntry.ToString() : string.Empty;
                    m_loadDateEditText.Value = transport.LoadDate.HasValue ? SboHelper.ConvertDateToBoundEditTextValue(transport.LoadDate.Value) : "";
                    // Data-bound fields are written through their user data sources.
                    m_transporterDataSource.Value = transport.TransporterCardCode ?? string.Empty;
                    // An InvoiceDocEntry of 0 or less, or none, is shown as empty.
                    m_invoiceDataSource.Value = transport.InvoiceDocEntry > 0 ? transport.InvoiceDocEntry.ToString() : string.Empty;
                    m_invoiceDocNumDataSource.Value = transport.InvoiceDocNum ?? string.Empty;
                    m_transporterNameEditText.Value = GetTransporterName(transport.TransporterCardCode);
                    // Numbers are written with the invariant culture, the culture SaveFormData
                    // parses with, so 3.75 shows and saves as "3.75".
                    m_totalVolumeEditText.Value = transport.TotalVolume.ToString(CultureInfo.InvariantCulture);
                    m_totalWeightEditText.Value = transport.TotalWeight.ToString(CultureInfo.InvariantCulture);
                    m_loadingLengthEditText.Value = transport.LoadingLength.ToString(CultureInfo.InvariantCulture);
                    m_estimatedCostEditText.Value = transport.EstimatedCost.ToString(CultureInfo.InvariantCulture);
                    // Optional amounts use ?. so a missing value writes null into the field.
                    m_totalAmountEditText.Value = transport.TotalAmount?.ToString(CultureInfo.InvariantCulture);
                    m_amountEditText.Value = transport.Amount?.ToString(CultureInfo.InvariantCulture);
                    m_dieselTaxEditText.Value = transport.DieselTax?.ToString(CultureInfo.InvariantCulture);
                    m_insuranceEditText.Value = transport.Insurance?.ToString(CultureInfo.InvariantCulture);
                    m_extraCostsEditText.Value = transport.ExtraCosts?.ToString(CultureInfo.InvariantCulture);
                    m_docEntryEditText.Value = transport.DocEntry.ToString();
                    m_vertollingEditText.Value = transport.Vertolling?.ToString(CultureInfo.InvariantCulture);
                    m_deliveryToIslandEditText.Value = transport.DeliveryToIsland?.ToString(CultureInfo.InvariantCulture);
                    m_cashOnDeliveryEditText.Value = transport.CashOnDelivery?.ToString(CultureInfo.InvariantCulture);

                    // In find mode neither status combo gets a selection, so both stay empty as
                    // search filters; otherwise they show the order's statuses converted to column
                    // values.
                    SetTransportStatusComboBoxValidValues(!isFindMode ? (string)m_transportStatusConvertor.ConvertBOPropertyToColumn(transport.TransportStatus) : null);
                    SetDocStatusComboBoxValidValues(!isFindMode ? (string)m_statusConvertor.ConvertBOPropertyToColumn(transport.DocStatus) : null);
                    // The small vehicle selection is set in every mode, find mode included.
                    m_smallVechileComboBox.SetSelection((string)m_smallVechileConvertor.ConvertBOPropertyToColumn(transport.SmallVehicle));

                    m_shipToAddressMultiLineEditText.Value = transport.ShipToAddress;
                    m_remarksMultiLineEditText.Value = transport.Remarks;
                    m_secondDeliveryEditText.Value = transport.SecondDelivery;
                    m_routeNumberEditText.Value = transport.DocNum;

                    // Lines come from the database by DocEntry, not from the object's Lines. The
                    // query result also defines the table's columns, which BindDataTable then
                    // binds by name.
                    string query = SboCommands.GetQueryGetAllTransportOrderLines(transport.DocEntry, connection);
                    m_deliveriesDataTable.ExecuteQuery(query);
                    BindDataTable();
                    RefreshMatrix();
                    // Resets the deletion count, so RefreshMatrix stops deleting untyped rows
                    // until the next row removal.
                    m_deliveriesMatrixDeletedLinesCount = 0;
                    // A saved order goes to OK mode and gets an entry row only while open; a new
                    // order outside find mode gets one too, and in find mode the grid stays empty.
                    if (transport.DocEntry.HasValue)
                    {
                        if (transport.DocStatus == TordeniaDocumentStatus.Open)
                        {
                            AddAndInitializeNewMatrixRow();
                        }

                        FormMode = SboFormMode.fm_OK_MODE;
                    }
                    else if (!isFindMode)
                    {
                        AddAndInitializeNewMatrixRow();
                    }
                    // Runs after the mode change above, because EnableControls reads FormMode.
                    EnableControls(transport.DocStatus == TordeniaDocumentStatus.Open, isFindMode);
                    // Cleared last, after all the writes above, so the freshly loaded order counts
                    // as unchanged.
                    m_isContentChanged = false;
                }
            }
            catch (Exception ex)
            {
                s_log.Debug(ex.Message, ex);
                Parent.SetStatusBarMessage(ex.Message, SboStatusBarMessageTime.bmt_Short, SboStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Sets editability from the document status, the form mode and find mode. Outside find
        /// mode it then calls EnableControlsByTransportStatus, which overrides most of the fields
        /// set here.
        /// </summary>
        private void EnableControls(bool isTransportOrderOpen, bool isFindMode)
        {
            SetDummyValue();
            //User can edit transport order until it is not saved and also he can't edit BO in find mode
            bool enableNewTransportOrder = FormMode == SboFormMode.fm_ADD_MODE && !isFindMode;
            // && binds tighter than ||, so editing is allowed for a new order outside find mode or
            // for an open order outside find mode. Example: an open saved order in OK mode gives
            // true; a closed one gives false.
            m_enableEditTransportOrder = enableNewTransportOrder || isTransportOrderOpen && !isFindMode;

            EnableOrDisableMenu("1281", !isFindMode);
            EnableOrDisableMatrixColumns(!isFindMode && m_enableEditTransportOrder);
            // Menu 1282 stays enabled except for a new order in add mode outside find mode.
            EnableOrDisableMenu("1282", FormMode != SboFormMode.fm_ADD_MODE || isFindMode);
            EnableOrDisableMenu("1304", m_enableEditTransportOrder);
            // Print is off in find mode and for new orders; calculate also needs editing to be
            // allowed.
            m_printTransportOrderButton.Enabled = !isFindMode && !enableNewTransportOrder;
            m_calculateTransportCostsButton.Enabled = !isFindMode && !enableNewTransportOrder && m_enableEditTransportOrder;
            m_transporterEditText.Enabled = m_enableEditTransportOrder | isFindMode;
            // && binds tighter than |, so this reads as editing allowed, or order open, or find
            // mode on an order that is not new; the new-order test applies only to the find-mode
            // term.
            m_transportStatusComboBox.Enabled = m_enableEditTransportOrder | isTransportOrderOpen | isFindMode && !enableNewTransportOrder;
            m_totalVolumeEditText.Enabled = m_enableEditTransportOrder;
            m_totalWeightEditText.Enabled = m_enableEditTransportOrder;
            m_loadingLengthEditText.Enabled = m_enableEditTransportOrder;
            m_estimatedCostEditText.Enabled = m_enableEditTransportOrder;
            m_remarksMultiLineEditText.Enabled = m_enableEditTransportOrder;
            m_invoiceDocNumberEditText.Enabled = m_enableEditTransportOrder | isFindMode;
            m_dieselTaxEditText.Enabled = m_enableEditTransportOrder;
            m_amountEditText.Enabled = m_enableEditTransportOrder;
            m_insuranceEditText.Enabled = m_enableEditTransportOrder;
            m_extraCostsEditText.Enabled = m_enableEditTransportOrder;
            // The order number field is a search input only.
            m_docEntryEditText.Enabled = isFindMode;
            // The document status can be chosen in find mode, or on an open order that is not in
            // add mode.
            m_statusComboBox.Enabled = isFindMode || isTransportOrderOpen && FormMode != SboFormMode.fm_ADD_MODE;
            m_loadDateEditText.Enabled = m_enableEditTransportOrder | isFindMode;
            m_secondDeliveryEditText.Enabled = m_enableEditTransportOrder;
            m_vertollingEditText.Enabled = m_enableEditTransportOrder;
            m_deliveryToIslandEditText.Enabled = m_enableEditTransportOrder;
            m_cashOnDeliveryEditText.Enabled = m_enableEditTransportOrder;
            m_smallVechileComboBox.Enabled = m_enableEditTransportOrder;
            m_routeNumberEditText.Enabled = m_enableEditTransportOrder | isFindMode;

            if (!isFindMode)
            {
                // True for saved orders, letting the calculate button follow the transport status;
                // for a new order it stays off.
                EnableControlsByTransportStatus(!enableNewTransportOrder);
            }
        }

        /// <summary>
        /// Each flag needs both the matching transport status and m_enableEditTransportOrder, so a
        /// closed order or no selection leaves all three false and locks every field below. Unknown
        /// opens the delivery rows and the load fields, Not picked and Picked up open the cost and
        /// extra fields, and the invoice field opens for any editable order whose status is not
        /// Unknown.
        /// </summary>
        private void EnableControlsByTransportStatus(bool isCalcButtonEnabled)
        {
            SetDummyValue();
            bool isUnknown = false;
            bool isNotPicked = false;
            bool isPicked = false;
            if (m_transportStatusComboBox.Selected != null)
            {
                string status = m_transportStatusComboBox.Selected.Value;
                isUnknown = (status == TordeniaTransportStatusRBColumnValues.Unknown.VALUE) && m_enableEditTransportOrder;
                isNotPicked = (status == TordeniaTransportStatusRBColumnValues.NotPicked.VALUE) && m_enableEditTransportOrder;
                isPicked = (status == TordeniaTransportStatusRBColumnValues.PickedUp.VALUE) && m_enableEditTransportOrder;
            }
            EnableOrDisableMatrixColumns(isUnknown);
            // Example: an open order with status Unknown enables calculate when called from
            // EnableControls with true; after a status change the argument is false and it stays
            // off.
            m_calculateTransportCostsButton.Enabled = isUnknown && isCalcButtonEnabled;
            m_transporterEditText.Enabled = isUnknown;
            m_totalVolumeEditText.Enabled = isUnknown;
            m_totalWeightEditText.Enabled = isUnknown;
            m_loadingLengthEditText.Enabled = isUnknown;
            m_estimatedCostEditText.Enabled = isUnknown;
            m_remarksMultiLineEditText.Enabled = isUnknown;
            m_invoiceDocNumberEditText.Enabled = !isUnknown && m_enableEditTransportOrder;
            m_dieselTaxEditText.Enabled = isNotPicked || isPicked;
            m_insuranceEditText.Enabled = isNotPicked || isPicked;
            m_amountEditText.Enabled = isNotPicked || isPicked;
            m_extraCostsEditText.Enabled = isNotPicked || isPicked;
            m_secondDeliveryEditText.Enabled = isNotPicked || isPicked;
            m_vertollingEditText.Enabled = isNotPicked || isPicked;
            m_deliveryToIslandEditText.Enabled = isNotPicked || isPicked;
            m_cashOnDeliveryEditText.Enabled = isNotPicked || isPicked;
            m_smallVechileComboBox.Enabled = isNotPicked || isPicked;
            // The route number can be edited under any of the three statuses.
            m_routeNumberEditText.Enabled = isUnknown || isNotPicked || isPicked;
        }

        /// <summary>
        /// When disabling, the matrix is first reloaded from the table, dropping edits not yet
        /// flushed. Only the type and entry columns are ever made editable, and menu 1293, which
        /// OnAllMenuEvents treats as a row removal, follows the same switch.
        /// </summary>
        private void EnableOrDisableMatrixColumns(bool enable)
        {
            if (!enable)
            {
                m_deliveriesMatrix.LoadFromDataSource();
            }
            m_deliveriesMatrixDocumentTypeColumn.Editable = enable;
            m_deliveriesMatrixDocEntryColumn.Editable = enable;
            EnableOrDisableMenu("1293", enable);
        }

        /// <summary>
        /// Binds each deliveries column to its table column by name and resets the entry column's
        /// list to delivery notes, matching type 15 that InitializeNewRow gives new rows.
        /// </summary>
        private void BindDataTable()
        {
            m_deliveriesMatrixLineNumberColumn.BindDataTable(Definitions.DELIVERIES_DATA_TABLE_ID, Definitions.DELIVERIES_DATA_TABLE_LINE_NUMBER_COLUMN_ID);
            m_deliveriesMatrixDocumentTypeColumn.BindDataTable(Definitions.DELIVERIES_DATA_TABLE_ID, Definitions.DELIVERIES_DATA_TABLE_DOCUMENT_TYPE_COLUMN_ID);
            m_deliveriesMatrixDocEntryColumn.BindDataTable(Definitions.DELIVERIES_DATA_TABLE_ID, Definitions.DELIVERIES_DATA_TABLE_DOCENTRY_COLUMN_ID);
            m_deliveriesMatrixDocEntryColumn.ChooseFromListUID = Definitions.DELIVERY_NOTE_CHOOSE_FROM_LIST_ID;
            m_deliveriesMatrixDocEntryColumn.ChooseFromListAlias = @"DocEntry";
            m_deliveriesMatrixDocNumColumn.BindDataTable(Definitions.DELIVERIES_DATA_TABLE_ID, Definitions.DELIVERIES_DATA_TABLE_DOCNUM_COLUMN_ID);
            m_deliveriesMatrixDateColumn.BindDataTable(Definitions.DELIVERIES_DATA_TABLE_ID, Definitions.DELIVERIES_DATA_TABLE_DATE_COLUMN_ID);
            m_deliveriesMatrixCardCodeColumn.BindDataTable(Definitions.DELIVERIES_DATA_TABLE_ID, Definitions.DELIVERIES_DATA_TABLE_CARDCODE_COLUMN_ID);
            m_deliveriesMatrixCardNameColumn.BindDataTable(Definitions.DELIVERIES_DATA_TABLE_ID, Definitions.DELIVERIES_DATA_TABLE_CARDNAME_COLUMN_ID);
            m_deliveriesMatrixCountryColumn.BindDataTable(Definitions.DELIVERIES_DATA_TABLE_ID, Definitions.DELIVERIES_DATA_TABLE_COUNTRY_COLUMN_ID);
            m_deliveriesMatrixCityColumn.BindDataTable(Definitions.DELIVERIES_DATA_TABLE_ID, Definitions.DELIVERIES_DATA_TABLE_CITY_COLUMN_ID);
            m_deliveriesMatrixZipCodeColumn.BindDataTable(Definitions.DELIVERIES_DATA_TABLE_ID, Definitions.DELIVERIES_DATA_TABLE_ZIPCODE_COLUMN_ID);
            m_deliveriesMatrixStreetColumn.BindDataTable(Definitions.DELIVERIES_DATA_TABLE_ID, Definitions.DELIVERIES_DATA_TABLE_STREET_COLUMN_ID);
        }

        /// <summary>
        /// Reloads the matrix from the table. After a deletion it walks from the last row to the
        /// first, so deleting a row does not shift rows not yet checked. Example: rows 1 to 4 with
        /// row 2 untyped: rows 4 and 3 are checked, row 2 is deleted, then row 1 is checked.
        /// </summary>
        private void RefreshMatrix()
        {
            m_deliveriesMatrix.LoadFromDataSource();
            if (m_deliveriesMatrixDeletedLinesCount > 0)
            {
                for (int i = m_deliveriesMatrix.RowCount; i >0 ; i--)
                {
                    if (((SboMatrixComboBoxCell)m_deliveriesMatrix.GetCell(Definitions.DELIVERIES_MATRIX_DOCUMENT_TYPE_COLUMN_ID, i)).Selected == null)
                    {
                        m_deliveriesMatrix.DeleteRow(i);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the form into a business object and stores it. A saved order is read again and
        /// checked for a newer version; otherwise a new object is created. Lines are matched by
        /// LineNum, header fields are parsed from the controls, and UpdateBO or AddBO runs inside
        /// one transaction scope. On success the order is reloaded; any exception is logged and
        /// shown and false is returned.
        /// </summary>
        private bool SaveFormData(TordeniaTransportOrderRB tempTransport)
        {
            bool ret = false;
            TordeniaTransportOrderRB baseDocument = null;
            try
            {
                using (new Freezer(this))
                {
                    // Done before FlushToDataSource so that the flush runs with no text cell
                    // active.
                    var selectedCell = m_deliveriesMatrix.ActiveCell as SboMatrixEditTextCell;
                    if (selectedCell != null)
                    {
                        selectedCell.Active = false;
                    }
                    m_deliveriesMatrix.FlushToDataSource();
                    int? id;
                    using (var ts = TordeniaDbConnection.GetNewTransactionScope())
                    {
                        using (TordeniaDbConnection connection = TordeniaDbConnectionMgr.GI.GetOpenDbConnection(TordeniaDbConnectionType.Sbo))
                        {
                            var transportProvider = new TordeniaTransportOrderRBProvider(connection);
                            if (tempTransport != null && tempTransport.DocEntry.HasValue)
                            {
                                // Loads the saved BO and checks its version. If the version is not the same, it means someone else saved the document the same time, so save cannot continue
                                baseDocument = transportProvider.GetBO(tempTransport.DocEntry.Value);
                                if (baseDocument.Version != CurrentTransportOrder.Version)
                                {
                                    // The exception is caught below, shown on the status bar, and
                                    // the save returns false.
                                    throw new FensanixException(FensanixErrors.BusinessObjectChangedByOtherUser(s_log, typeof(TordeniaTransportOrderRB).ToString(), baseDocument.DocEntry.Value.ToString(CultureInfo.InvariantCulture)));
                                }
                            }
                            else
                            {
                                baseDocument = transportProvider.GetNewBO();
                            }

                            foreach (SboDataTableRow tableRow in m_deliveriesDataTable.Rows)
                            {
                                // The last table row is never turned into a line; for editable
                                // orders it is the entry row that LoadFormData and the matrix
                                // handlers keep at the end.
                                if (tableRow.RowNumber == m_deliveriesDataTable.Rows.Count - 1)
                                {
                                    break;
                                }
                                int baseEntry;
                                // An entry that does not parse is saved as 0.
                                int.TryParse(tableRow[Definitions.DELIVERIES_DATA_TABLE_DOCENTRY_COLUMN_ID].ToString(), out baseEntry);
                                int lineNum;
                                // Rows without a LineNum get -1, which the match below excludes,
                                // so each of them becomes a new line.
                                if (!int.TryParse(tableRow[Definitions.DELIVERIES_DATA_TABLE_LINE_NUMBER_COLUMN_ID].ToString(), out lineNum))
                                {
                                    lineNum = -1;
                                }
                                TordeniaTransportOrderLineRB transportOrderLine = null;
                                foreach (TordeniaTransportOrderLineRB tempTOLine in baseDocument.Lines)
                                {
                                    if (tempTOLine.LineNum == lineNum && lineNum != -1)
                                    {
                                        transportOrderLine = tempTOLine;
                                        break;
                                    }
                                }
                                if (transportOrderLine == null)
                                {
                                    transportOrderLine = transportProvider.GetNewAddedLine(baseDocument);
                                }
                                transportOrderLine.BaseEntry = baseEntry;
                                transportOrderLine.BaseType = tableRow[Definitions.DELIVERIES_DATA_TABLE_DOCUMENT_TYPE_COLUMN_ID].ToString();
                            }

                            Collection<TordeniaTransportOrderLineRB> linesToDelete = new Collection<TordeniaTransportOrderLineRB>();
                            // A saved line is dropped when no table row carries its LineNum. This
                            // is how rows removed from the matrix are deleted when the order is
                            // saved. Lines that have no LineNum yet are new and are kept.
                            foreach (TordeniaTransportOrderLineRB blLine in baseDocument.Lines)
                            {
                                bool found = blLine.LineNum == null;
                                if (blLine.LineNum != null)
                                {
                                    int currentBlLineNum = blLine.LineNum.Value;
                                    foreach (SboDataTableRow tableLine in m_deliveriesDataTable.Rows)
                                    {
                                        int tableLineNum;
                                        if (!int.TryParse(tableLine[Definitions.DELIVERIES_DATA_TABLE_LINE_NUMBER_COLUMN_ID].ToString(), out tableLineNum))
                                        {
                                            tableLineNum = -1;
                                        }
                                        if (currentBlLineNum == tableLineNum)
                                        {
                                            found = true;
                                            break;
                                        }
                                    }
                                }
                                if (!found)
                                {
                                    linesToDelete.Add(blLine);
                                }    
                            }
                            // Removal happens in a second pass because the loop above is still
                            // enumerating Lines.
                            foreach (TordeniaTransportOrderLineRB line in linesToDelete)
                            {
                                baseDocument.Lines.Remove(line);
                            }
                            // Empty text fields are saved as null rather than as empty text.
                            baseDocument.TransporterCardCode = string.IsNullOrEmpty(m_transporterEditText.Value) ? null : m_transporterEditText.Value;
                            baseDocument.TransportStatus = (TordeniaTransportStatusRB)m_transportStatusConvertor.ConvertColumnToBOProperty(m_transportStatusComboBox.Selected.Value);
                            baseDocument.ShipToAddress = m_shipToAddressMultiLineEditText.Value;
                            // Totals parse with the invariant culture and fall back to 0, while
                            // the optional cost fields fall back to null. Example: "1,5" fails
                            // because NumberStyles.Float allows no group separator, so a total
                            // becomes 0 and a cost field null.
                            baseDocument.TotalVolume = DoubleTryParseEditTextValue(m_totalVolumeEditText.Value, out var totalVolume) ? totalVolume : 0;
                            baseDocument.TotalWeight = DoubleTryParseEditTextValue(m_totalWeightEditText.Value, out var totalWeight) ? totalWeight : 0;
                            baseDocument.LoadingLength = DoubleTryParseEditTextValue(m_loadingLengthEditText.Value, out var loadingLength) ? loadingLength : 0;
                            baseDocument.EstimatedCost = DoubleTryParseEditTextValue(m_estimatedCostEditText.Value, out var estimatedCost) ? estimatedCost : 0;
                            baseDocument.Remarks = m_remarksMultiLineEditText.Value;
                            baseDocument.InvoiceDocNum = string.IsNullOrEmpty(m_invoiceDocNumberEditText.Value) ? null : m_invoiceDocNumberEditText.Value;
                            // The invoice entry comes from the hidden field and the document
                            // number from the visible one.
                            baseDocument.InvoiceDocEntry = int.TryParse(m_invoiceNumberEditText.Value, out var invoiceDocEntry) ? invoiceDocEntry : (int?)null;
                            baseDocument.TotalAmount = DoubleTryParseEditTextValue(m_totalAmountEditText.Value, out var totalAmount) ? totalAmount : (double?)null;
                            baseDocument.DieselTax = DoubleTryParseEditTextValue(m_dieselTaxEditText.Value, out var dieselTax) ? dieselTax : (double?)null;
                            baseDocument.Amount = DoubleTryParseEditTextValue(m_amountEditText.Value, out var amount) ? amount : (double?)null;
                            baseDocument.Insurance = DoubleTryParseEditTextValue(m_insuranceEditText.Value, out var insurance) ? insurance : (double?)null;
                            baseDocument.ExtraCosts = DoubleTryParseEditTextValue(m_extraCostsEditText.Value, out var extraCosts) ? extraCosts : (double?)null;
                            DateTime? loadDateValue = null;
                            if (!string.IsNullOrEmpty(m_loadDateEditText.Value))
                            {
                                // The bound field's text is turned into a date and then into the
                                // form expected for storage.
                                loadDateValue = SboHelper.ConvertDateToSboDate(SboHelper.ConvertBoundEditTextValueToDate(m_loadDateEditText.Value));
                            }

                            baseDocument.LoadDate = loadDateValue;
                            baseDocument.DocNum = string.IsNullOrEmpty(m_routeNumberEditText.Value) ? null : m_routeNumberEditText.Value;
                            baseDocument.SecondDelivery = string.IsNullOrEmpty(m_secondDeliveryEditText.Value) ? null : m_secondDeliveryEditText.Value;
                            baseDocument.Vertolling = DoubleTryParseEditTextValue(m_vertollingEditText.Value, out var vertolling) ? vertolling : (double?)null;
                            baseDocument.DeliveryToIsland = DoubleTryParseEditTextValue(m_deliveryToIslandEditText.Value, out var deliveryToIsland) ? deliveryToIsland : (double?)null;
                            baseDocument.CashOnDelivery = DoubleTryParseEditTextValue(m_cashOnDeliveryEditText.Value, out var cashOnDelivery) ? cashOnDelivery : (double?)null;
                            baseDocument.SmallVehicle = (bool)m_smallVechileConvertor.ConvertColumnToBOProperty(m_smallVechileComboBox.Selected.Value);
                            
                            if (baseDocument.DocEntry.HasValue)
                            {
                                id = baseDocument.DocEntry;
                                transportProvider.UpdateBO(baseDocument, false, false);
                                // Closing runs after the update, with the same provider and inside
                                // the same transaction scope.
                                if (m_statusComboBox.Selected.Value == @"C")
                                {
                                    transportProvider.CloseDocument(baseDocument);
                                }
                            }
                            else
                            {
                                // AddBO's result is converted to int and becomes the id used for
                                // the reload.
                                id = Convert.ToInt32(transportProvider.AddBO(baseDocument));
                            }
                        }
                        // Completing the scope commits the work; the reload below runs only after
                        // it.
                        ts.Complete();
                    }
                    // LoadFormData(int) reads the stored order and its lines again, replacing the
                    // form's contents.
                    if (id != null)
                    {
                        LoadFormData(id.Value);
                    }
                }
                ret = true;
            }
            catch (Exception ex)
            {
                s_log.Debug(ex.Message, ex);
                Parent.SetStatusBarMessageLocalized(ex.Message, SboStatusBarMessageTime.bmt_Short, SboStatusBarMessageType.smt_Error);
            }
            finally
            {
                // Disposed whether or not the save succeeded; CurrentTransportOrder is replaced by
                // the object the reload reads, not by this one.
                baseDocument?.Dispose();
            }
            return ret;
        }

        /// <summary>
        /// NumberStyles.Float accepts a sign, a decimal point, an exponent and surrounding white
        /// space but no group separators; "2.5e1" parses as 25.
        /// </summary>
        public static bool DoubleTryParseEditTextValue(string value, out double dblValue)
        {
            return Double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out dblValue);
        }

        /// <summary>
        /// Same parse with a caller-chosen culture instead of the invariant one.
        /// </summary>
        public static bool DoubleTryParseEditTextValue(string value, CultureInfo culture, out double dblValue)
        {
            return Double.TryParse(value, NumberStyles.Float, culture, out dblValue);
        }

        #endregion

        #region Events

        /// <summary>
        /// Runs the search from the find-mode fields; an empty field adds no filter and unparsable
        /// numbers become null. transportOrderId is reused for the outcome: null for no rows, -1
        /// for several, the DocEntry of the only row for one. One hit loads that order in OK mode,
        /// several switch to the results list, none shows an error.
        /// </summary>
        private void FindTransportOrder()
        {
            int? transportOrderId = null;
            using (var ts = TordeniaDbConnection.GetNewTransactionScope())
            using (TordeniaDbConnection connection = TordeniaDbConnectionMgr.GI.GetOpenDbConnection(TordeniaDbConnectionType.Sbo))
            {
                string transporterCardCode = null, transportStatus = null, status = null;
                DateTime? date = null;
                int? invoiceId = null;
                string routeNumber = null;
                if (!string.IsNullOrEmpty(m_transporterEditText.Value))
                {
                    transporterCardCode = m_transporterEditText.Value;
                }
                if (!string.IsNullOrEmpty(m_transportStatusComboBox.SelectedValue))
                {
                    transportStatus = m_transportStatusComboBox.Selected.Value;
                }
                if (!string.IsNullOrEmpty(m_statusComboBox.SelectedValue))
                {
                    status = m_statusComboBox.Selected.Value;
                }
                if (!string.IsNullOrEmpty(m_routeNumberEditText.Value))
                {
                    routeNumber = m_routeNumberEditText.Value;
                }
                if (!string.IsNullOrEmpty(m_docEntryEditText.Value))
                {
                    // Order number text that does not parse is dropped as a filter rather than
                    // rejected here.
                    transportOrderId = int.TryParse(m_docEntryEditText.Value, out int value) ? value : (int?)null;
                }
                if (!string.IsNullOrEmpty(m_loadDateEditText.Value))
                {
                    date = SboHelper.ConvertDateToSboDate(SboHelper.ConvertBoundEditTextValueToDate(m_loadDateEditText.Value));
                }
                // The invoice filter uses the hidden field's DocEntry, which is filled when an
                // invoice is chosen from the list.
                if (!string.IsNullOrEmpty(m_invoiceNumberEditText.Value))
                {
                    invoiceId = int.TryParse(m_invoiceNumberEditText.Value, out int value) ? value : (int?)null;
                }
                // The previous results are cleared before the new query runs.
                m_chooseFromListDataTable.Clear();
                string query = SboCommands.GetQueryFindTransportOrder(transporterCardCode, transportStatus, transportOrderId, status, date, invoiceId, routeNumber, m_chooseFromListSelectColumns, connection);
                m_chooseFromListDataTable.ExecuteQuery(query);
                transportOrderId = null;
                if (m_chooseFromListDataTable.Rows.Count > 0)
                {
                    transportOrderId = -1;
                    if (m_chooseFromListDataTable.Rows.Count == 1)
                    {
                        // A single hit whose DocEntry is 0 counts as no result.
                        transportOrderId = (int?)m_chooseFromListDataTable.GetValue("DocEntry", 0);
                        if (transportOrderId.Value == 0) transportOrderId = null;
                    }
                }
                ts.Complete();
            }
            if (transportOrderId != null)
            {
                if (transportOrderId.Value > 0)
                {
                    FormMode = SboFormMode.fm_OK_MODE;
                    LoadFormData(transportOrderId.Value);
                }
                else
                {
                    StartChooseFromListMode();
                }
            }
            else
            {
                Parent.SetStatusBarMessageLocalized(@"Logex.AddOn.RbTransportOrderForm.Errors.NoResultsFound", SboStatusBarMessageTime.bmt_Short, SboStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Switches between the order view and the results list. The list matrix, the search box
        /// and its label, and the choose button are shown opposite to everything else. The cancel
        /// button, the hidden dummy field and the hidden invoice entry field are never changed.
        /// </summary>
        private void SwitchVisibilityOfControls(bool visible)
        {
            SetDummyValue();
            foreach (SboControl control in Controls)
            {
                switch (control.UniqueID)
                {
                    case Definitions.CHOOSE_FROM_LIST_BUTTON_ID:
                        control.Visible = !visible;
                        break;
                    case Definitions.CHOOSE_FROM_LIST_MATRIX_ID:
                    case Definitions.FIND_STATIC_TEXT_ID:
                    case Definitions.FIND_EDIT_TEXT_ID:
                        control.Visible = !visible;
                        break;
                    case Definitions.CANCEL_BUTTON_ID:
                        break;
                    case Definitions.DUMMY_ID:
                    case Definitions.INVOICE_NUMBER_EDIT_TEXT_ID:
                        break;
                    default:
                        control.Visible = visible;
                        break;
                }
            }
            // Enter triggers the choose button while the list is shown and the OK button
            // otherwise; the four record menus and menu 1282 are enabled only in the order view.
            m_findEditText.Enabled = !visible;
            m_chooseFromListMatrix.Enabled = !visible;
            DefButton = visible ? Definitions.OK_BUTTON_ID : Definitions.CHOOSE_FROM_LIST_BUTTON_ID;
            EnableOrDisableMenu("1290", visible);
            EnableOrDisableMenu("1289", visible);
            EnableOrDisableMenu("1288", visible);
            EnableOrDisableMenu("1291", visible);
            EnableOrDisableMenu("1282", visible);
        }

        /// <summary>
        /// Switches to the results list and binds matrix column i to results column i, so column 00
        /// gets the first query column. Row 1 is selected so the choose button and arrow keys have
        /// a starting row, and the search text is cleared.
        /// </summary>
        private void StartChooseFromListMode()
        {
            m_chooseFromListMode = true;
            SwitchVisibilityOfControls(false);
            for(int i = 0; i < m_chooseFromListMatrix.Columns.Count; ++i)
            {
                m_chooseFromListMatrix.Columns[i].BindDataTable(Definitions.CHOOSE_FROM_LIST_DATA_TABLE_ID, m_chooseFromListDataTable.Columns[i].UniqueID);
            }
            m_chooseFromListMatrix.LoadFromDataSource();
            m_chooseFromListMatrix.SelectRow(1);
            m_findEditText.Value = "";
        }

        /// <summary>
        /// Cancels the platform's own handling and acts by mode: add saves and opens a new empty
        /// order, update saves and returns to OK mode, find searches, and OK closes the form. A
        /// failed save keeps the form in its mode.
        /// </summary>
        private void m_okButton_Click(object sender, SboButtonEventArgs e)
        {
            // Recorded for OnFormClose, which compares it with the cancel button ID.
            m_lastButtonClicked = ((SboButton)sender).UniqueID;
            e.Cancel = true;
            switch (FormMode)
            {
                case SboFormMode.fm_ADD_MODE:
                    if (AddUpdate())
                    {
                        NewTransportOrder(true);
                    }
                    break;
                case SboFormMode.fm_UPDATE_MODE:
                    if (AddUpdate())
                    {
                        FormMode = SboFormMode.fm_OK_MODE;
                    }
                    break;
                case SboFormMode.fm_FIND_MODE:
                    FindTransportOrder();
                    break;
                case SboFormMode.fm_OK_MODE:
                    Close();
                    break;
            }
        }

        /// <summary>
        /// In list mode, cancel only goes back to the order view and keeps the form open. The
        /// clicked button is recorded so that closing by cancel does not ask to save; in list mode
        /// it is cleared again, as the form stays open.
        /// </summary>
        private void m_cancelButton_Click(object sender, SboButtonEventArgs e)
        {
            m_lastButtonClicked = ((SboButton)sender).UniqueID;
            if (m_chooseFromListMode)
            {
                m_lastButtonClicked = null;
                m_chooseFromListMode = false;
                SwitchVisibilityOfControls(true);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Uses the selected row's hidden column 00 like the double-click handler; with no usable
        /// number the view returns without loading an order.
        /// </summary>
        private void m_chooseFromListButton_Click(object sender, SboButtonEventArgs e)
        {
            int.TryParse(((SboMatrixEditTextCell)m_chooseFromListMatrix.GetCell(Definitions.CHOOSE_FROM_LIST_MATRIX_COLUMN_ID_PREFIX + @"00", m_chooseFromListMatrix.GetRealSelectedRow(this))).Value, out int transportOrderId);
            m_chooseFromListMode = false;
            SwitchVisibilityOfControls(true);
            if (transportOrderId > 0)
            {
                FormMode = SboFormMode.fm_OK_MODE;
                LoadFormData(transportOrderId);
            }
        }

        /// <summary>
        /// Checked on each activation: once the cost request form has stopped running its reference
        /// is dropped, and a non-empty TransporterCode is applied to CurrentTransportOrder, which
        /// is redisplayed from these in-memory values and left unsaved.
        /// </summary>
        protected override void OnFormActivated(SboForm sender)
        {
            base.OnFormActivated(sender);
            if (m_calculateTransportCostsForm != null && !m_calculateTransportCostsForm.FormIsRunning)
            {
                m_calculateTransportCostsForm = null;
                if (!string.IsNullOrEmpty(TransporterCode))
                {
                    // The form isn't saved, so data will be lost when the Data field is changed, therefore only estimatedCost, transporterCardCode, status and transportStatus are set
                    CurrentTransportOrder.EstimatedCost = CalculatedCost;
                    CurrentTransportOrder.TransportStatus = TordeniaTransportStatusRB.NotPickedUp;
                    CurrentTransportOrder.TransporterCardCode = TransporterCode;
                    // LoadFormData clears m_isContentChanged and sets OK mode for a saved order,
                    // so the change flag and update mode are set again right after it.
                    LoadFormData(CurrentTransportOrder, false);
                    TransporterCode = "";
                    ContentChanged(false);
                    FormMode = SboFormMode.fm_UPDATE_MODE;
                }
            }
        }

        /// <summary>
        /// Saves first through AddUpdate, which in OK mode saves nothing and returns true. It then
        /// opens the cost request form modal over this form for the saved order, and
        /// OnFormActivated applies the result once that form is no longer running.
        /// </summary>
        private void m_calculateTransportCostsButton_Click(object sender, SboButtonEventArgs e)
        {
            if (AddUpdate())
            {
                if (FormMode == SboFormMode.fm_UPDATE_MODE) FormMode = SboFormMode.fm_OK_MODE;
                if (CurrentTransportOrder.DocEntry.HasValue)
                {
                    m_calculateTransportCostsForm = new RbRequestTransportCostsForm(Parent, SboApplicationHelper.GetUniqueID(), this);
                    m_calculateTransportCostsForm.DocEntry = CurrentTransportOrder.DocEntry.Value;
                    m_calculateTransportCostsForm.SetModalForParentForm(this);
                    Parent.AddUserForm(m_calculateTransportCostsForm);
                }
            }
        }

        /// <summary>
        /// Same save-first rule; then opens the report selection form for the transport order
        /// report type, passing the order's DocEntry as the docEntry parameter.
        /// </summary>
        private void m_printTransportOrderButton_Click(object sender, SboButtonEventArgs e)
        {
            if (AddUpdate())
            {
                if (FormMode == SboFormMode.fm_UPDATE_MODE) FormMode = SboFormMode.fm_OK_MODE;
                if (CurrentTransportOrder.DocEntry.HasValue)
                {
                    var reportParameters = new Collection<ReportParameter>
                    {
                        new ReportParameter(@"docEntry", CurrentTransportOrder.DocEntry.Value)
                    };
                    var selectReportForm = new TordeniaSelectReportForm(Parent, null);
                    selectReportForm.ReportType = SelectReportType.fromPreConfig;
                    selectReportForm.ReportTypeCode = TordeniaReportTypeCodesRB.TRANSPORT_ORDER_REPORT_TYPE_CODE;
                    selectReportForm.ReportParameters = reportParameters;
                    selectReportForm.SetModalForParentForm(this);
                    Parent.AddUserForm(selectReportForm);
                }
            }
        }

        /// <summary>
        /// Any item event that changed a value marks the form changed and disables print and
        /// calculate, without recomputing totals.
        /// </summary>
        protected override void OnAllItemEvents(ItemEventArgs e)
        {
            base.OnAllItemEvents(e);
            if (e.ItemChanged)
            {
                ContentChanged(false);
            }
        }

        /// <summary>
        /// Before the context menu opens, menu 1293 is enabled only on a data row of an editable
        /// order when the selected row is not the last. Example: with 4 rows where row 4 is the
        /// entry row, rows 1 to 3 allow it.
        /// </summary>
        protected override void OnRightClick(SboForm sender, ItemEventArgs e)
        {
            base.OnRightClick(sender, e);
            if (e.BeforeAction)
            {
                EnableOrDisableMenu("1293", e.Row > 0 && m_enableEditTransportOrder && m_deliveriesMatrix.GetRealSelectedRow(this) < m_deliveriesMatrix.RowCount);
            }
        }

        /// <summary>
        /// Menu 1293 is treated here as a row removal. Its before event is cancelled on the last
        /// row; its after event flushes the matrix into the table, raises the deletion count so
        /// RefreshMatrix deletes untyped rows, and recomputes totals from the remaining rows.
        /// </summary>
        protected override void OnAllMenuEvents(MenuEventArgs e)
        {
            base.OnAllMenuEvents(e);
            if (e.MenuUID == "1293")
            {
                if (e.BeforeAction)
                {
                    if (m_deliveriesMatrix.GetRealSelectedRow(this) >= m_deliveriesMatrix.RowCount)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
                else
                {
                    m_deliveriesMatrix.FlushToDataSource();
                    m_deliveriesMatrixDeletedLinesCount++;
                    ContentChanged(true);
                    RefreshMatrix();
                }
            }
        }

        /// <summary>
        /// Asks to save only when there are changes and the form is not being closed with cancel.
        /// Choosing Yes keeps the form open when the save fails. In list mode, closing returns to
        /// the order view.
        /// </summary>
        protected override void OnFormClose(SboForm sender, CancelEventArgs e)
        {
            if (((FormMode == SboFormMode.fm_ADD_MODE && m_isContentChanged) || FormMode == SboFormMode.fm_UPDATE_MODE) && 
                m_lastButtonClicked != Definitions.CANCEL_BUTTON_ID)
            {
                switch (Parent.ShowMessageBoxLocalized("Logex.AddOn.Messages.SaveChanges", MessageBoxButtons.YesNoCancel))
                {
                    case DialogResult.Yes:
                        try
                        {
                            e.Cancel = !AddUpdate();
                        }
                        catch(Exception ex)
                        {
                            // An exception from the save is logged and shown, and the form also
                            // stays open.
                            s_log.Debug(ex.Message, ex);
                            Parent.SetStatusBarMessage(ex.Message, SboStatusBarMessageTime.bmt_Short, SboStatusBarMessageType.smt_Error);
                            e.Cancel = true;
                        }
                        break;
                    case DialogResult.No:
                        // Answering No closes without saving and disposes the current order
                        // object.
                        CurrentTransportOrder?.Dispose();
                        break;
                    case DialogResult.Cancel:
                        e.Cancel = true;
                        break;
                }
            }
            else if (m_chooseFromListMode)
            {
                m_chooseFromListMode = false;
                SwitchVisibilityOfControls(true);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Allows a save when something was edited or the form is in update mode; a new order in
        /// add mode with no edits is not saved.
        /// </summary>
        private bool ValidateData()
        {
            return m_isContentChanged || FormMode == SboFormMode.fm_UPDATE_MODE;
        }

        /// <summary>
        /// In add or update mode, saves when ValidateData allows and returns the save result, or
        /// false when there is nothing to save. In OK or find mode it returns true without saving,
        /// which lets print and calculate go ahead on an already saved order.
        /// </summary>
        private bool AddUpdate()
        {
            if (FormMode == SboFormMode.fm_ADD_MODE || FormMode == SboFormMode.fm_UPDATE_MODE)
            {
                if (ValidateData())
                {
                    return SaveFormData(CurrentTransportOrder);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Maps a boolean onto the form's EnableMenu and DisableMenu calls for the given menu ID.
        /// </summary>
        private void EnableOrDisableMenu(string menuId, bool enable)
        {
            if (enable)
            {
                EnableMenu(menuId);
            }
            else
            {
                DisableMenu(menuId);
            }
        }
        #endregion

        #region Definitions

        /// <summary>
        /// Control, data source, list and table IDs plus layout constants used throughout this
        /// form.
        /// </summary>
        private static class Definitions
        {
            public const string DUMMY_ID = "TORDENIA_9999";
            /// <summary>
            /// The OK and cancel IDs are used for DefButton and compared with m_lastButtonClicked
            /// and control UniqueIDs.
            /// </summary>
            public const string OK_BUTTON_ID = "1";
            public const string CANCEL_BUTTON_ID = "2";
            public const string PRINT_TRANSPORT_ORDER_BUTTON_ID = "BTN_PRNT";
            public const string CALCULATE_TRANSPORT_COSTS_BUTTON_ID = "BTN_CALC";
            public const string CHOOSE_FROM_LIST_BUTTON_ID = "BTN_CHOO";
            public const string TRANSPORTER_STATIC_TEXT_ID = "PMXS_001";
            public const string TRANSPORT_LINKED_BUTTON_ID = "PMXL_001";
            public const string TRANSPORTER_EDIT_TEXT_ID = "PMXC_001";
            public const string TRANSPORTER_NAME_STATIC_TEXT_ID = "PMXS_002";
            public const string TRANSPORTER_NAME_EDIT_TEXT_ID = "PMXC_002";
            public const string TRANSPORT_STATUS_STATIC_TEXT_ID = "PMXS_003";
            public const string TRANSPORT_STATUS_COMBO_BOX_ID = "PMXC_003";
            public const string SHIP_TO_ADDRESS_STATIC_TEXT_ID = "PMXS_004";
            public const string SHIP_TO_ADDRESS_MULTILINE_EDIT_TEXT_ID = "PMXC_004";
            public const string TOTAL_VOLUME_STATIC_TEXT_ID = "PMXS_005";
            public const string TOTAL_VOLUME_EDIT_TEXT_ID = "PMXC_005";
            public const string TOTAL_WEIGHT_STATIC_TEXT_ID = "PMXS_006";
            public const string TOTAL_WEIGHT_EDIT_TEXT_ID = "PMXC_006";
            public const string LOADING_LENGTH_STATIC_TEXT_ID = "PMXS_007";
            public const string LOADING_LENGTH_EDIT_TEXT_ID = "PMXC_007";
            public const string ESTIMATED_COST_STATIC_TEXT_ID = "PMXS_008";
            public const string ESTIMATED_COST_EDIT_TEXT_ID = "PMXC_008";
            public const string REMARKS_STATIC_TEXT_ID = "PMXS_009";
            public const string REMARKS_MULTILINE_EDIT_TEXT_ID = "PMXC_009";
            public const string INVOICING_STATIC_TEXT_ID = "PMXS_010";
            public const string INVOICE_NUMBER_STATIC_TEXT_ID = "PMXS_011";
            public const string INVOICE_NUMBER_LINKED_BUTTON_ID = "PMXL_011";
            public const string INVOICE_NUMBER_EDIT_TEXT_ID = "PMXC_011";
            public const string TOTAL_AMOUNT_STATIC_TEXT_ID = "PMXS_012";
            public const string TOTAL_AMOUNT_EDIT_TEXT_ID = "PMXC_012";
            public const string AMOUNT_STATIC_TEXT_ID = "PMXS_026";
            public const string AMOUNT_EDIT_TEXT_ID = "PMXC_026";
            public const string DIESEL_TAX_STATIC_TEXT_ID = "PMXS_013";
            public const string DIESEL_TAX_EDIT_TEXT_ID = "PMXC_013";
            public const string INSURANCE_STATIC_TEXT_ID = "PMXS_014";
            public const string INSURANCE_EDIT_TEXT_ID = "PMXC_014";
            public const string EXTRA_COSTS_STATIC_TEXT_ID = "PMXS_015";
            public const string EXTRA_COSTS_EDIT_TEXT_ID = "PMXC_015";
            public const string DOCENTRY_STATIC_TEXT_ID = "PMXS_016";
            public const string DOCENTRY_EDIT_TEXT_ID = "PMXC_016";
            public const string STATUS_STATIC_TEXT_ID = "PMXS_017";
            public const string STATUS_COMBO_BOX_ID = "PMXC_017";
            public const string LOAD_DATE_STATIC_TEXT_ID = "PMXS_018";
            public const string LOAD_DATE_EDIT_TEXT_ID = "PMXC_018";
            public const string SECOND_DELIVERY_STATIC_TEXT_ID = "PMXS_019";
            public const string SECOND_DELIVERY_MULTILINE_EDIT_TEXT_ID = "PMXC_019";
            public const string VERTOLLING_STATIC_TEXT_ID = "PMXS_020";
            public const string VERTOLLING_EDIT_TEXT_ID = "PMXC_020";
            public const string DELIVERY_TO_ISLAND_STATIC_TEXT_ID = "PMXS_021";
            public const string DELIVERY_TO_ISLAND_EDIT_TEXT_ID = "PMXC_021";
            public const string CASH_ON_DELIVERY_STATIC_TEXT_ID = "PMXS_022";
            public const string CASH_ON_DELIVERY_EDIT_TEXT_ID = "PMXC_022";
            public const string SMALL_VECHILE_STATIC_TEXT_ID = "PMXS_023";
            public const string SMALL_VECHILE_COMBO_BOX_ID = "PMXC_023";
            public const string FIND_STATIC_TEXT_ID = "PMXS_024";
            public const string FIND_EDIT_TEXT_ID = "PMXC_024";
            public const string ROUTE_NUMBER_STATIC_TEXT_ID = "PMXS_025";
            public const string ROUTE_NUMBER_EDIT_TEXT_ID = "PMXC_025";
            public const string INVOICE_DOCNUMBER_EDIT_TEXT_ID = "PMXC_027";
            public const string DELIVERIES_MATRIX_ID = "PMXMX_01";
            public const string CHOOSE_FROM_LIST_MATRIX_ID = "PMXMX_02";
            public const string DELIVERIES_MATRIX_LINE_NUMBER_COLUMN_ID = "PMXMC_00";
            public const string DELIVERIES_MATRIX_DOCUMENT_TYPE_COLUMN_ID = "PMXMC_01";
            public const string DELIVERIES_MATRIX_DOCENTRY_COLUMN_ID = "PMXML_02";
            public const string DELIVERIES_MATRIX_DOCNUM_COLUMN_ID = "PMXMC_03";
            public const string DELIVERIES_MATRIX_DATE_COLUMN_ID = "PMXMC_04";
            public const string DELIVERIES_MATRIX_CARDCODE_COLUMN_ID = "PMXMC_05";
            public const string DELIVERIES_MATRIX_CARDNAME_COLUMN_ID = "PMXMC_06";
            public const string DELIVERIES_MATRIX_COUNTRY_COLUMN_ID = "PMXMC_07";
            public const string DELIVERIES_MATRIX_CITY_COLUMN_ID = "PMXMC_08";
            public const string DELIVERIES_MATRIX_ZIPCODE_COLUMN_ID = "PMXMC_09";
            public const string DELIVERIES_MATRIX_STREET_COLUMN_ID = "PMXMC_10";
            public const string CHOOSE_FROM_LIST_MATRIX_COLUMN_ID_PREFIX = "PMXMF_";
            public const string TRANSPORTER_DATA_SOURCE_ID = "PMXDS_01";
            public const string TOTAL_VOLUME_DATA_SOURCE_ID = "PMXDS_05";
            public const string TOTAL_WEIGHT_DATA_SOURCE_ID = "PMXDS_06";
            public const string LOADING_LENGTH_DATA_SOURCE_ID = "PMXDS_07";
            public const string ESTIMATED_COST_DATA_SOURCE_ID = "PMXDS_08";
            public const string INVOICE_DATA_SOURCE_ID = "PMXDS_11";
            public const string DIESEL_TAX_DATA_SOURCE_ID = "PMXDS_13";
            public const string INSURANCE_DATA_SOURCE_ID = "PMXDS_14";
            public const string EXTRA_COSTS_DATA_SOURCE_ID = "PMXDS_15";
            public const string LOAD_DATE_DATA_SOURCE_ID = "PMXDS_18";
            public const string VERTOLLING_DATA_SOURCE_ID = "PMXDS_20";
            public const string DELIVERY_TO_ISLAND_DATA_SOURCE_ID = "PMXDS_21";
            public const string CASH_ON_DELIVERY_DATA_SOURCE_ID = "PMXDS_22";
            public const string AMOUNT_DATA_SOURCE_ID = "PMXDS_23";
            public const string INVOICE_DOCNUM_DATA_SOURCE_ID = "PMXDS_24";
            public const string TRANSPORTER_CHOOSE_FROM_LIST_ID = "PMXCL_91";
            public const string INVOICE_CHOOSE_FROM_LIST_ID = "PMXCL_92";
            public const string DELIVERY_NOTE_CHOOSE_FROM_LIST_ID = "PMXCL_93";
            public const string WHS_TRANSFER_CHOOSE_FROM_LIST_ID = "PMXCL_94";
            public const string SALES_RETURN_REQUEST_CHOOSE_FROM_LIST_ID = "PMXCL_95";
            public const string DELIVERIES_DATA_TABLE_ID = "PMXDT_01";
            public const string CHOOSE_FROM_LIST_DATA_TABLE_ID = "PMXDT_02";
            /// <summary>
            /// These names must match the columns returned by the order lines query, since that
            /// query creates the table's columns.
            /// </summary>
            public const string DELIVERIES_DATA_TABLE_LINE_NUMBER_COLUMN_ID = "LineNum";
            public const string DELIVERIES_DATA_TABLE_DOCUMENT_TYPE_COLUMN_ID = "BaseType";
            public const string DELIVERIES_DATA_TABLE_DOCENTRY_COLUMN_ID = "BaseEntry";
            public const string DELIVERIES_DATA_TABLE_DOCNUM_COLUMN_ID = "DocNum";
            public const string DELIVERIES_DATA_TABLE_DATE_COLUMN_ID = "DocDate";
            public const string DELIVERIES_DATA_TABLE_CARDCODE_COLUMN_ID = "CardCode";
            public const string DELIVERIES_DATA_TABLE_CARDNAME_COLUMN_ID = "CardName";
            public const string DELIVERIES_DATA_TABLE_COUNTRY_COLUMN_ID = "Country";
            public const string DELIVERIES_DATA_TABLE_CITY_COLUMN_ID = "City";
            public const string DELIVERIES_DATA_TABLE_ZIPCODE_COLUMN_ID = "ZipCode";
            public const string DELIVERIES_DATA_TABLE_STREET_COLUMN_ID = "Street";
            /// <summary>
            /// LEFT_EDIT is LEFT_STATIC + STATIC_WIDTH + 5 (5 + 100 + 5 = 110) and CENTER_EDIT is
            /// CENTER_STATIC + OFFSET_EDIT (235 + 105 = 340), so each field starts 5 pixels after
            /// its 100-pixel label.
            /// </summary>
            public const int NEXT_CONTROL_HEIGHT = 15;
            public const int STATIC_WIDTH = 100;
            public const int EDIT_WIDTH = 100;
            public const int OFFSET_EDIT = 105;
            public const int LEFT_STATIC = 5;
            public const int LEFT_EDIT = 110;
            public const int CENTER_STATIC = 235;
            public const int CENTER_EDIT = 340;
            public const int BUTTON_HEIGHT = 19;
            /// <summary>
            /// Written into a row's entry by InitializeNewRow, and into both entry and number by
            /// the document type change handler, when the row holds no document.
            /// </summary>
            public const string DOCENTRY_FAKE_VALUE = "";
            public const int DOCNUM_FAKE_VALUE = 0;
        }

        #endregion
    }
}
