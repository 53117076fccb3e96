-- Database schema of the telematics data manager (MariaDB/MySQL).
-- The server must run with lower_case_table_names=1: the given SQL mixes table-name case.
-- Load: mysql --default-character-set=utf8mb4 DBNAME < schema.sql

SET NAMES utf8mb4;

-- ===== Kernel (006): messages, sources, A1 configuration tables =====

-- Trackers; InternalMobitelConfig_ID names the ID group of their InternalMobitelConfig rows.
CREATE TABLE Mobitels (
  Mobitel_ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  InternalMobitelConfig_ID INT NOT NULL
) ENGINE=InnoDB;

-- Identification of the trackers: the row with the highest InternalMobitelConfig_ID of an ID is
-- the current one (an IdConfig answer adds a new one).
CREATE TABLE InternalMobitelConfig (
  InternalMobitelConfig_ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ID INT NOT NULL,
  Name VARCHAR(255) NOT NULL DEFAULT '',
  Descr VARCHAR(255) NOT NULL DEFAULT '',
  Message_ID INT NOT NULL DEFAULT 0,
  devIdShort VARCHAR(4) NULL,
  devIdLong VARCHAR(16) NULL,
  moduleIdGps VARCHAR(4) NULL,
  moduleIdGsm VARCHAR(4) NULL,
  moduleIdRf VARCHAR(4) NULL,
  moduleIdSs VARCHAR(4) NULL,
  verProtocolLong VARCHAR(16) NULL,
  verProtocolShort VARCHAR(4) NULL
) ENGINE=InnoDB;

-- A1 frames as hex text: the answers received and the commands sent.
CREATE TABLE Sources (
  Source_ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  SourceText TEXT NOT NULL,
  SourceError VARCHAR(255) NOT NULL
) ENGINE=InnoDB;

-- A1 messages. Direction 1: a command queued for the tracker (new while isNew = 1, its payload
-- row in a Config*/Zones/DataGpsQuery table with this Message_ID); Direction 0: an answer from it.
CREATE TABLE Messages (
  Message_ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Mobitel_ID INT NOT NULL,
  Command_ID INT NOT NULL,
  MessageCounter INT NOT NULL DEFAULT 0,
  Time INT NOT NULL DEFAULT 0,
  Source_ID INT NOT NULL DEFAULT 0,
  Address VARCHAR(255) NOT NULL DEFAULT '',
  Direction TINYINT NOT NULL DEFAULT 0,
  isNew TINYINT NOT NULL DEFAULT 1,
  isSend TINYINT NOT NULL DEFAULT 0,
  isDelivered TINYINT NOT NULL DEFAULT 0,
  isErrorCfg TINYINT NOT NULL DEFAULT 0,
  isErrorDelivered TINYINT NOT NULL DEFAULT 0,
  AdvCounter INT NULL
) ENGINE=InnoDB;

-- Current configuration set ids of each tracker (the ID column of the Config* tables).
CREATE TABLE ConfigMain (
  ConfigMain_ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Mobitel_ID INT NOT NULL,
  ConfigSms_ID INT NULL,
  ConfigTel_ID INT NULL,
  ConfigEvent_ID INT NULL,
  ConfigUnique_ID INT NULL,
  ConfigGprsBase_ID INT NULL,
  ConfigGprsEmail_ID INT NULL,
  ConfigGprsInit_ID INT NULL
) ENGINE=InnoDB;

CREATE TABLE ConfigSms (
  ConfigSms_ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ID INT NOT NULL DEFAULT -1,
  Name VARCHAR(255) NOT NULL DEFAULT '',
  Descr VARCHAR(255) NOT NULL DEFAULT '',
  Message_ID INT NOT NULL,
  DsptEmailSMS VARCHAR(50) NOT NULL DEFAULT '',
  DsptEmailGprs VARCHAR(50) NOT NULL DEFAULT '',
  SmsCentre VARCHAR(50) NOT NULL DEFAULT '',
  SmsDspt VARCHAR(50) NOT NULL DEFAULT '',
  SmsEmailGate VARCHAR(50) NOT NULL DEFAULT ''
) ENGINE=InnoDB;

CREATE TABLE Telnumbers (
  TelNumber_ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  TelNumber VARCHAR(50) NOT NULL,
  Name VARCHAR(50) NOT NULL DEFAULT ''
) ENGINE=InnoDB;

-- Phone numbers as Telnumbers ids (-1: none).
CREATE TABLE ConfigTel (
  ConfigTel_ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ID INT NOT NULL DEFAULT -1,
  Name VARCHAR(255) NOT NULL DEFAULT '',
  Descr VARCHAR(255) NOT NULL DEFAULT '',
  Message_ID INT NOT NULL,
  telSOS INT NOT NULL DEFAULT -1,
  telDspt INT NOT NULL DEFAULT -1,
  telAccept1 INT NOT NULL DEFAULT -1,
  telAccept2 INT NOT NULL DEFAULT -1,
  telAccept3 INT NOT NULL DEFAULT -1
) ENGINE=InnoDB;

