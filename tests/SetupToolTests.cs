/*
 * Runs the setup program against the company database and checks what it prints and what it leaves
 * in the schema. That covers the user field definitions in CUFD with their real columns, the
 * single report type, and the columns, constraints and indexes of its tables. It also covers the
 * columns of TORDENIA_RB_TRANSPORT_REQUEST and TORDENIA_RB_PICKLIST_WITH_BOM_NOT_PICKED. Another
 * test points the program at an address it cannot connect to and checks that it logs the error and
 * stops. The theory calls the program's private PreprocessSqlScript through reflection to check
 * how it keeps server-specific blocks and rewrites SQL for HANA.
 */
using System;
using System.Linq;
using System.Reflection;
using Fensanix.Foundation.Data.Sbo;
using Xunit;

namespace Fensanix.Sbo.Logex.Tests
{
    public class SetupToolTests
    {
        [Fact]
        public void SetupToolCreatesFieldsReportTypeTablesAndViewsAndChangesNothingOnASecondRun()
        {
            using (var connection = CompanyDb.Open())
            {
                string output = CompanyDb.RunProgram("AddUpdateScript.exe", null);
                // Output is split on \n, trimmed and stripped of empty lines, so \r\n endings and
                // padding do not matter. The connection message appears twice, once before the
                // fields and report types and once before the tables and views.
                Assert.Equal(new[] { "Connection is open to database", "Creating UDFs", "Creating report types", "Connection is open to database", "Creating tables", "Views", "Done ..." },
                    output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()));

                // Gives one entry per field in TableID order, built as
                // TableID:U_AliasID:TypeID:EditSize; the query itself adds the U_ prefix to
                // AliasID.
                Assert.Equal("OCRD:U_TORDENIA_RB_TRCD:A:50|ODLN:U_TORDENIA_RB_TROR:N:11|OITM:U_TORDENIA_RB_LOADING_MTR:B:0|OPCH:U_TORDENIA_RB_TROR:N:11|ORRR:U_TORDENIA_RB_TROR:N:11|OWTR:U_TORDENIA_RB_TROR:N:11",
                    CompanyDb.Scalar(connection, "SELECT string_agg(\"TableID\" || ':U_' || \"AliasID\" || ':' || \"TypeID\" || ':' || \"EditSize\", '|' ORDER BY \"TableID\") FROM \"CUFD\""));
                // These are the physical columns of the same fields, ordered by table name so they
                // line up with the list above. The A field of size 50 becomes character
                // varying(50), the N fields integer and the B field numeric.
                Assert.Equal("character varying:50|integer|numeric|integer|integer|integer",
                    CompanyDb.Scalar(connection, "SELECT string_agg(data_type || COALESCE(':' || character_maximum_length, ''), '|' ORDER BY table_name) FROM information_schema.columns WHERE column_name LIKE 'U_TORDENIA_RB_%'"));
                Assert.Equal("RB - Transport order|Y", CompanyDb.Scalar(connection, "SELECT \"Name\" || '|' || \"Locked\" FROM \"TORDENIA_RPTY\" WHERE \"Code\" = 'RB-TOREP'"));
                // Exactly one report type row exists, the one checked above.
                Assert.Equal(1, CompanyDb.Scalar(connection, "SELECT count(*) FROM \"TORDENIA_RPTY\""));

                Assert.Equal("DocEntry,Version,DocStatus,ObjType,DocNum,TransportStatus,TotalVolume,TotalWeight,LoadingLength,TransporterCardCode,EstimatedCost,ShipToAddress,Remarks,LoadDate,InvoiceDocEntry,InvoiceDocNum,TotalAmount,SecondDelivery,Amount,DieselTax,Insurance,Vertolling,DeliveryToIsland,ExtraCosts,SmallVehicle,CashOnDelivery",
                    Columns(connection, "TORDENIA_TOHE_RB"));
                Assert.Equal("DocEntry,LineNum,LineStatus,Version,BaseType,BaseEntry", Columns(connection, "TORDENIA_TOLI_RB"));
                Assert.Equal("InternalKey,ItemCode,Quantity,Uom,Sequence,CardCode,CardName,SboWhsCode,U_RB_BaseEntry,U_RB_BaseType,U_RB_BaseLine", Columns(connection, "TORDENIA_AINL"));
                // In pg_constraint, contype f marks the foreign key and p the primary key.
                Assert.Equal("FK_TORDENIA_TOLI_RB_TORDENIA_TOHE_RB:f|PK_TORDENIA_TOLI_RB:p",
                    CompanyDb.Scalar(connection, "SELECT string_agg(conname || ':' || contype::text, '|' ORDER BY conname) FROM pg_constraint WHERE conrelid = '\"TORDENIA_TOLI_RB\"'::regclass"));
                Assert.Equal("IX_TORDENIA_TOLI_RB_LineStatus|PK_TORDENIA_TOLI_RB|UX_TORDENIA_TOLI_RB_DocEntry_LineNum",
                    CompanyDb.Scalar(connection, "SELECT string_agg(indexname, '|' ORDER BY indexname) FROM pg_indexes WHERE tablename = 'TORDENIA_TOLI_RB'"));
                // information_schema.columns lists the columns of views as well, so the same
                // Columns helper checks these two.
                Assert.Equal("DocEntry,Country,ZipCode,City,LoadingLength,TotalWeight,TotalVolume,TailLift", Columns(connection, "TORDENIA_RB_TRANSPORT_REQUEST"));
                Assert.Equal("BaseEntry,BaseLine,DocEntry", Columns(connection, "TORDENIA_RB_PICKLIST_WITH_BOM_NOT_PICKED"));
            }
        }

