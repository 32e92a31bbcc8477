-- MeasCon.db: the SQLite database of the health-care tests, reference cases, limits, meters and activity log.
-- One table per entity set of HealthCareDataModel (HealthCareTests.ssdl). The tables the program itself creates or
-- rebuilds on upgrade (frmmain) are written here as that code writes them. Build: sqlite3 MeasCon.db < MeasCon.sql

CREATE TABLE Activity(ID integer NOT NULL PRIMARY KEY, User NVARCHAR(50), Data Text(2147483647), Date  DATETIME NOT NULL, Meter NVARCHAR(50));
CREATE TABLE ChartLimit(ChartName VARCHAR(50),Meter VARCHAR(50), Minimum float, Maximum float, Origin float, PRIMARY KEY(ChartName, Meter));
CREATE TABLE ConfigurationReportInfo(MeterName NVARCHAR(50) NOT NULL, MeterType NVARCHAR(50) NOT NULL, MeterIPAddress NVARCHAR(50) NOT NULL, MeterSerialNumber NVARCHAR(50) NOT NULL, CustomerID NVARCHAR(50) NOT NULL, RunDate DATETIME NOT NULL, EngineerName NVARCHAR(50) NOT NULL);
CREATE TABLE GasComponent(TestRun_ID integer NOT NULL, SequenceNumber integer NOT NULL, Name nvarchar(50) NOT NULL, Acronym nvarchar(50) NOT NULL, MolPercent float NOT NULL, PRIMARY KEY(TestRun_ID, SequenceNumber));
CREATE TABLE HealthCareTests(ID integer NOT NULL, TestName nvarchar(50) NOT NULL, IsReferenceTest tinyint, DefaultValue float NOT NULL, IsCalculated tinyint, IsPathSpecific tinyint, IsPercentage tinyint, DefaultAlarmHigh float, DefaultAlarmLow float, DefaultWarnHigh float, DefaultWarnLow float, DisplayName nvarchar(50), PRIMARY KEY(ID));
CREATE TABLE MeterTypes(MeterType integer NOT NULL, Label nvarchar(50) NOT NULL, PRIMARY KEY(MeterType));
CREATE TABLE Meters(MeterName nvarchar(50) NOT NULL, MeterType integer NOT NULL, IPAddress nvarchar(50) NOT NULL, IsSimulated integer NOT NULL, SerialNumber nvarchar(50), CustomerID nvarchar(50), PRIMARY KEY(MeterName));
CREATE TABLE PathConfiguration(MeterType nvarchar(50) NOT NULL, PathNumber integer NOT NULL, Label nvarchar(50) NOT NULL, PathType nvarchar(50) NOT NULL, Direction nvarchar(50) NOT NULL, PRIMARY KEY(MeterType, PathNumber));
CREATE TABLE ProcessConditions(TestRun_ID integer NOT NULL, Pressure float NOT NULL, Temerature float NOT NULL, BasePressure float NOT NULL, BaseTemperature float NOT NULL, VOS float NOT NULL, VOSUnit nvarchar(50) NOT NULL, LineCompressability float NOT NULL, LineDensity float NOT NULL, LineDensityUnit nvarchar(50) NOT NULL, PressureUnit nvarchar(50) NOT NULL, TemperatureUnit nvarchar(50) NOT NULL, PRIMARY KEY(TestRun_ID));
CREATE TABLE ReferenceCalibrationType(Name nvarchar(50) NOT NULL, PRIMARY KEY(Name));
CREATE TABLE ReferenceCase(ID integer NOT NULL, CaseType nvarchar(50) NOT NULL, Name nvarchar(50) NOT NULL, Notes nvarchar(50), Meter nvarchar(50), Active bit, MinVOG float, Engineer nvarchar(50), CreateDate datetime, SubMeterActive integer NOT NULL, PRIMARY KEY(ID));
CREATE TABLE ReferenceSet(ID integer NOT NULL, ReferenceCase_ID integer NOT NULL, VOG float NOT NULL, TestRun_ID integer, TestRun_RunDate datetime, TestLimits_ID integer, VOGStdDev float, PRIMARY KEY(ID));
CREATE TABLE ReferenceSetLimitFactors(ID integer,ReferenceSet_ID integer, TestName VARCHAR(50), AlarmHigh float, AlarmLow float, WarnHigh float, WarnLow float, DefaultValue float, IsCalculated bit, PRIMARY KEY(ID));
CREATE TABLE TestConfigurationValue(TestRun_ID integer,Name VARCHAR(128), Value VARCHAR(50), Unit CHAR(10), Label VARCHAR(50), PRIMARY KEY(TestRun_ID, NAME));
CREATE TABLE TestConfigurationValueNameMap(TestConfigurationValue_Name nvarchar(50) NOT NULL, Display_Name nvarchar(50) NOT NULL, GroupName nvarchar(50), Sequence integer, PRIMARY KEY(TestConfigurationValue_Name, Display_Name));
CREATE TABLE TestLimit(TestLimits_ID integer NOT NULL, TestName nvarchar(50) NOT NULL, AlarmHigh float, WarnHigh float, WarnLow float, AlarmLow float, VOG float NOT NULL, Path nvarchar(50), PRIMARY KEY(TestLimits_ID, TestName));
CREATE TABLE TestLimits(ID integer NOT NULL, Engineer nvarchar(50) NOT NULL, Date datetime NOT NULL, Comment nvarchar(50), PRIMARY KEY(ID));
CREATE TABLE TestParameter(TestRunID integer NOT NULL, ParameterName nvarchar(50) NOT NULL, SampleIndex integer NOT NULL, SampleValue float NOT NULL, SampleUnit nvarchar(50) NOT NULL, SampleTime datetime NOT NULL, PRIMARY KEY(TestRunID, ParameterName, SampleIndex));
CREATE TABLE TestResult(TestRun_ID integer NOT NULL, TestName nvarchar(50) NOT NULL, TestLimitName nvarchar(50), ResultLabel nvarchar(50) NOT NULL, Outcome nvarchar(50) NOT NULL, ResultSequence integer NOT NULL, Result float, ResultUnit nvarchar(50), ResultDetail nvarchar(50), PRIMARY KEY(TestRun_ID, TestName, ResultSequence));
CREATE TABLE TestResultsChart(TestRun_ID integer NOT NULL, ChartName nvarchar(50) NOT NULL, Data blob NOT NULL, ImageType nvarchar(50) NOT NULL, ImagePath nvarchar(50) NOT NULL, PRIMARY KEY(TestRun_ID, ChartName));
CREATE TABLE TestRun(ID integer NOT NULL, TestLimits_ID integer NOT NULL, MeterName nvarchar(50) NOT NULL, InstrumentType nvarchar(50) NOT NULL, RunDate datetime NOT NULL, EngineerName nvarchar(50) NOT NULL, Units nvarchar(50) NOT NULL, VOG float, SonicExplorerVersion nvarchar(50), MeterSoftwareVersion nvarchar(50), PRIMARY KEY(ID));
CREATE TABLE TestRunProcessConditions(ProcessConditions_TestRun_ID integer NOT NULL, TestRun_ID integer NOT NULL, PRIMARY KEY(ProcessConditions_TestRun_ID));
CREATE TABLE Users(User VARCHAR, Password VARCHAR, Hint VARCHAR, AccessRights VARCHAR, PRIMARY KEY(User));
