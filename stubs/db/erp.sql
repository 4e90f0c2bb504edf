-- Stand-in for the ERP's company database (SQL Server) on PostgreSQL: the ERP tables that the
-- add-on and the warehouse product read or write, with only those columns, and the two T-SQL
-- idioms their SQL uses that PostgreSQL lacks: isnull(a, b) and text + text.
CREATE FUNCTION isnull(anycompatible, anycompatible) RETURNS anycompatible LANGUAGE sql IMMUTABLE AS 'SELECT coalesce($1, $2)';
CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);

-- User field metadata: one row per user field of a table.
CREATE TABLE "CUFD" (
    "TableID" VARCHAR(20) NOT NULL, "FieldID" INTEGER NOT NULL, "AliasID" VARCHAR(50) NOT NULL, "Descr" VARCHAR(254),
    "TypeID" CHAR(1) NOT NULL, "EditType" CHAR(1), "EditSize" INTEGER NOT NULL DEFAULT 0,
    PRIMARY KEY ("TableID", "FieldID"), UNIQUE ("TableID", "AliasID"));

CREATE TABLE "OCRY" ("Code" VARCHAR(3) PRIMARY KEY, "Name" VARCHAR(100) NOT NULL);

CREATE TABLE "OCRD" ("CardCode" VARCHAR(15) PRIMARY KEY, "CardName" VARCHAR(100), "CardType" CHAR(1) NOT NULL DEFAULT 'C');

-- Addresses of business partners: S = ship-to, B = bill-to.
CREATE TABLE "CRD1" (
    "CardCode" VARCHAR(15) NOT NULL REFERENCES "OCRD", "Address" VARCHAR(50) NOT NULL, "AdresType" CHAR(1) NOT NULL,
    "Street" VARCHAR(100), "ZipCode" VARCHAR(20), "City" VARCHAR(100), "Country" VARCHAR(3) REFERENCES "OCRY",
    PRIMARY KEY ("CardCode", "Address", "AdresType"));

CREATE TABLE "OWHS" (
    "WhsCode" VARCHAR(8) PRIMARY KEY, "WhsName" VARCHAR(100), "Street" VARCHAR(100), "ZipCode" VARCHAR(20), "City" VARCHAR(100),
    "Country" VARCHAR(3) REFERENCES "OCRY");

-- TreeType: N = no bill of materials, S = sales bill of materials.
CREATE TABLE "OITM" ("ItemCode" VARCHAR(50) PRIMARY KEY, "ItemName" VARCHAR(100), "InvntItem" CHAR(1) NOT NULL DEFAULT 'Y', "TreeType" CHAR(1) NOT NULL DEFAULT 'N');

-- Delivery notes (object type 15); U_TORDENIA_LUID on the lines is the warehouse product's logistic
-- unit user field.
CREATE TABLE "ODLN" (
    "DocEntry" INTEGER PRIMARY KEY, "DocNum" INTEGER NOT NULL, "DocDate" TIMESTAMP NOT NULL, "DocStatus" CHAR(1) NOT NULL DEFAULT 'O',
    "ObjType" VARCHAR(20) NOT NULL DEFAULT '15', "CardCode" VARCHAR(15) NOT NULL REFERENCES "OCRD", "CardName" VARCHAR(100),
    "ShipToCode" VARCHAR(50), "Address2" VARCHAR(254));
CREATE TABLE "DLN1" (
    "DocEntry" INTEGER NOT NULL REFERENCES "ODLN", "LineNum" INTEGER NOT NULL, "ItemCode" VARCHAR(50) REFERENCES "OITM",
    "Quantity" NUMERIC(19,6) NOT NULL, "U_TORDENIA_LUID" INTEGER, PRIMARY KEY ("DocEntry", "LineNum"));

-- Inventory transfers (object type 67); U_TORDENIA_SLUI is the warehouse product's logistic unit
-- user field.
CREATE TABLE "OWTR" (
    "DocEntry" INTEGER PRIMARY KEY, "DocNum" INTEGER NOT NULL, "DocDate" TIMESTAMP NOT NULL, "DocStatus" CHAR(1) NOT NULL DEFAULT 'O',
    "ObjType" VARCHAR(20) NOT NULL DEFAULT '67', "CardCode" VARCHAR(15) REFERENCES "OCRD", "CardName" VARCHAR(100),
    "ShipToCode" VARCHAR(50), "ToWhsCode" VARCHAR(8) NOT NULL REFERENCES "OWHS");