        [Fact]
        public void SetupToolLogsTheErrorAndEndsWhenTheDatabaseIsDown()
        {
            string output = CompanyDb.RunProgram("AddUpdateScript.exe", "127.0.0.1:9");
            Assert.StartsWith("ERROR AddUpdateScript.Program", output);
            Assert.Contains("Failed to connect to 127.0.0.1:9", output);
            Assert.DoesNotContain("Done", output);
        }

        [Theory]
        [InlineData("MSSQL2012", "a--<?DB:MSSQL b--?>c--<?DB:HANA d--?>e", "a bce")]
        [InlineData("HANA", "a--<?DB:MSSQL b--?>c--<?DB:HANA d--?>e", "ac de")]
        [InlineData("HANA", "SELECT isNull(x, 0) FROM {DB-SCHEMA}.T WHERE y = @docEntry AND z = \"@q\" AND w = @1", "SELECT IFNULL(x, 0) FROM \"SBO_DEMO\".T WHERE y = p_docEntry AND z = \"@q\" AND w = @1")]
        [InlineData("MSSQL2012", "SELECT isnull(x, 0) FROM {DB-SCHEMA}.T WHERE y = @docEntry", "SELECT isnull(x, 0) FROM {DB-SCHEMA}.T WHERE y = @docEntry")]
        [InlineData("MSSQL2012", "a--<?DB:MSSQL b no end", "a--<?DB:MSSQL b no end")]
        public void PreprocessSqlScriptKeepsTheBlocksOfItsServerAndRewritesForHana(string serverType, string script, string expected)
        {
            // The method is non-public and static, so it is found through reflection on the
            // AddUpdateScript assembly.
            var preprocess = Type.GetType("AddUpdateScript.Program, AddUpdateScript").GetMethod("PreprocessSqlScript", BindingFlags.NonPublic | BindingFlags.Static);
            // Server type and CompanyDB come from this connection string; SBO_DEMO is what
            // {DB-SCHEMA} turns into for HANA.
            using (var connection = new TordeniaDbConnectionSql("Server=x;CompanyDB=SBO_DEMO;ServerType=" + serverType, true))
            {
                Assert.Equal(expected, preprocess.Invoke(null, new object[] { script, connection }));
            }
        }

        private static string Columns(TordeniaDbConnection connection, string table)
        {
            // Returns the column names in ordinal order joined by commas. The table name goes into
            // the SQL as given.
            return (string)CompanyDb.Scalar(connection, "SELECT string_agg(column_name, ',' ORDER BY ordinal_position) FROM information_schema.columns WHERE table_name = '" + table + "'");
        }
    }
}