CREATE TABLE ConfigEvent (
  ConfigEvent_ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ID INT NOT NULL DEFAULT -1,
  Name VARCHAR(255) NOT NULL DEFAULT '',
  Descr VARCHAR(255) NOT NULL DEFAULT '',
  Message_ID INT NOT NULL,
  tmr1Log SMALLINT UNSIGNED NULL, tmr2Send SMALLINT UNSIGNED NULL, tmr3Zone SMALLINT UNSIGNED NULL,
  dist1Log SMALLINT UNSIGNED NULL, dist2Send SMALLINT UNSIGNED NULL, dist3Zone SMALLINT UNSIGNED NULL,
  gprsEmail SMALLINT UNSIGNED NULL, gprsFtp SMALLINT UNSIGNED NULL, gprsSocket SMALLINT UNSIGNED NULL,
  maskEvent1 SMALLINT UNSIGNED NULL, maskEvent2 SMALLINT UNSIGNED NULL, maskEvent3 SMALLINT UNSIGNED NULL,
  maskEvent4 SMALLINT UNSIGNED NULL, maskEvent5 SMALLINT UNSIGNED NULL, maskEvent6 SMALLINT UNSIGNED NULL,
  maskEvent7 SMALLINT UNSIGNED NULL, maskEvent8 SMALLINT UNSIGNED NULL, maskEvent9 SMALLINT UNSIGNED NULL,
  maskEvent10 SMALLINT UNSIGNED NULL, maskEvent11 SMALLINT UNSIGNED NULL, maskEvent12 SMALLINT UNSIGNED NULL,
  maskEvent13 SMALLINT UNSIGNED NULL, maskEvent14 SMALLINT UNSIGNED NULL, maskEvent15 SMALLINT UNSIGNED NULL,
  maskEvent16 SMALLINT UNSIGNED NULL, maskEvent17 SMALLINT UNSIGNED NULL, maskEvent18 SMALLINT UNSIGNED NULL,
  maskEvent19 SMALLINT UNSIGNED NULL, maskEvent20 SMALLINT UNSIGNED NULL, maskEvent21 SMALLINT UNSIGNED NULL,
  maskEvent22 SMALLINT UNSIGNED NULL, maskEvent23 SMALLINT UNSIGNED NULL, maskEvent24 SMALLINT UNSIGNED NULL,
  maskEvent25 SMALLINT UNSIGNED NULL, maskEvent26 SMALLINT UNSIGNED NULL, maskEvent27 SMALLINT UNSIGNED NULL,
  maskEvent28 SMALLINT UNSIGNED NULL, maskEvent29 SMALLINT UNSIGNED NULL, maskEvent30 SMALLINT UNSIGNED NULL,
  maskEvent31 SMALLINT UNSIGNED NULL,
  deltaTimeZone SMALLINT NULL,
  maskSensor VARCHAR(50) NULL
) ENGINE=InnoDB;

CREATE TABLE ConfigUnique (
  ConfigUnique_ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ID INT NOT NULL DEFAULT -1,
  Name VARCHAR(255) NOT NULL DEFAULT '',
  Descr VARCHAR(255) NOT NULL DEFAULT '',
  Message_ID INT NOT NULL,
  dsptId VARCHAR(50) NOT NULL DEFAULT '',
  pswd VARCHAR(50) NOT NULL DEFAULT '',
  tmpPswd VARCHAR(50) NOT NULL DEFAULT ''
) ENGINE=InnoDB;

CREATE TABLE ConfigDriverMessage (
  ConfigDriverMessage_ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Message_ID INT NOT NULL,
  DriverMessage VARCHAR(255) NULL
) ENGINE=InnoDB;

-- Control zones of a zone message and their points.
CREATE TABLE Zones (
  Zone_ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Message_ID INT NOT NULL,
  In_flag TINYINT UNSIGNED NOT NULL DEFAULT 0,
  Out_flag TINYINT UNSIGNED NOT NULL DEFAULT 0,
  In_flag2 TINYINT UNSIGNED NOT NULL DEFAULT 0,
  Out_flag2 TINYINT UNSIGNED NOT NULL DEFAULT 0
) ENGINE=InnoDB;

CREATE TABLE ZonePoints (
  ZonePoint_ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Zone_ID INT NOT NULL,
  Latitude INT NOT NULL,
  Longitude INT NOT NULL
) ENGINE=InnoDB;

