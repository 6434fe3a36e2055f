-- The tables and lookup rows that the bonus import reads and writes.
CREATE TABLE "SmrBonusType" ("Id" uuid PRIMARY KEY, "Code" text NOT NULL);
CREATE TABLE "SmrBrand" ("Id" uuid PRIMARY KEY, "Code" text NOT NULL);
CREATE TABLE "SmrBonusMovementOperation" ("Id" uuid PRIMARY KEY, "Name" text NOT NULL);
CREATE TABLE "SysSmrBonusMovementOperationLcz" ("RecordId" uuid NOT NULL, "Name" text NOT NULL);
CREATE TABLE "Contact" ("Id" uuid PRIMARY KEY, "BrandId" uuid, "MobilePhone" text, "Email" text);
CREATE TABLE "SmrBonusMovement" (
    "Id" uuid PRIMARY KEY, "ContactId" uuid, "TypeId" uuid, "MovementOperationId" uuid,
    "StartDate" timestamp, "FinishDate" timestamp, "ExpenseDate" timestamp, "Amount" double precision);
CREATE TABLE "Reminding" (
    "Id" uuid PRIMARY KEY, "SubjectCaption" text, "Description" text, "ContactId" uuid, "AuthorId" uuid,
    "RemindTime" timestamp, "SysEntitySchemaId" uuid, "NotificationTypeId" uuid);
CREATE TABLE "ExcelImportLog" (
    "Id" uuid PRIMARY KEY DEFAULT gen_random_uuid(), "CreatedOn" timestamp NOT NULL DEFAULT now(),
    "Name" text, "MessageText" text, "StackTrace" text NOT NULL DEFAULT '');

INSERT INTO "SmrBrand" ("Id", "Code") VALUES ('fa2e8409-c20e-464b-a034-16024a39a3d7', 'default');
INSERT INTO "SmrBonusMovementOperation" ("Id", "Name") VALUES
    ('3fd051ee-101b-4b01-834c-517999bab26d', 'Accrual'),
    ('62463564-5f9d-4b6c-800a-3d9ded9ec60d', 'Expense');
INSERT INTO "SysSmrBonusMovementOperationLcz" ("RecordId", "Name") VALUES
    ('3fd051ee-101b-4b01-834c-517999bab26d', 'Начисление'),
    ('62463564-5f9d-4b6c-800a-3d9ded9ec60d', 'Списание');
