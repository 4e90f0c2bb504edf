/*
 * Sets up a company database in two phases. First, inside one transaction scope and over an SBO
 * connection, it adds or updates user-defined fields for three business object types and a locked
 * transport-order report type. Then, over a separate SQL connection outside that scope, it creates
 * or updates three tables and two views. The view SQL is read from resources embedded in the
 * assembly that holds SboCommands, and PreprocessSqlScript adjusts it to the server type first.
 * Main runs all of this, logs any exception, and pauses for Enter only under a debugger.
 */
using System;
using System.Linq;
using System.Diagnostics;
using Fensanix.Sbo.Logex.Data.Providers;
using Fensanix.Sbo.Logex.Data.BusinessObjects;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.Utilities;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;
using Fensanix.Foundation.Data.Sbo.Providers;
using Fensanix.Sbo.Logex.Data.BusinessObjects.Definitions.Extensions;
using Fensanix.Foundation.Reflection;
using Fensanix.Sbo.Logex.Data.BusinessObjects.Definitions.Tables;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Foundation.Resources;
using Fensanix.Sbo.Logex.Data.ViewObjects.Definitions.Views;
using System.Reflection;
using Fensanix.Sbo.Logex.EvdeDex.ViewObjects.Definitions.Views;
using Fensanix.Sbo.Logex.EvdeDex.BusinessObjects.Definitions.Tables;
using Fensanix.Sbo.Logex.EvdeDex.BusinessObjects;
using Fensanix.Sbo.Logex.Data.ViewObjects;
using Fensanix.Sbo.Logex.Data.BusinessObjects.Definitions.Tables.ManagedObjects;
using Fensanix.Sbo.Logex.EvdeDex.BusinessObjects.Definitions;

namespace AddUpdateScript
{
    class Program
    {
        /// <summary>
        /// Semicolon-separated key=value settings, shared by both connections that Execute opens.
        /// </summary>
        static private string CONNECTION_STRING = "Server=sql-host.example;" +
                                                    "CompanyDB=SBODemo_US_182;" +
                                                    "ExtraDb=TORDENIA_SBODemo_US_182;" +
                                                    "UseTrusted=False;" +
                                                    "DbUserName=sa;" +
                                                    "DbPassword=<DB_PASSWORD>;" +
                                                    "UserName=manager;" +
                                                    "Password=<SBO_PASSWORD>;" +
                                                    "Pooling=True;" +
                                                    "MinPoolSize=2;" +
                                                    "MaxPoolSize=10;" +
                                                    "ServerType=MSSQL2012;" +
                                                    "DBCultureInfo=en-US;" +
                                                    "LicenseServer=localhost:30000";

        /// <summary>
        /// The logger is keyed by the declaring type, Program. Main's catch uses it, and so do both
        /// SQL script runners, which hand it to SboRecordsetHelper.
        /// </summary>
        private static readonly ILog s_log = LogProvider.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        static void Main(string[] args)
        {
            try
            {
                // The appender is set up before Execute, so messages logged during the run,
                // including the exception caught below, can reach the console.
                LogProvider.SetConsoleAppender("WARN");

                Execute();
            }
            catch (Exception e)
            {
                // The exception is logged here instead of rethrown, so a failed run still reaches
                // the debugger pause below rather than ending on an unhandled exception.
                s_log.Error("", e);
            }

            // Under a debugger the console window would otherwise close at once. Plain runs exit
            // without waiting.
            if (Debugger.IsAttached)
            {
                Console.WriteLine("Press <Enter>");
                Console.ReadLine();
            }
        }