CREATE TABLE "WTR1" (
    "DocEntry" INTEGER NOT NULL REFERENCES "OWTR", "LineNum" INTEGER NOT NULL, "ItemCode" VARCHAR(50) REFERENCES "OITM",
    "Quantity" NUMERIC(19,6) NOT NULL, "U_TORDENIA_SLUI" INTEGER, PRIMARY KEY ("DocEntry", "LineNum"));

-- Return requests (object type 234000031).
CREATE TABLE "ORRR" (
    "DocEntry" INTEGER PRIMARY KEY, "DocNum" INTEGER NOT NULL, "DocDate" TIMESTAMP NOT NULL, "DocStatus" CHAR(1) NOT NULL DEFAULT 'O',
    "ObjType" VARCHAR(20) NOT NULL DEFAULT '234000031', "CardCode" VARCHAR(15) NOT NULL REFERENCES "OCRD", "CardName" VARCHAR(100),
    "ShipToCode" VARCHAR(50), "Address2" VARCHAR(254));
CREATE TABLE "RRR1" (
    "DocEntry" INTEGER NOT NULL REFERENCES "ORRR", "LineNum" INTEGER NOT NULL, "ItemCode" VARCHAR(50) REFERENCES "OITM",
    "Quantity" NUMERIC(19,6) NOT NULL, "U_TORDENIA_LUID" INTEGER, PRIMARY KEY ("DocEntry", "LineNum"));

-- Purchase invoices (object type 18).
CREATE TABLE "OPCH" (
    "DocEntry" INTEGER PRIMARY KEY, "DocNum" INTEGER NOT NULL, "DocDate" TIMESTAMP NOT NULL, "DocStatus" CHAR(1) NOT NULL DEFAULT 'O',
    "ObjType" VARCHAR(20) NOT NULL DEFAULT '18', "CardCode" VARCHAR(15) NOT NULL REFERENCES "OCRD", "CardName" VARCHAR(100),
    "DocTotal" NUMERIC(19,6) NOT NULL, "VatSum" NUMERIC(19,6) NOT NULL DEFAULT 0, "DiscSum" NUMERIC(19,6) NOT NULL DEFAULT 0);

-- Sales orders (object type 17).
CREATE TABLE "ORDR" (
    "DocEntry" INTEGER PRIMARY KEY, "DocNum" INTEGER NOT NULL, "DocDate" TIMESTAMP NOT NULL, "DocDueDate" TIMESTAMP NOT NULL,
    "DocStatus" CHAR(1) NOT NULL DEFAULT 'O', "ObjType" VARCHAR(20) NOT NULL DEFAULT '17', "CardCode" VARCHAR(15) NOT NULL REFERENCES "OCRD",
    "CardName" VARCHAR(100));
CREATE TABLE "RDR1" (
    "DocEntry" INTEGER NOT NULL REFERENCES "ORDR", "LineNum" INTEGER NOT NULL, "ObjType" VARCHAR(20) NOT NULL DEFAULT '17',
    "ItemCode" VARCHAR(50) NOT NULL REFERENCES "OITM", "WhsCode" VARCHAR(8) NOT NULL REFERENCES "OWHS", "Quantity" NUMERIC(19,6) NOT NULL,
    "OpenQty" NUMERIC(19,6) NOT NULL, "LineStatus" CHAR(1) NOT NULL DEFAULT 'O', PRIMARY KEY ("DocEntry", "LineNum"));

-- Sales invoices (object type 13); a reserve invoice keeps open quantities on its lines until they
-- are delivered.
CREATE TABLE "OINV" (
    "DocEntry" INTEGER PRIMARY KEY, "DocNum" INTEGER NOT NULL, "DocDate" TIMESTAMP NOT NULL, "DocDueDate" TIMESTAMP NOT NULL,
    "DocStatus" CHAR(1) NOT NULL DEFAULT 'O', "ObjType" VARCHAR(20) NOT NULL DEFAULT '13', "CardCode" VARCHAR(15) NOT NULL REFERENCES "OCRD",
    "CardName" VARCHAR(100));
CREATE TABLE "INV1" (
    "DocEntry" INTEGER NOT NULL REFERENCES "OINV", "LineNum" INTEGER NOT NULL, "ObjType" VARCHAR(20) NOT NULL DEFAULT '13',
    "ItemCode" VARCHAR(50) NOT NULL REFERENCES "OITM", "WhsCode" VARCHAR(8) NOT NULL REFERENCES "OWHS", "Quantity" NUMERIC(19,6) NOT NULL,
    "OpenQty" NUMERIC(19,6) NOT NULL, "LineStatus" CHAR(1) NOT NULL DEFAULT 'O', PRIMARY KEY ("DocEntry", "LineNum"));
