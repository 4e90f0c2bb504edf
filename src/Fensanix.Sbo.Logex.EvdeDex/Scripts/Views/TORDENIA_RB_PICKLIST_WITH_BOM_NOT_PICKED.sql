-- Pick list lines of items with a bill of materials that are not completely picked: the pick list
-- (DocEntry) with the proposal (BaseEntry) and proposal line (BaseLine) it was made from.
CREATE VIEW "TORDENIA_RB_PICKLIST_WITH_BOM_NOT_PICKED" AS
SELECT DISTINCT "TORDENIA_PLLI"."BaseEntry", "TORDENIA_PLLI"."BaseLine", "TORDENIA_PLLI"."DocEntry"
  FROM "TORDENIA_PLLI" JOIN "OITM" ON "OITM"."ItemCode" = "TORDENIA_PLLI"."ItemCode"
 WHERE "OITM"."TreeType" <> 'N' AND "TORDENIA_PLLI"."PickedQuantity" < "TORDENIA_PLLI"."Quantity"