CREATE TABLE ConfigGprsBase (
  ConfigGprsBase_ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ID INT NOT NULL DEFAULT -1,
  Name VARCHAR(255) NOT NULL DEFAULT '',
  Descr VARCHAR(255) NOT NULL DEFAULT '',
  Message_ID INT NOT NULL,
  Mode SMALLINT UNSIGNED NOT NULL DEFAULT 0,
  Apnserv VARCHAR(50) NOT NULL DEFAULT '',
  Apnun VARCHAR(50) NOT NULL DEFAULT '',
  Apnpw VARCHAR(50) NOT NULL DEFAULT '',
  Dnsserv1 VARCHAR(50) NOT NULL DEFAULT '',
  Dialn1 VARCHAR(50) NOT NULL DEFAULT '',
  Ispun VARCHAR(50) NOT NULL DEFAULT '',
  Isppw VARCHAR(50) NOT NULL DEFAULT ''
) ENGINE=InnoDB;

CREATE TABLE ConfigGprsEmail (
  ConfigGprsEmail_ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ID INT NOT NULL DEFAULT -1,
  Name VARCHAR(255) NOT NULL DEFAULT '',
  Descr VARCHAR(255) NOT NULL DEFAULT '',
  Message_ID INT NOT NULL,
  Smtpserv VARCHAR(50) NOT NULL DEFAULT '',
  Smtpun VARCHAR(50) NOT NULL DEFAULT '',
  Smtppw VARCHAR(50) NOT NULL DEFAULT '',
  Pop3serv VARCHAR(50) NOT NULL DEFAULT '',
  Pop3un VARCHAR(50) NOT NULL DEFAULT '',
  Pop3pw VARCHAR(50) NOT NULL DEFAULT ''
) ENGINE=InnoDB;

-- GPRS provider settings.
CREATE TABLE ConfigGprsInit (
  ConfigGprsInit_ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ID INT NOT NULL DEFAULT -1,
  Name VARCHAR(255) NOT NULL DEFAULT '',
  Descr VARCHAR(255) NOT NULL DEFAULT '',
  Message_ID INT NOT NULL,
  Domain VARCHAR(50) NOT NULL DEFAULT '',
  InitString VARCHAR(255) NOT NULL DEFAULT ''
) ENGINE=InnoDB;

-- Parameters of a GPS data query (NULL: not set).
CREATE TABLE DataGpsQuery (
  DataGpsQuery_ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Message_ID INT NOT NULL,
  CheckMask INT NULL, Events INT NULL, LastRecords INT NULL, LastTimes INT NULL,
  MaxSmsNum INT NULL, WhatSend INT NULL,
  UnixTimeStart INT NULL, SpeedStart INT NULL, LatitudeStart INT NULL, LongitudeStart INT NULL,
  AltitudeStart INT NULL, DirectionStart INT NULL, NumbersStart INT NULL,
  UnixTimeEnd INT NULL, SpeedEnd INT NULL, LatitudeEnd INT NULL, LongitudeEnd INT NULL,
  AltitudeEnd INT NULL, DirectionEnd INT NULL, NumbersEnd INT NULL,
  Number1 INT NULL, Number2 INT NULL, Number3 INT NULL, Number4 INT NULL, Number5 INT NULL
) ENGINE=InnoDB;

-- ===== Data manager (007): service settings, GPS buffer, GPS data, lost ranges, procedures =====

-- Connection settings of the services; ServiceType_ID = 3 is this service
-- (A1 server host, A2 port, A3 login, A4 password).
CREATE TABLE ServiceInit (
  ServiceInit_ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ServiceType_ID INT NOT NULL,
  A1 VARCHAR(255) NULL,
  A2 INT NULL,
  A3 VARCHAR(255) NULL,
  A4 VARCHAR(255) NULL
) ENGINE=InnoDB;

-- Online GPS buffer: rows of TInsertDataInBufferDBCommand (field order of
-- DataGpsInfo64.GetAssembledRow, then the server packet id); OnTransferBuffer empties it.
CREATE TABLE DataGpsBuffer (
  Mobitel_ID INT NOT NULL,
  LogID INT NOT NULL,
  Latitude INT NOT NULL,
  Longitude INT NOT NULL,
  Direction INT NOT NULL,
  Acceleration INT NOT NULL,
  UnixTime INT NOT NULL,
  Speed INT NOT NULL,
  Valid TINYINT NOT NULL,
  Satellites INT NOT NULL,
  RssiGsm INT NOT NULL,
  Events INT NOT NULL,
  SensorsSet INT NOT NULL,
  Voltage INT NOT NULL,
  DGPS VARCHAR(64) NOT NULL,
  Sensors VARCHAR(64) NOT NULL,
  SrvPacketID BIGINT NOT NULL
) ENGINE=InnoDB;

