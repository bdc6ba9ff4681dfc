CREATE TABLE Account (AccountKey INTEGER PRIMARY KEY, Number TEXT NOT NULL);
-- The transactions of deposit charges and adjustments: the key of the other kind is 0, and
-- unapplied credit is negative.
CREATE TABLE DepositTransaction (
    DepositTransactionKey INTEGER PRIMARY KEY,
    AccountKey INTEGER NOT NULL REFERENCES Account,
    DepositChargeKey INTEGER NOT NULL DEFAULT 0,
    DepositAdjustmentKey INTEGER NOT NULL DEFAULT 0,
    BillingFamily INTEGER NOT NULL,
    LineItemSetup TEXT NOT NULL,
    TransactionAmount REAL NOT NULL);
CREATE TABLE BillType (BillTypeKey INTEGER PRIMARY KEY, BillType TEXT NOT NULL, Status TEXT NOT NULL DEFAULT 'ACTIVE');
CREATE TABLE Cycle (Code TEXT PRIMARY KEY);
CREATE TABLE Area (Code TEXT PRIMARY KEY);
CREATE TABLE Class (Code TEXT PRIMARY KEY);
CREATE TABLE AccountGroup (Code TEXT PRIMARY KEY);
CREATE TABLE SubGroup (Code TEXT PRIMARY KEY);
