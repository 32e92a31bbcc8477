-- The sample meter's fiscal archive database, SampleMeter/SDCard/Current/AFB/ArchiveFiscal/UserData/I01/database_fiscal_V01.db,
-- which frmArchives downloads from meters before 2.9 and reads: the archive groups (agt), their data objects (dot) with the
-- unit of each (ldt.fixed, leaftype 2) and one value table per group (agt.vtname): entry id, timestamp (seconds since 1970
-- in the upper 32 bits, the time zone in the lower 32), then a value and its own timestamp for each data object.
-- Made with: python3 -c "import sqlite3,sys; c=sqlite3.connect(sys.argv[2]); c.executescript(open(sys.argv[1]).read())" SampleMeterFiscal.sql database_fiscal_V01.db
PRAGMA page_size = 1024;
CREATE TABLE agt (id INTEGER PRIMARY KEY, version INTEGER, localname TEXT, agname TEXT, vtname TEXT);
CREATE TABLE dot (id INTEGER PRIMARY KEY, agtid INTEGER, dompath TEXT, doname TEXT, dotype TEXT, localname TEXT, dompathimport TEXT);
CREATE TABLE ldt (dotid INTEGER, leaftype INTEGER, fixed TEXT);
CREATE TABLE vt_hourly (id INTEGER PRIMARY KEY, timestamp INTEGER, FwdVolume REAL, FwdVolume_ts INTEGER, RevVolume REAL, RevVolume_ts INTEGER);
INSERT INTO agt VALUES (1, 1, 'Hourly', 'FiscalHourly', 'vt_hourly');
INSERT INTO dot VALUES (1, 1, 'MeasAppl/Results/Totalizers/FwdVolume', 'FwdVolume', '4', 'FwdVolume', 'MeasAppl$I01$Results$Totalizers$FwdVolume$Val');
INSERT INTO dot VALUES (2, 1, 'MeasAppl/Results/Totalizers/RevVolume', 'RevVolume', '4', 'RevVolume', 'MeasAppl$I01$Results$Totalizers$RevVolume$Val');
INSERT INTO ldt VALUES (1, 2, 'm3');
INSERT INTO ldt VALUES (2, 2, 'm3');
INSERT INTO vt_hourly VALUES (1, 7590176156653977600, 122701.8, 7590176156653977600, 0, 7590176156653977600);
INSERT INTO vt_hourly VALUES (2, 7590191618536243200, 123850.9, 7590191618536243200, 0, 7590191618536243200);
INSERT INTO vt_hourly VALUES (3, 7590207080418508800, 125000.0, 7590207080418508800, 0, 7590207080418508800);