        static void Execute()
        {
            // Only the user-field and report-type work runs inside this scope. Any exception
            // thrown inside it leaves the block before Complete is reached.
            using (var transScope = TordeniaDbConnection.GetNewTransactionScope())
            {
                using (var connSbo = new SboConnection(CONNECTION_STRING))
                {
                    connSbo.Open();
                    Console.WriteLine("Connection is open to database");

                    // **** USER DEFINED FIELDS ****
                    Console.WriteLine("Creating UDFs");
                    TordeniaDbVersionUpdaterProvider dbVersionUpdater = new TordeniaDbVersionUpdaterProvider(connSbo);

                    // Each type passed here is handed to
                    // SboUserFieldMDProvider.AddUpdateUserFields, which adds or updates the fields
                    // defined on that type.
                    AddUpdateUserFieldsNotInTransaction(connSbo, typeof(TordeniaItemRB));
                    AddUpdateUserFieldsNotInTransaction(connSbo, typeof(TordeniaBusinessPartnerRB));
                    AddUpdateUserFieldsNotInTransaction(connSbo, typeof(TordeniaSalesDeliveryRB));

                    // Report types
                    Console.WriteLine("Creating report types");
                    // Looked up by code, so running the program again updates the existing report
                    // type's name rather than adding a second one.
                    AddUpdateReportType(connSbo, TordeniaReportTypeCodesRB.TRANSPORT_ORDER_REPORT_TYPE_CODE, "RB - Transport order");
                }

                transScope.Complete();
            }

            //--------------------------
            // **** NON TRANSACTIONAL ****
            //--------------------------------------------------------------------
            using (var connSql = new TordeniaDbConnectionSql(CONNECTION_STRING, true))
            {
                // This connection is opened only after the transaction scope above has been
                // disposed. A failure from here on happens outside that scope.
                connSql.Open();
                Console.WriteLine("Connection is open to database");

                // **** DATABASE TABLES ****
                Console.WriteLine("Creating tables");
                //// Transport table
                connSql.DbTool.CreateUpdateTableNotInTransaction(typeof(TordeniaTransportOrderRBTable), Fensanix.Foundation.Data.DbClient.DbTool.TableParts.AllParts);

                //// Transport lines
                connSql.DbTool.CreateUpdateTableNotInTransaction(typeof(TordeniaTransportOrderLineRBTable), Fensanix.Foundation.Data.DbClient.DbTool.TableParts.AllParts);

                //// Advance inventory locking table
                connSql.DbTool.CreateUpdateTableNotInTransaction(typeof(TordeniaAdvanceInventoryLockingRBTable), Fensanix.Foundation.Data.DbClient.DbTool.TableParts.AllParts);

                // **** SQL VIEWS ****
                Console.WriteLine("Views");                
                // The embedded view scripts live in the assembly that defines SboCommands. A
                // resource name is the prefix, then the view name, then ".sql". For example,
                // TORDENIA_RB_TRANSPORT_REQUEST becomes
                // "Fensanix.Sbo.Logex.EvdeDex.Scripts.Views.TORDENIA_RB_TRANSPORT_REQUEST.sql".
                var currentAssembly = Assembly.GetAssembly(typeof(Fensanix.Sbo.Logex.EvdeDex.SboCommands));
                string viewName = "TORDENIA_RB_TRANSPORT_REQUEST";
                string viewResourcePath = "Fensanix.Sbo.Logex.EvdeDex.Scripts.Views." + viewName + ".sql";
                // The script passes through PreprocessSqlScript before CreateUpdateView, so only
                // the blocks for this server type remain and HANA-specific rewrites are applied.
                connSql.DbTool.CreateUpdateView(viewName, PreprocessSqlScript(ResourceHelper.ReadResourceContentAsString(currentAssembly, viewResourcePath), connSql));
                // The name comes from the definition constant, so the embedded .sql file must be
                // named exactly after TordeniaPicklistsWithBOMNotPickedRBViewDefinition.NAME.
                viewName = TordeniaPicklistsWithBOMNotPickedRBViewDefinition.NAME;
                viewResourcePath = "Fensanix.Sbo.Logex.EvdeDex.Scripts.Views." + viewName + ".sql";
                connSql.DbTool.CreateUpdateView(viewName, PreprocessSqlScript(ResourceHelper.ReadResourceContentAsString(currentAssembly, viewResourcePath), connSql));
            }

            Console.WriteLine("Done ...");
        }

        #region Runtime scripts, sps

