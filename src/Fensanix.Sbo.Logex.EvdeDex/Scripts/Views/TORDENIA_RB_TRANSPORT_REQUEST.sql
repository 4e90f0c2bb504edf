-- One row per transport order as the transport cost request needs it: the ship-to address of the
-- document on its first line with the order's loading length, weight and volume. No table holds a
-- tail-lift flag, so TailLift is always 0 (no tail lift asked for).
CREATE VIEW "TORDENIA_RB_TRANSPORT_REQUEST" AS
SELECT "TORDENIA_TOHE_RB"."DocEntry", "CRD1"."Country", "CRD1"."ZipCode", "CRD1"."City",
       "TORDENIA_TOHE_RB"."LoadingLength", "TORDENIA_TOHE_RB"."TotalWeight", "TORDENIA_TOHE_RB"."TotalVolume", 0 AS "TailLift"
  FROM "TORDENIA_TOHE_RB"
  LEFT JOIN "TORDENIA_TOLI_RB" ON "TORDENIA_TOLI_RB"."DocEntry" = "TORDENIA_TOHE_RB"."DocEntry"
        AND "TORDENIA_TOLI_RB"."LineNum" = (SELECT MIN("L"."LineNum") FROM "TORDENIA_TOLI_RB" "L" WHERE "L"."DocEntry" = "TORDENIA_TOHE_RB"."DocEntry")
  LEFT JOIN (SELECT "DocEntry", "ObjType", "CardCode", "ShipToCode" FROM "ODLN"
             UNION ALL SELECT "DocEntry", "ObjType", "CardCode", "ShipToCode" FROM "OWTR"
             UNION ALL SELECT "DocEntry", "ObjType", "CardCode", "ShipToCode" FROM "ORRR") "D"
        ON "D"."DocEntry" = "TORDENIA_TOLI_RB"."BaseEntry" AND "D"."ObjType" = "TORDENIA_TOLI_RB"."BaseType"
  LEFT JOIN "CRD1" ON "CRD1"."CardCode" = "D"."CardCode" AND "CRD1"."Address" = "D"."ShipToCode" AND "CRD1"."AdresType" = 'S'
