/*
 * Fetches carrier cost estimates for one transport request and lets the user pick a carrier.
 * Initialize builds a grid and two buttons, then LoadFormData reads the request row for DocEntry
 * from a database view, serializes it to JSON and posts it to the cost service. The reply arrives
 * asynchronously and is turned into rows of carrier code, name and cost in a two-column data table
 * bound to the grid. Selecting a row recovers the carrier code from its display text, looks up the
 * matching business partner, and writes that partner and the cost into the parent transport order
 * form before closing.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.Drawing;
using System.Net;
using System.Text;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Linq;
using System.Transactions;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;
using Fensanix.Foundation.Data.Sbo.Utilities;
using Fensanix.Foundation.Data.SqlClient;
using Fensanix.Foundation.Data.Utilities;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Foundation.SboGui;
using Fensanix.Foundation.SboGui.Attributes;
using Fensanix.Foundation.SboGui.Controls;
using Fensanix.Foundation.SboGui.Controls.Attributes;
using Fensanix.Foundation.SboGui.Controls.Grid;
using Fensanix.Foundation.SboGui.Data;
using Fensanix.Sbo.Logex.EvdeDex.AddOnPlugin.Definitions;
using Fensanix.Sbo.Logex.EvdeDex.DataObjects;

namespace Fensanix.Sbo.Logex.EvdeDex.AddOnPlugin.Forms
{
    /// <summary>
    /// The form layout is loaded from XML and registered under the transport order form type and
    /// menu UID.
    /// </summary>
    [SboForm(SboFormLoadType.FromXml, TordeniaFormTypeEvdeDex.TRANSPORT_ORDER, TordeniaMenuUIDEvdeDex.TRANSPORT_ORDER)]
    public class RbRequestTransportCostsForm : SboForm
    {
        private static readonly ILog s_log = LogProvider.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private SboGrid m_resultGrid;
        /// <summary>
        /// Column 0 holds the "code - name" text and column 1 the cost. The select handler reads
        /// both by these indexes, so their order must not change.
        /// </summary>
        private SboDataTable m_resultDataTable;
        private SboButton m_cancelButton;
        private SboButton m_selectButton;
        /// <summary>
        /// The carriers' cost service: the setting TransportCostServiceUrl of the client's config,
        /// or this address by default.
        /// </summary>
        private static string WEBSERVICE => ConfigurationManager.AppSettings["TransportCostServiceUrl"] ?? "http://transport-calc.example:5912/api/tcc/v1/calculation";

        /// <summary>
        /// Key of the transport request row. LoadFormData runs inside Initialize and reads it
        /// there, so it must be set before Initialize is called.
        /// </summary>
        public int DocEntry { get; set; }
        /// <summary>
        /// Starts true and is set to false by the cancel button and by a completed selection.
        /// Nothing in this form sets it back to true.
        /// </summary>
        public bool FormIsRunning { get; private set; } = true;

        public RbRequestTransportCostsForm(SboAddOn parent, string formUID, SboForm parentForm) : base(parent, formUID, parentForm)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            LocalizationKey = "Logex.AddOn.RbRequestTransportCostsForm";
            Title = "Transporter selection form";
            Location = new Point(400, 100);

            m_resultDataTable = DataTables.Add(Definitions.DATA_TABLE_ID);
            m_resultGrid = Controls.Add<SboGrid>(Definitions.DATA_GRID_ID);

            m_resultGrid.Location = new Point(5, 5);
            // The grid keeps a 5-pixel margin on each side and leaves 100 pixels below it for the
            // buttons. For example, a 500-wide form gives a 490-wide grid.
            m_resultGrid.Size = new Size(Size.Width - (5 * 2), Size.Height - 100);
            m_resultGrid.Enabled = false;
            m_resultGrid.DataTable(m_resultDataTable);
            m_resultGrid.LocalizationKey = "Logex.AddOn.RbRequestTransportCostsForm.Grid";
            // Single selection means GetFirstSelectedRow in the select handler returns the one row
            // the user chose.
            m_resultGrid.SelectionMode = SboGridSelectionMode.SingleSelection;

            m_cancelButton = Controls.Add<SboButton>(Definitions.CANCEL_BUTTON_ID);
            m_cancelButton.Location = new Point(75, Size.Height - 60);
            m_cancelButton.Size = new Size(65, 19);
            m_cancelButton.LocalizationKey = "";
            m_cancelButton.Caption = "Cancel";
            m_cancelButton.Click += m_cancelButton_Click;

            m_selectButton = Controls.Add<SboButton>(Definitions.SELECT_BUTTON_ID);
            // Both buttons sit 60 pixels above the bottom edge. Select is at x=5 and cancel at
            // x=75, so the 65-wide buttons are 5 pixels apart.
            m_selectButton.Location = new Point(5, Size.Height - 60);
            m_selectButton.Size = new Size(65, 19);
            m_selectButton.LocalizationKey = "Logex.AddOn.RbRequestTransportCostsForm.BtnSelect";
            m_selectButton.Caption = "Select";
            m_selectButton.Click += m_selectButton_Click;

            InternalSboFormObject.Settings.Enabled = true;
            // Runs last because the response callback writes into m_resultDataTable and rebinds it
            // to the grid, so both must already exist.
            LoadFormData();
        }

        /// <summary>
        /// Only failures in building the request or sending its body reach the catch here and show
        /// on the status bar. Failures while the response is handled are logged in GetPOSTResponse
        /// and never reach this method.
        /// </summary>
        public void LoadFormData()
        {
            try
            {
                using (new Freezer(this))
                {
                    s_log.Info($"Webservice link: {WEBSERVICE}");
                    // CreateRequestString is evaluated before GetPOSTResponse is entered, so a
                    // failed database read stops the post entirely.
                    GetPOSTResponse(new Uri(WEBSERVICE), CreateRequestString(), ProcessResponse);
                }
            }
            catch (Exception ex)
            {
                s_log.Debug(ex.Message, ex);
                Parent.SetStatusBarMessage(ex.Message, SboStatusBarMessageTime.Medium, SboStatusBarMessageType.Error);
            }
        }

        /// <summary>
        /// Each row of responseData.data is read by position: 0 is the order doc entry, 1 the
        /// carrier code, 2 its name and 3 the cost. If a deserialization cast yields null, the
        /// first use of responseData throws, and the catch below only logs it.
        /// </summary>
        private void ProcessResponse(ResponseData responseData)
        {
            try
            {
                // All rows are converted before the data table is touched, so one unconvertible
                // row leaves the table without new columns or rows.
                List<TransportData> list = new List<TransportData>();
                s_log.Info($"Get response with {responseData.data.Count} rows");
                int count = 1;
                foreach (object[] row in responseData.data)
                {
                    TransportData td = new TransportData();
                    td.TransporterOrderDocEntry = Convert.ToInt32(row[0]);
                    td.Code = row[1] as string;
                    td.Name = row[2] as string;
                    td.Cost = Convert.ToDecimal(row[3]);
                    s_log.Info($"Get transportdata {count} of {responseData.data.Count} with code: {td.Code}, name: {td.Name}, cost: {td.Cost}");
                    count++;
                    list.Add(td);
                }
                m_resultDataTable.Columns.Add("Transporter name", SboDataTableColumnType.BSFormattedString);
                m_resultDataTable.Columns.Add("Estimated cost", SboDataTableColumnType.Double);
                // Adds list.Count empty rows in one call, and the loop below fills them by index.
                // For example, three carriers give rows 0, 1 and 2.
                m_resultDataTable.Rows.Add(list.Count);
                int index = 0;
                foreach (TransportData td in list)
                {
                    // The text is built as code, " - ", name, such as "C01 - Example". The select
                    // handler splits it at the first " - " to get "C01" back.
                    m_resultDataTable.SetValue(0, index, $"{td.Code} - {td.Name}");
                    // The column was created as Double, so the decimal cost is cast before being
                    // stored.
                    m_resultDataTable.SetValue(1, index, (double)td.Cost);
                    index++;
                }
                // Rebinding after the rows are filled lets the grid show the new columns and
                // values.
                m_resultGrid.DataTable(m_resultDataTable);
            }
            catch (Exception e)
            {
                // Errors are only logged, with no status bar message, and the grid keeps whatever
                // it showed before.
                s_log.Debug(e.Message, e);
            }
        }

        private static void GetPOSTResponse(Uri uri, string data, Action<ResponseData> callback)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);

            // If writing the request body fails, the error is logged and thrown on, so no response
            // is requested from the broken request.
            try
            {
                request.Method = "POST";
                // The body is the JSON text from CreateRequestString, but it is declared as UTF-8
                // plain text.
                request.ContentType = "text/plain;charset=utf-8";
                
                byte[] dataByte = new UTF8Encoding().GetBytes(data);
                // ContentLength must be the byte count, not the character count. A character such
                // as "é" takes two bytes in UTF-8.
                request.ContentLength = dataByte.Length;

                s_log.Info("Try to connect to the webservice.");

                using (Stream requestStream = request.GetRequestStream())
                {
                    s_log.Info("Try to send data to the webservice.");
                    requestStream.Write(dataByte, 0, dataByte.Length);
                }
            }
            catch (Exception ex)
            {
                s_log.Info("Error during post call", ex);
                throw;
            }

            try
            {
                // The response is handled asynchronously: BeginGetResponse returns at once, so the
                // Freezer in LoadFormData is released before the grid is filled, and
                // ProcessResponse runs on a thread-pool thread. The surrounding try block does not
                // catch what is thrown there, so the lambda catches it itself.
                request.BeginGetResponse(asyncResult =>
                {
                    try
                    {
                        using (HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(asyncResult))
                        {
                            // With a null callback, the response is still received and disposed,
                            // but its body is never read.
                            if (callback != null)
                            {
                                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(ResponseData));
                                // The "as" cast gives null instead of throwing when the result is
                                // not a ResponseData.
                                callback(ser.ReadObject(response.GetResponseStream()) as ResponseData);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        s_log.Debug("Error during response call", ex);
                    }
                }, null);
            }
            catch (Exception ex)
            {
                // Only catches failures raised by BeginGetResponse itself while it starts the
                // request.
                s_log.Debug("Error during request call", ex);
            }
        }

        /// <summary>
        /// Returns the JSON body for the cost service built from the transport request view. If no
        /// row matches DocEntry, the default property values are sent. An error is logged and
        /// thrown on, so no request is sent.
        /// </summary>
        private string CreateRequestString()
        {
            try
            {
                RequestTransportCosts requestData = new RequestTransportCosts();
                // Complete is reached only when every read below succeeds. Otherwise the scope is
                // disposed without completing and the exception is rethrown.
                using (TransactionScope transaction = TordeniaDbConnection.GetNewTransactionScope())
                {
                    using (TordeniaDbConnection dbConn = TordeniaDbConnectionMgr.GI.GetOpenDbConnection(TordeniaDbConnectionType.ReadOnly))
                    {
                        s_log.Info("Check if there is a valid transport order.");

                        // The query uses TOP 1, so at most one row is read, and count is always 1
                        // when it is logged.
                        string sqlQuery = GetQueryRunView("TORDENIA_RB_TRANSPORT_REQUEST", DocEntry, dbConn);
                        using (ISboRecordset orderRs = SboRecordsetHelper.RunQuery(s_log, sqlQuery, dbConn))
                        {
                            s_log.Info($"{orderRs.RecordCount} record found.");

                            int count = 1;
                            if (!orderRs.EoF)
                            {
                                requestData.CountryCode = orderRs.GetTypedValue<string>("Country");
                                requestData.PostalCode = orderRs.GetTypedValue<string>("ZipCode");
                                requestData.City = orderRs.GetTypedValue<string>("City");
                                requestData.Loadmeter = orderRs.GetTypedValue<double>("LoadingLength");
                                requestData.Weight = orderRs.GetTypedValue<double>("TotalWeight");
                                requestData.Volume = orderRs.GetTypedValue<double>("TotalVolume");
                                // Any nonzero TailLift value, such as 1, makes Laadklep true; only
                                // 0 makes it false.
                                requestData.Laadklep = orderRs.GetTypedValue<int>("TailLift") != 0;
                                s_log.Info($"{count} record of {orderRs.RecordCount} with docentry: {DocEntry}, countrycode: {requestData.CountryCode}, zipcode: {requestData.PostalCode}, city: {requestData.City}, loading length: {requestData.Loadmeter}, totalweight: {requestData.Weight}, totalvolume: {requestData.Volume}, laadklep: {requestData.Laadklep}");
                                count++;
                            }
                        }
                    }
                    transaction.Complete();
                }
                // The serializer writes UTF-8, so decoding the buffer as UTF-8 gives back the JSON
                // text.
                MemoryStream mem = new MemoryStream();
                new DataContractJsonSerializer(typeof(RequestTransportCosts)).WriteObject(mem, requestData);
                return Encoding.UTF8.GetString(mem.ToArray());
            }
            catch (Exception ex)
            {
                s_log.Debug(ex.Message, ex);
                throw;
            }
        }

        /// <summary>
        /// Only clears FormIsRunning; this handler neither closes the form nor stops a request
        /// still in flight.
        /// </summary>
        private void m_cancelButton_Click(object sender, SboButtonEventArgs e)
        {
            FormIsRunning = false;
        }

        private void m_selectButton_Click(object sender, SboButtonEventArgs e)
        {
            try
            {
                // Null means no row is selected. The else branch then warns the user and sets
                // e.Cancel.
                int? selRowNumber = m_resultGrid.GetFirstSelectedRow();
                if (selRowNumber != null)
                {
                    // Reads the cost from column 1 as text, and DoubleTryParseEditTextValue later
                    // parses it back into a double.
                    string cost = m_resultDataTable.InternalSboDataTableObject.GetValue(1, selRowNumber.Value).ToString();
                    // Keeps the part before the first " - ", turning "C01 - Example" into "C01".
                    // This carrier code is then matched against business partners.
                    string transporter = m_resultDataTable.InternalSboDataTableObject.GetValue(0, selRowNumber.Value).ToString().Split(new string[] { " - " }, StringSplitOptions.None)[0];

                    string cardCode = null;
                    using (TransactionScope transaction = TordeniaDbConnection.GetNewTransactionScope())
                    {
                        using (TordeniaDbConnection dbConn = TordeniaDbConnectionMgr.GI.GetOpenDbConnection(TordeniaDbConnectionType.ReadOnly))
                        {
                            string sqlQuery = GetQueryGetTransporterCardCode(transporter, dbConn);

                            using (ISboRecordset transporterRs = SboRecordsetHelper.RunQuery(s_log, sqlQuery, dbConn))
                            {
                                if (!transporterRs.EoF)
                                {
                                    cardCode = transporterRs.GetTypedValue<string>("CardCode");
                                }
                                else
                                {
                                    // An unknown carrier does not stop the flow. The cost is still
                                    // written, the transporter code stays as it was, and the form
                                    // closes.
                                    Parent.SetStatusBarMessageLocalized("Logex.AddOn.RbRequestTransportCostsForm.Errors.TransporterNotFound", SboStatusBarMessageTime.Long, SboStatusBarMessageType.Error);
                                }
                            }
                        }
                        transaction.Complete();
                    }

                    // If the parent is not a transport order form, nothing is written, but the
                    // form still closes below.
                    RbTransportOrderForm form = ParentForm as RbTransportOrderForm;
                    if (form != null)
                    {
                        // This check keeps an unmatched carrier from overwriting an existing
                        // transporter code.
                        if (!string.IsNullOrEmpty(cardCode))
                        {
                            form.TransporterCode = cardCode;
                        }
                        
                        double calcCost;
                        RbTransportOrderForm.DoubleTryParseEditTextValue(cost, out calcCost);
                        form.CalculatedCost = calcCost;
                    }
                    // The flag is cleared before Close, so it already reads false while the form
                    // is closing.
                    FormIsRunning = false;
                    Close();
                }
                else
                {
                    Parent.SetStatusBarMessageLocalized("Logex.AddOn.RbRequestTransportCostsForm.Warning.NoSelectedLine", SboStatusBarMessageTime.Long, SboStatusBarMessageType.Warning);
                    e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged and the form stays open, because Close is never
                // reached.
                s_log.Debug(ex.Message, ex);
            }
        }

        /// <summary>
        /// The view name is inserted as given, while DocEntry goes through FormatColumnValue with
        /// the connection's culture. TOP 1 returns at most one matching row.
        /// </summary>
        private static string GetQueryRunView(string viewName, int docEntry, TordeniaDbConnection dbConn)
        {
            StringBuilder commandText = new StringBuilder();
            commandText.AppendFormat("SELECT TOP 1 * FROM {0} WHERE {1} = {2}", viewName, SqlCommandHelper.EscapeColumnName("DocEntry"), SqlCommandHelper.FormatColumnValue(docEntry, dbConn.DbCultureInfo));
            return commandText.ToString();
        }

        private static string GetQueryGetTransporterCardCode(string transporterCode, TordeniaDbConnection dbConn)
        {
            StringBuilder commandText = new StringBuilder();
            // A carrier code is matched against the business partner field U_TORDENIA_RB_TRCD. If there
            // are several matches, the caller takes the first row returned.
            commandText.AppendFormat("SELECT {0} FROM {1} WHERE {2} = {3}", SqlCommandHelper.EscapeTableColumnName("OCRD", "CardCode"), SqlCommandHelper.EscapeTableName("OCRD"), SqlCommandHelper.EscapeColumnName("U_TORDENIA_RB_TRCD"), SqlCommandHelper.FormatColumnValue(transporterCode, dbConn.DbCultureInfo));
            return commandText.ToString();
        }

        /// <summary>
        /// These IDs are used to add the buttons, table and grid in Initialize. Each must be unique
        /// within the form.
        /// </summary>
        private static class Definitions
        {
            /// <summary>
            /// Cancel button control ID.
            /// </summary>
            public const string CANCEL_BUTTON_ID = "1";

            /// <summary>
            /// Select button control ID.
            /// </summary>
            public const string SELECT_BUTTON_ID = "2";

            /// <summary>
            /// Result data table id.
            /// </summary>
            public const string DATA_TABLE_ID = "3";

            /// <summary>
            /// Result data grid id.
            /// </summary>
            public const string DATA_GRID_ID = "4";
        }
    }
}
