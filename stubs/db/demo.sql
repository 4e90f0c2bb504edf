-- Demo company: countries, partners with ship-to addresses, warehouses, items, open deliveries,
-- inventory transfers and return requests with their logistic units and pick list links,
-- purchase invoices of the transporters, loading docks, open sales orders and a sales invoice to
-- make pick list proposals for, stock of the warehouse product and a sales order that needs more
-- than is free.
INSERT INTO "OCRY" VALUES ('NL', 'Netherlands'), ('BE', 'Belgium'), ('DE', 'Germany'), ('FR', 'France');

INSERT INTO "OCRD" VALUES
    ('C10000', 'Jansen Meubelen BV', 'C'), ('C20000', 'Dupont Mobilier SA', 'C'), ('C30000', 'Moebel Mueller GmbH', 'C'),
    ('V10000', 'DHL Freight', 'S'), ('V20000', 'DSV Road', 'S'), ('V30000', 'Local haulier', 'S');
INSERT INTO "CRD1" VALUES
    ('C10000', 'Ship to', 'S', 'Dorpsstraat 5', '3511 AB', 'Utrecht', 'NL'),
    ('C10000', 'Ship to', 'B', 'Postbus 10', '3500 AA', 'Utrecht', 'NL'),
    ('C20000', 'Entrepot', 'S', 'Rue de Lyon 10', '75012', 'Paris', 'FR'),
    ('C30000', 'Lager', 'S', 'Hauptstrasse 7', '50667', 'Koeln', 'DE');

INSERT INTO "OWHS" VALUES
    ('01', 'Main warehouse', 'Havenweg 1', '3011 AA', 'Rotterdam', 'NL'),
    ('02', 'Antwerp depot', 'Kaai 12', '2000', 'Antwerpen', 'BE'),
    ('03', 'Venlo overflow', 'Industrieweg 3', '5928 PA', 'Venlo', 'NL');
INSERT INTO "TORDENIA_OSWH" VALUES ('WH01', 'Rotterdam', '01', 'N'), ('WH02', 'Antwerp', '02', 'N'), ('WH03', 'Venlo', '03', 'N');

INSERT INTO "OITM" VALUES ('A1000', 'Office chair', 'Y', 'N'), ('A2000', 'Desk', 'Y', 'N'), ('B1000', 'Desk set', 'Y', 'S');

INSERT INTO "TORDENIA_LUID" VALUES
    (1, 'PALLET', 1.8, 120.5, 1.2, 0.4), (2, 'PALLET', 1.5, 80, 0.9, 0.4), (3, 'PALLET', 2.0, 200, 1.5, 0.8), (4, 'PALLET', 1.8, 150, 1.4, 0.4),
    (5, 'PALLET', 2.2, 300, 2.0, 0.8), (6, 'PALLET', 1.2, 90, 1.0, 0.4), (7, 'BOX', 0.6, 30, 0.3, 0.4);

INSERT INTO "ODLN" VALUES
    (1, 1001, '2026-12-01', 'O', '15', 'C10000', 'Jansen Meubelen BV', 'Ship to', 'Dorpsstraat 5, 3511 AB Utrecht, Netherlands'),
    (2, 1002, '2026-12-02', 'O', '15', 'C20000', 'Dupont Mobilier SA', 'Entrepot', 'Rue de Lyon 10, 75012 Paris, France'),
    (3, 1003, '2026-12-03', 'O', '15', 'C30000', 'Moebel Mueller GmbH', 'Lager', 'Hauptstrasse 7, 50667 Koeln, Germany'),
    (4, 1004, '2026-12-04', 'O', '15', 'C10000', 'Jansen Meubelen BV', 'Ship to', 'Dorpsstraat 5, 3511 AB Utrecht, Netherlands'),
    (5, 1005, '2026-11-20', 'C', '15', 'C20000', 'Dupont Mobilier SA', 'Entrepot', 'Rue de Lyon 10, 75012 Paris, France');
INSERT INTO "DLN1" VALUES
    (1, 0, 'A1000', 10, 1), (1, 1, 'A2000', 2, 1), (2, 0, 'A1000', 5, 2), (3, 0, 'A2000', 4, 3), (3, 1, 'A1000', 4, 4), (4, 0, 'A1000', 1, NULL),
    (5, 0, 'A1000', 3, NULL);

INSERT INTO "OWTR" VALUES
    (1, 2001, '2026-12-02', 'O', '67', 'C20000', 'Dupont Mobilier SA', 'Entrepot', '02'),
    (2, 2002, '2026-12-05', 'O', '67', NULL, NULL, NULL, '02');
INSERT INTO "WTR1" VALUES (1, 0, 'A1000', 20, 5), (2, 0, 'A2000', 3, 6);

INSERT INTO "ORRR" VALUES
    (1, 3001, '2026-12-03', 'O', '234000031', 'C30000', 'Moebel Mueller GmbH', 'Lager', 'Hauptstrasse 7, 50667 Koeln, Germany'),
    (2, 3002, '2026-12-06', 'O', '234000031', 'C10000', 'Jansen Meubelen BV', 'Ship to', 'Dorpsstraat 5, 3511 AB Utrecht, Netherlands');
INSERT INTO "RRR1" VALUES (1, 0, 'A1000', 2, 7), (2, 0, 'A2000', 1, NULL);

INSERT INTO "TORDENIA_PLPH" ("DocEntry", "DocDate", "WhsCode", "ShippingID") OVERRIDING SYSTEM VALUE VALUES
    (1, '2026-11-30', 'WH01', 5001), (2, '2026-12-01', 'WH01', 5002), (3, '2026-12-01', 'WH01', 5003), (4, '2026-12-02', 'WH01', 5004);