        /// <summary>
        /// The extension is looked up by code, and a new one is created with that code only when
        /// none exists. Name, type code and the type-plus-assembly name are written in both cases.
        /// newObject then decides between AddBO and UpdateBO. The finally block disposes the object
        /// even when a provider call throws.
        /// </summary>
        private static void AddUpdateExtension(string code, string name, Type type, string extensionTypeCode, TordeniaDbConnectionSql conn)
        {
            var extensionProvider = new TordeniaExtensionProvider(conn);
            TordeniaExtension extension = null;
            try
            {
                bool newObject = false;
                extension = extensionProvider.GetBO(code);
                if (extension == null)
                {
                    newObject = true;
                    extension = extensionProvider.GetNewBO();
                    extension.Code = code;
                }
                extension.Name = name;
                extension.ExtensionTypeCode = extensionTypeCode;
                extension.Type = ReflectionHelper.GetTypeAndAssemblyName(type);
                if (newObject)
                {
                    extensionProvider.AddBO(extension);
                }
                else
                {
                    extensionProvider.UpdateBO(extension);
                }
            }
            finally
            {
                if (extension != null)
                {
                    extension.Dispose();
                }
            }
        }

        /// <summary>
        /// When a workflow with this name exists but is not a workflow script (ObjType "TORDENIA_WFSC"),
        /// nothing is changed.
        /// </summary>
        private static void AddUpdateWorkflowScript(string executionType, string name, string sourceFilePath, TordeniaDbConnectionSql sqlConn)
        {
            // There are three outcomes. With no workflow by this name, a new script is added. With
            // one of the script kind, the script is loaded by its InternalKey. Any other kind
            // leaves wfScript null, so the update block is skipped.
            var wfProvider = new TordeniaWorkflowProvider(sqlConn);
            var wf = wfProvider.GetWorkflowByName(name);
            var wfsProvider = new TordeniaWorkflowScriptProvider(sqlConn);
            TordeniaWorkflowScript wfScript = null;
            if (wf == null)
            {
                wfScript = wfsProvider.GetNewBO();
                wfScript.Name = name;
                // A new script is added with just its name. The execution type and compiled source
                // are applied below, on the path shared with existing scripts.
                wfsProvider.AddBO(wfScript);
            }
            else if (wf.ObjType == "TORDENIA_WFSC")
            {
                wfScript = wfsProvider.GetBO(wf.InternalKey);
            }
            if (wfScript != null)
            {
                wfScript.ExecutionType = executionType;
                wfsProvider.UpdateSourceFromFileAndCompile(wfScript, sourceFilePath, sqlConn);
            }
        }

        /// <summary>
        /// The resource name is the Scripts.Tables prefix plus tableScript exactly as given; no
        /// ".sql" is appended, unlike for views. So "X.sql" becomes
        /// "Fensanix.Sbo.Logex.EvdeDex.Scripts.Tables.X.sql".
        /// </summary>
        private static void RunTableSqlScript(string tableScript, TordeniaDbConnection conn)
        {
            string sql = ResourceHelper.ReadResourceContentAsString(Assembly.GetAssembly(typeof(Fensanix.Sbo.Logex.EvdeDex.SboCommands)), "Fensanix.Sbo.Logex.EvdeDex.Scripts.Tables." + tableScript);
            SboRecordsetHelper.RunSqlScript(s_log, sql, conn);
        }

        #endregion


        #region SBO related methods