-- Main GPS table: one row per tracker and server packet id (a packet queried again is kept once).
CREATE TABLE DataGps (
  DataGps_ID BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Mobitel_ID INT NOT NULL,
  LogID INT NOT NULL,
  Latitude INT NOT NULL,
  Longitude INT NOT NULL,
  Direction INT NOT NULL,
  Acceleration INT NOT NULL,
  UnixTime INT NOT NULL,
  Speed INT NOT NULL,
  Valid TINYINT NOT NULL,
  Satellites INT NOT NULL,
  RssiGsm INT NOT NULL,
  Events INT NOT NULL,
  SensorsSet INT NOT NULL,
  Voltage INT NOT NULL,
  DGPS VARCHAR(64) NOT NULL,
  Sensors VARCHAR(64) NOT NULL,
  SrvPacketID BIGINT NOT NULL,
  UNIQUE KEY UQ_DataGps_Mobitel_SrvPacket (Mobitel_ID, SrvPacketID)
) ENGINE=InnoDB;

-- Last stored server packet id of each tracker.
CREATE TABLE DataGpsLastPacket (
  Mobitel_ID INT NOT NULL PRIMARY KEY,
  LastPacketID BIGINT NOT NULL
) ENGINE=InnoDB;

-- Lost ranges: the tracker's server packet ids jumped from Begin_SrvPacketID to End_SrvPacketID
-- (both stored); the packets between them are queried again.
CREATE TABLE DataGpsLost (
  Mobitel_ID INT NOT NULL,
  Begin_SrvPacketID BIGINT NOT NULL,
  End_SrvPacketID BIGINT NOT NULL,
  PRIMARY KEY (Mobitel_ID, Begin_SrvPacketID)
) ENGINE=InnoDB;

DELIMITER //

-- Registered trackers (current InternalMobitelConfig row of each Mobitels row) with their
-- last stored server packet id (0 if none).
CREATE PROCEDURE OnListMobitelConfig()
BEGIN
  SELECT c.devIdShort AS DevIdShort, m.Mobitel_ID AS MobitelID,
         COALESCE(l.LastPacketID, 0) AS LastPacketID
  FROM Mobitels m
    JOIN InternalMobitelConfig c ON c.ID = m.InternalMobitelConfig_ID
    LEFT JOIN DataGpsLastPacket l ON l.Mobitel_ID = m.Mobitel_ID
  WHERE c.InternalMobitelConfig_ID = (SELECT MAX(c2.InternalMobitelConfig_ID)
                                      FROM InternalMobitelConfig c2 WHERE c2.ID = c.ID)
    AND c.devIdShort IS NOT NULL;
END //

-- Moves the buffer into DataGps: records a lost range wherever a tracker's new server packet
-- ids (those above its last stored id) skip, keeps the highest id as the tracker's last packet
-- id, then empties the buffer.
CREATE PROCEDURE OnTransferBuffer()
BEGIN
  INSERT IGNORE INTO DataGpsLost (Mobitel_ID, Begin_SrvPacketID, End_SrvPacketID)
  SELECT t.Mobitel_ID, t.PrevID, t.SrvPacketID
  FROM (SELECT b.Mobitel_ID, b.SrvPacketID,
               COALESCE(LAG(b.SrvPacketID) OVER (PARTITION BY b.Mobitel_ID ORDER BY b.SrvPacketID),
                        l.LastPacketID, 0) AS PrevID
        FROM DataGpsBuffer b LEFT JOIN DataGpsLastPacket l ON l.Mobitel_ID = b.Mobitel_ID
        WHERE b.SrvPacketID > COALESCE(l.LastPacketID, 0)) t
  WHERE t.PrevID > 0 AND t.SrvPacketID > t.PrevID + 1;

  INSERT INTO DataGpsLastPacket (Mobitel_ID, LastPacketID)
  SELECT b.Mobitel_ID, MAX(b.SrvPacketID) FROM DataGpsBuffer b GROUP BY b.Mobitel_ID
  ON DUPLICATE KEY UPDATE LastPacketID = GREATEST(DataGpsLastPacket.LastPacketID, VALUES(LastPacketID));

  INSERT IGNORE INTO DataGps (Mobitel_ID, LogID, Latitude, Longitude, Direction, Acceleration,
    UnixTime, Speed, Valid, Satellites, RssiGsm, Events, SensorsSet, Voltage, DGPS, Sensors, SrvPacketID)
  SELECT Mobitel_ID, LogID, Latitude, Longitude, Direction, Acceleration,
    UnixTime, Speed, Valid, Satellites, RssiGsm, Events, SensorsSet, Voltage, DGPS, Sensors, SrvPacketID
  FROM DataGpsBuffer;

  DELETE FROM DataGpsBuffer;
END //

DELIMITER ;