ALTER TABLE "TORDENIA_PLPH" ALTER COLUMN "DocEntry" RESTART WITH 5;
INSERT INTO "TORDENIA_PLLI" VALUES
    (1, 0, 1, 0, 'A1000', 10, 10), (1, 1, 1, 1, 'A2000', 2, 2), (2, 0, 2, 0, 'A1000', 5, 5), (3, 0, 3, 0, 'A1000', 20, 20),
    (4, 0, 4, 0, 'A2000', 4, 4), (4, 1, 4, 1, 'A1000', 4, 4);
INSERT INTO "TORDENIA_DLPL" ("SalesDeliveryNoteLineDocEntry", "SalesDeliveryNoteLineLineNum", "StockTransferDocEntry", "StockTransferLineNum", "PickListLineDocEntry", "PickListLineLineNum") VALUES
    (1, 0, NULL, NULL, 1, 0), (1, 1, NULL, NULL, 1, 1), (2, 0, NULL, NULL, 2, 0), (NULL, NULL, 1, 0, 3, 0), (3, 0, NULL, NULL, 4, 0), (3, 1, NULL, NULL, 4, 1);

INSERT INTO "OPCH" VALUES
    (1, 7001, '2026-12-05', 'O', '18', 'V10000', 'DHL Freight', 1210, 210, 0),
    (2, 7002, '2026-12-06', 'O', '18', 'V10000', 'DHL Freight', 605, 105, 50),
    (3, 7003, '2026-12-06', 'O', '18', 'V20000', 'DSV Road', 968, 168, 0),
    (4, 7004, '2026-11-28', 'C', '18', 'V10000', 'DHL Freight', 121, 21, 0);

-- Stock of the warehouse product: quality statuses, bin locations (the receiving location is
-- disallowed) and stock per location, batch and quality status. Warehouse 04 is not managed by it.
INSERT INTO "OWHS" VALUES ('04', 'Drop shipments', 'Havenweg 1', '3011 AA', 'Rotterdam', 'NL');
INSERT INTO "TORDENIA_QUST" VALUES ('OK', 'Released', 'Y'), ('QC', 'Quality check', 'N'), ('DAMAGED', 'Damaged', 'N');
INSERT INTO "TORDENIA_BINL" VALUES ('WH01-A01', 'WH01', 'N'), ('WH01-A02', 'WH01', 'N'), ('WH01-RCV', 'WH01', 'Y'), ('WH02-A01', 'WH02', 'N');
INSERT INTO "TORDENIA_STCK" ("BinLocationCode", "ItemCode", "ItemTransactionalInfoKey", "QualityStatusCode", "Quantity", "QuantityUom2") VALUES
    ('WH01-A01', 'A1000', 101, 'OK', 12, 3), ('WH01-A02', 'A1000', 102, 'OK', 8, 2), ('WH01-RCV', 'A1000', 103, 'OK', 20, 5),
    ('WH01-A02', 'A1000', 104, 'QC', 5, NULL), ('WH02-A01', 'A1000', 105, 'OK', 30, NULL), ('WH01-A01', 'A2000', NULL, 'OK', 10, NULL);

-- Sales order 10: 25 chairs from Rotterdam (20 free there), 4 desks, 3 chairs from the unmanaged
-- warehouse.
INSERT INTO "ORDR" VALUES (10, 4010, '2026-12-07', '2026-12-14', 'O', '17', 'C10000', 'Jansen Meubelen BV');
INSERT INTO "RDR1" VALUES (10, 0, '17', 'A1000', '01', 25, 25, 'O'), (10, 1, '17', 'A2000', '01', 4, 4, 'O'), (10, 2, '17', 'A1000', '04', 3, 3, 'O');

-- Loading docks of WH01 and WH02; WH03 has none.
INSERT INTO "TORDENIA_OSDK" VALUES ('D01', 'Rotterdam dock 1', 'WH01'), ('D02', 'Rotterdam dock 2', 'WH01'), ('D11', 'Antwerp dock 1', 'WH02');

-- Open sales orders, two due today; order 4003 has lines in warehouses 01 and 02, order 4004 is
-- closed. The invoice 6001 still has a line to deliver from warehouse 02.
INSERT INTO "ORDR" VALUES
    (1, 4001, CURRENT_DATE - 2, CURRENT_DATE, 'O', '17', 'C10000', 'Jansen Meubelen BV'),
    (2, 4002, CURRENT_DATE - 1, CURRENT_DATE + 3, 'O', '17', 'C20000', 'Dupont Mobilier SA'),
    (3, 4003, CURRENT_DATE - 1, CURRENT_DATE, 'O', '17', 'C30000', 'Moebel Mueller GmbH'),
    (4, 4004, CURRENT_DATE - 9, CURRENT_DATE - 2, 'C', '17', 'C10000', 'Jansen Meubelen BV');
INSERT INTO "RDR1" VALUES
    (1, 0, '17', 'A1000', '01', 4, 4, 'O'), (1, 1, '17', 'A2000', '01', 1, 1, 'O'), (2, 0, '17', 'A2000', '01', 3, 2, 'O'),
    (3, 0, '17', 'A1000', '01', 6, 6, 'O'), (3, 1, '17', 'A2000', '02', 2, 2, 'O'), (4, 0, '17', 'A1000', '01', 5, 0, 'C');
INSERT INTO "OINV" VALUES (1, 6001, CURRENT_DATE - 1, CURRENT_DATE + 1, 'O', '13', 'C20000', 'Dupont Mobilier SA');
INSERT INTO "INV1" VALUES (1, 0, '13', 'A1000', '02', 8, 8, 'O');