        /// <summary>
        /// The types are passed to the provider as a single array, so fields for several types can
        /// be handled in one call.
        /// </summary>
        private static void AddUpdateUserFieldsNotInTransaction(SboConnection conn, params Type[] types)
        {
            var udfProvider = new SboUserFieldMDProvider(conn);
            try
            {
                udfProvider.AddUpdateUserFields(types);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Follows the same get-or-create pattern as AddUpdateExtension. Code is set on both paths
        /// and has no effect on an existing object, since it was found by that code. Locked is set
        /// to true on every run, so an existing report type is locked again.
        /// </summary>
        private static void AddUpdateReportType(SboConnection conn, string code, string name)
        {
            TordeniaReportType report = null;
            try
            {
                var provider = new TordeniaReportTypeProvider(conn);
                report = provider.GetBO(code);
                bool isNew = false;
                if (report == null)
                {
                    report = provider.GetNewBO();
                    isNew = true;
                }
                report.Name = name;
                report.Code = code;
                report.Locked = true;
                if (isNew)
                {
                    provider.AddBO(report);
                }
                else
                {
                    provider.UpdateBO(report);
                }
            }
            finally
            {
                if (report != null)
                {
                    report.Dispose();
                    report = null;
                }
            }
        }

        #endregion

        /// <summary>
        /// Works like RunTableSqlScript, but reads from the Scripts.StoredProcedures resource
        /// folder. spScript must include the file extension.
        /// </summary>
        private static void RunStoredProcedureSqlScript(string spScript, TordeniaDbConnection conn)
        {
            string sql = ResourceHelper.ReadResourceContentAsString(Assembly.GetAssembly(typeof(Fensanix.Sbo.Logex.EvdeDex.SboCommands)), "Fensanix.Sbo.Logex.EvdeDex.Scripts.StoredProcedures." + spScript);
            SboRecordsetHelper.RunSqlScript(s_log, sql, conn);
        }

        private static string PreprocessSqlScript(string query, TordeniaDbConnection conn)
        {
            // --<?DB:MSSQL ... --?>
            // --<?DB:HANA ... --?>

            string dbType;
            if (conn.ConnectionStringObject.ServerType == SboServerType.HANA)
            {
                dbType = "HANA";
                // The schema name is wrapped in double quotes. A schema S replaces {DB-SCHEMA}
                // with "S", quotes included.
                query = query.Replace("{DB-SCHEMA}", $"\"{conn.ConnectionStringObject.CompanyDBSchema.SchemaName}\"");
            }
            else
            {
                dbType = "MSSQL";
            }

            int pos = query.IndexOf("--<?DB:");
            while (pos >= 0)
            {
                int end = query.IndexOf("--?>", pos);
                if (end < 0)
                {
                    // A start marker with no closing "--?>" ends processing; it and all text after
                    // it stay as they are.
                    break;
                }

                // Only dbType.Length characters after "--<?DB:" are compared against the server
                // tag.
                if (query.Substring(pos + "--<?DB:".Length, dbType.Length) == dbType)
                {
                    query = query.Substring(0, pos) + query.Substring(pos + "--<?DB:".Length + dbType.Length, end - pos - "--<?DB:".Length - dbType.Length)
                            + query.Substring(end + "--?>".Length);
                    // The text before end shrank by the opening marker and tag, so end is moved
                    // back by them to keep pointing just past the kept body, where the next search
                    // starts.
                    end -= "--<?DB:".Length + dbType.Length;
                }
                else
                {
                    query = query.Substring(0, pos) + query.Substring(end + "--?>".Length);
                    // The whole block is gone, so the text that followed it now starts at pos, and
                    // the next search begins there.
                    end = pos;
                }

                pos = query.IndexOf("--<?DB:", end);
            }

            if (conn.ConnectionStringObject.ServerType == SboServerType.HANA)
            {
                // The search ignores case, and every match is written as upper-case IFNULL(. Both
                // tokens have the same length, so searching again from isNvlStart resumes just
                // past the replaced one: "isnull(a,0)" becomes "IFNULL(a,0)".
                int isNvlPos = query.IndexOf("ISNULL(", StringComparison.OrdinalIgnoreCase);
                while (isNvlPos >= 0)
                {
                    int isNvlStart = isNvlPos + "ISNULL(".Length;
                    query = query.Substring(0, isNvlPos) + "IFNULL(" + query.Substring(isNvlStart);
                    isNvlPos = query.IndexOf("ISNULL(", isNvlStart, StringComparison.OrdinalIgnoreCase);
                }
                // convert from MS SQL direction

                isNvlPos = query.IndexOf("@");
                // An @ that follows something other than a double quote and is followed by a
                // letter becomes "p_", so "x = @DocEntry" becomes "x = p_DocEntry". Restarting at
                // isNvlPos + 2 skips the inserted "p_", or the @ and its next character when
                // nothing was replaced.
                while (isNvlPos >= 0)
                {
                    if (query[isNvlPos - 1] != '\"' && char.IsLetter(query[isNvlPos + 1]))
                    {
                        query = query.Substring(0, isNvlPos) + "p_" + query.Substring(isNvlPos + 1);
                    }
                    isNvlPos = query.IndexOf("@", isNvlPos + 2);
                }
            }

            return query;
        }
    }
}
