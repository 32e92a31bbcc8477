-- MeasCon.db: the SQLite database of the health-care tests, reference cases, limits, meters and activity log.
-- One table per entity set of HealthCareDataModel (HealthCareTests.ssdl). The tables the program itself creates or
-- rebuilds on upgrade (frmmain) are written here as that code writes them; ChartLimit keeps Meter last, the column order
-- of the upgrade's ChartLimit INSERT. Users is left to the first start's upgrade, which creates it with its ADMIN row.
-- Build: sqlite3 MeasCon.db < MeasCon.sql

CREATE TABLE Activity(ID integer NOT NULL PRIMARY KEY, User NVARCHAR(50), Data Text(2147483647), Date  DATETIME NOT NULL, Meter NVARCHAR(50));
CREATE TABLE ChartLimit(ChartName VARCHAR(50), Minimum float, Maximum float, Origin float, Meter VARCHAR(50), PRIMARY KEY(ChartName, Meter));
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

-- Seed rows: only the rows that no code writes. The first start's upgrade (frmmain UpdateDataBase) adds the rest: the
-- meter types, path layouts and value-name map, health-care tests 21 and 22 with their limits and factors, and the
-- Turbulence/Performance adjustments. Health-care tests 1..20 (display names as the upgrade writes them); the default
-- test limits 30 (one limit a test: the test's defaults, offsets from its default value where it is calculated); the wet
-- '(default)' reference case 1 with its reference set 1 and limit factors; calibration type 'Wet'; the '(default)' chart
-- scales (ChartLimit) of the health-care result charts (HealthCare_Results.GetChartLimits), plain placeholders around the limits.
INSERT INTO ReferenceCalibrationType VALUES ('Wet');
INSERT INTO HealthCareTests VALUES (1, 'VOS_Test', 1, 0.0, 0, 1, 1, 0.3, -0.3, 0.2, -0.2, 'Velocity of Sound check');
INSERT INTO HealthCareTests VALUES (2, 'Performance_Test', 1, 1.0, 0, 1, 0, 1.0, 0.2, 1.0, 0.5, 'Path Performance');
INSERT INTO HealthCareTests VALUES (3, 'VOSRatio_Test', 1, 1.0, 1, 1, 0, 0.002, -0.002, 0.001, -0.001, 'VoS Ratio''s');
INSERT INTO HealthCareTests VALUES (4, 'ProfileFactor_Axial_HalfSquare_Test', 1, 1.0, 1, 0, 0, 0.05, -0.05, 0.03, -0.03, 'Profile factor Axial/HalfSquare');
INSERT INTO HealthCareTests VALUES (5, 'ProfileFactor_Axial_Swirl_Test', 1, 1.0, 1, 0, 0, 0.05, -0.05, 0.03, -0.03, 'Profile factor Axial/Swirl');
INSERT INTO HealthCareTests VALUES (6, 'ProfileFactor_Swirl_HalfSquare_Test', 1, 1.0, 1, 0, 0, 0.05, -0.05, 0.03, -0.03, 'Profile factor Swirl/HalfSquare');
INSERT INTO HealthCareTests VALUES (7, 'Asymmetry_Test', 1, 1.0, 1, 0, 0, 0.03, -0.03, 0.02, -0.02, 'Asymmetry');
INSERT INTO HealthCareTests VALUES (8, 'SwirlAngle_Test', 1, 0.0, 0, 0, 0, 5.0, -5.0, 3.0, -3.0, 'Swirl angle');
INSERT INTO HealthCareTests VALUES (9, 'VelocityPathRatio_Axial_Test', 1, 0.995, 1, 0, 1, 0.02, -0.02, 0.01, -0.01, 'Axial Velocity path ratio''s');
INSERT INTO HealthCareTests VALUES (10, 'VelocityPathRatio_Swirl_Test', 1, 0.995, 1, 0, 1, 0.02, -0.02, 0.01, -0.01, 'Swirl Velocity path ratio''s');
INSERT INTO HealthCareTests VALUES (11, 'VelocityPathRatio_HalfSquare_Test', 1, 0.995, 1, 0, 1, 0.02, -0.02, 0.01, -0.01, 'HalfSquare Velocity path ratio''s');
INSERT INTO HealthCareTests VALUES (12, 'AGCElevated_Level_Test', 1, 0.0, 0, 1, 0, 80.0, 0.0, 70.0, 0.0, 'Elevated AGC Level');
INSERT INTO HealthCareTests VALUES (13, 'AGCLevel_AxialComparison_Test', 1, 0.0, 0, 0, NULL, 2.0, 0.5, 1.5, 0.66, 'Axial Path AGC Level Comparison');
INSERT INTO HealthCareTests VALUES (14, 'AGCLevel_SwirlComparison_Test', 1, 0.0, 0, 0, NULL, 2.0, 0.5, 1.5, 0.66, 'Swirl Path AGC Level Comparison');
INSERT INTO HealthCareTests VALUES (15, 'AGCLevel_HalfSquareComparison_Test', 1, 0.0, 0, 0, NULL, 2.0, 0.5, 1.5, 0.66, 'HalfSquare Path AGC Level Comparison');
INSERT INTO HealthCareTests VALUES (16, 'ProfileFactor_Swirl_Axial_Test', 1, 1.0, 1, 0, 0, 0.05, -0.05, 0.03, -0.03, 'Profile factor Swirl/Axial');
INSERT INTO HealthCareTests VALUES (17, 'SNR_Test', 1, 0.0, 0, 1, 0, 100.0, 10.0, 100.0, 20.0, 'SNR');
INSERT INTO HealthCareTests VALUES (18, 'PeakSkipTransitTime_Test', 1, 0.0, 0, 1, 0, 1.0, -1.0, 0.5, -0.5, 'Peak skip / Transit time');
INSERT INTO HealthCareTests VALUES (19, 'Turbulence_Test', 1, 0.0, 0, 1, 1, 2.0, -2.0, 1.0, -1.0, 'Turbulence');
INSERT INTO HealthCareTests VALUES (20, 'AGCRatioAvsB_Test', 1, 1.0, 0, 1, 0, 1.5, 0.66, 1.3, 0.77, 'AGC level A vs. B Mismatch');
INSERT INTO TestLimits VALUES (30, 'System', '2015-01-01 00:00:00', '(default)');
INSERT INTO TestLimit VALUES (30, 'VOS_Test', 0.3, 0.2, -0.2, -0.3, 5.0, NULL);
INSERT INTO TestLimit VALUES (30, 'Performance_Test', 1.0, 1.0, 0.5, 0.2, 5.0, NULL);
INSERT INTO TestLimit VALUES (30, 'VOSRatio_Test', 1.002, 1.001, 0.999, 0.998, 5.0, NULL);
INSERT INTO TestLimit VALUES (30, 'ProfileFactor_Axial_HalfSquare_Test', 1.05, 1.03, 0.97, 0.95, 5.0, NULL);
INSERT INTO TestLimit VALUES (30, 'ProfileFactor_Axial_Swirl_Test', 1.05, 1.03, 0.97, 0.95, 5.0, NULL);
INSERT INTO TestLimit VALUES (30, 'ProfileFactor_Swirl_HalfSquare_Test', 1.05, 1.03, 0.97, 0.95, 5.0, NULL);
INSERT INTO TestLimit VALUES (30, 'Asymmetry_Test', 1.03, 1.02, 0.98, 0.97, 5.0, NULL);
INSERT INTO TestLimit VALUES (30, 'SwirlAngle_Test', 5.0, 3.0, -3.0, -5.0, 5.0, NULL);
INSERT INTO TestLimit VALUES (30, 'VelocityPathRatio_Axial_Test', 1.015, 1.005, 0.985, 0.975, 5.0, NULL);
INSERT INTO TestLimit VALUES (30, 'VelocityPathRatio_Swirl_Test', 1.015, 1.005, 0.985, 0.975, 5.0, NULL);
INSERT INTO TestLimit VALUES (30, 'VelocityPathRatio_HalfSquare_Test', 1.015, 1.005, 0.985, 0.975, 5.0, NULL);
INSERT INTO TestLimit VALUES (30, 'AGCElevated_Level_Test', 80.0, 70.0, 0.0, 0.0, 5.0, NULL);
INSERT INTO TestLimit VALUES (30, 'AGCLevel_AxialComparison_Test', 2.0, 1.5, 0.66, 0.5, 5.0, NULL);
INSERT INTO TestLimit VALUES (30, 'AGCLevel_SwirlComparison_Test', 2.0, 1.5, 0.66, 0.5, 5.0, NULL);
INSERT INTO TestLimit VALUES (30, 'AGCLevel_HalfSquareComparison_Test', 2.0, 1.5, 0.66, 0.5, 5.0, NULL);
INSERT INTO TestLimit VALUES (30, 'ProfileFactor_Swirl_Axial_Test', 1.05, 1.03, 0.97, 0.95, 5.0, NULL);
INSERT INTO TestLimit VALUES (30, 'SNR_Test', 100.0, 100.0, 20.0, 10.0, 5.0, NULL);
INSERT INTO TestLimit VALUES (30, 'PeakSkipTransitTime_Test', 1.0, 0.5, -0.5, -1.0, 5.0, NULL);
INSERT INTO TestLimit VALUES (30, 'Turbulence_Test', 2.0, 1.0, -1.0, -2.0, 5.0, NULL);
INSERT INTO TestLimit VALUES (30, 'AGCRatioAvsB_Test', 1.5, 1.3, 0.77, 0.66, 5.0, NULL);
INSERT INTO ReferenceCase VALUES (1, 'Wet', '(default)', NULL, '(default)', 1, 0.0, 'System', '2015-01-01 00:00:00', 1);
INSERT INTO ReferenceSet VALUES (1, 1, 0.0, NULL, NULL, 30, 0.0);
INSERT INTO ReferenceSetLimitFactors VALUES (1, 1, 'VOS_Test', 0.3, -0.3, 0.2, -0.2, 0.0, 0);
INSERT INTO ReferenceSetLimitFactors VALUES (2, 1, 'Performance_Test', 1.0, 0.2, 1.0, 0.5, 1.0, 0);
INSERT INTO ReferenceSetLimitFactors VALUES (3, 1, 'VOSRatio_Test', 0.002, -0.002, 0.001, -0.001, 1.0, 1);
INSERT INTO ReferenceSetLimitFactors VALUES (4, 1, 'ProfileFactor_Axial_HalfSquare_Test', 0.05, -0.05, 0.03, -0.03, 1.0, 1);
INSERT INTO ReferenceSetLimitFactors VALUES (5, 1, 'ProfileFactor_Axial_Swirl_Test', 0.05, -0.05, 0.03, -0.03, 1.0, 1);
INSERT INTO ReferenceSetLimitFactors VALUES (6, 1, 'ProfileFactor_Swirl_HalfSquare_Test', 0.05, -0.05, 0.03, -0.03, 1.0, 1);
INSERT INTO ReferenceSetLimitFactors VALUES (7, 1, 'Asymmetry_Test', 0.03, -0.03, 0.02, -0.02, 1.0, 1);
INSERT INTO ReferenceSetLimitFactors VALUES (8, 1, 'SwirlAngle_Test', 5.0, -5.0, 3.0, -3.0, 0.0, 0);
INSERT INTO ReferenceSetLimitFactors VALUES (9, 1, 'VelocityPathRatio_Axial_Test', 0.02, -0.02, 0.01, -0.01, 0.995, 1);
INSERT INTO ReferenceSetLimitFactors VALUES (10, 1, 'VelocityPathRatio_Swirl_Test', 0.02, -0.02, 0.01, -0.01, 0.995, 1);
INSERT INTO ReferenceSetLimitFactors VALUES (11, 1, 'VelocityPathRatio_HalfSquare_Test', 0.02, -0.02, 0.01, -0.01, 0.995, 1);
INSERT INTO ReferenceSetLimitFactors VALUES (12, 1, 'AGCElevated_Level_Test', 80.0, 0.0, 70.0, 0.0, 0.0, 0);
INSERT INTO ReferenceSetLimitFactors VALUES (13, 1, 'AGCLevel_AxialComparison_Test', 2.0, 0.5, 1.5, 0.66, 0.0, 0);
INSERT INTO ReferenceSetLimitFactors VALUES (14, 1, 'AGCLevel_SwirlComparison_Test', 2.0, 0.5, 1.5, 0.66, 0.0, 0);
INSERT INTO ReferenceSetLimitFactors VALUES (15, 1, 'AGCLevel_HalfSquareComparison_Test', 2.0, 0.5, 1.5, 0.66, 0.0, 0);
INSERT INTO ReferenceSetLimitFactors VALUES (16, 1, 'ProfileFactor_Swirl_Axial_Test', 0.05, -0.05, 0.03, -0.03, 1.0, 1);
INSERT INTO ReferenceSetLimitFactors VALUES (17, 1, 'SNR_Test', 100.0, 10.0, 100.0, 20.0, 0.0, 0);
INSERT INTO ReferenceSetLimitFactors VALUES (18, 1, 'PeakSkipTransitTime_Test', 1.0, -1.0, 0.5, -0.5, 0.0, 0);
INSERT INTO ReferenceSetLimitFactors VALUES (19, 1, 'Turbulence_Test', 2.0, -2.0, 1.0, -1.0, 0.0, 0);
INSERT INTO ReferenceSetLimitFactors VALUES (20, 1, 'AGCRatioAvsB_Test', 1.5, 0.66, 1.3, 0.77, 1.0, 0);
INSERT INTO ChartLimit VALUES ('VOS_Test', -0.5, 0.5, 0.0, '(default)');
INSERT INTO ChartLimit VALUES ('Performance_Test', 0.0, 1.1, 0.0, '(default)');
INSERT INTO ChartLimit VALUES ('VOSRatio_Test', 0.995, 1.005, 1.0, '(default)');
INSERT INTO ChartLimit VALUES ('VelocityPathRatio_Test', 0.95, 1.05, 1.0, '(default)');
INSERT INTO ChartLimit VALUES ('ProfileFactor_Axial_Swirl_Test', 0.9, 1.1, 1.0, '(default)');
INSERT INTO ChartLimit VALUES ('ProfileFactor_Swirl_Axial_Test', 0.9, 1.1, 1.0, '(default)');
INSERT INTO ChartLimit VALUES ('ProfileFactor_Axial_HalfSquare_Test', 0.9, 1.1, 1.0, '(default)');
INSERT INTO ChartLimit VALUES ('ProfileFactor_Swirl_HalfSquare_Test', 0.9, 1.1, 1.0, '(default)');
INSERT INTO ChartLimit VALUES ('SwirlAngle_Test', -10.0, 10.0, 0.0, '(default)');
INSERT INTO ChartLimit VALUES ('Asymmetry_Test', 0.95, 1.05, 1.0, '(default)');
INSERT INTO ChartLimit VALUES ('AGCLevel_AxialComparison_Test', 0.0, 2.5, 1.0, '(default)');
INSERT INTO ChartLimit VALUES ('AGCLevel_SwirlComparison_Test', 0.0, 2.5, 1.0, '(default)');
INSERT INTO ChartLimit VALUES ('AGCLevel_HalfSquareComparison_Test', 0.0, 2.5, 1.0, '(default)');
INSERT INTO ChartLimit VALUES ('AGCElevated_Level_Test', 0.0, 100.0, 0.0, '(default)');
INSERT INTO ChartLimit VALUES ('SNR_Test', 0.0, 110.0, 0.0, '(default)');
INSERT INTO ChartLimit VALUES ('AGCRatioAvsB_Test', 0.0, 2.0, 1.0, '(default)');
INSERT INTO ChartLimit VALUES ('PeakSkipTransitTime_Test', -1.5, 1.5, 0.0, '(default)');
INSERT INTO ChartLimit VALUES ('Turbulence_Test', 0.0, 4.0, 0.0, '(default)');
