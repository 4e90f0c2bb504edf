-- Demo data that needs what the setup tool adds, loaded after it has run: the transporter codes of
-- the carriers and the layout of the transport order report.
UPDATE "OCRD" SET "U_TORDENIA_RB_TRCD" = 'DHL' WHERE "CardCode" = 'V10000';
UPDATE "OCRD" SET "U_TORDENIA_RB_TRCD" = 'DSV' WHERE "CardCode" = 'V20000';
UPDATE "TORDENIA_RPTY" SET "DefaultLayout" = 'TransportOrderRB.rpt' WHERE "Code" = 'RB-TOREP';
