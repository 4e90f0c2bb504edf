-- Demo data that needs the add-on's own user fields, loaded after the setup tool has run: the
-- transporter codes of the carriers.
UPDATE "OCRD" SET "U_TORDENIA_RB_TRCD" = 'DHL' WHERE "CardCode" = 'V10000';
UPDATE "OCRD" SET "U_TORDENIA_RB_TRCD" = 'DSV' WHERE "CardCode" = 'V20000';
