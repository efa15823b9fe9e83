-- ValmeZo database, version 5 (StaticData.RequiredDBversion), for MySQL / MariaDB.
-- Load it into an empty database:  mysql -u <user> -p <database> < ValmeZo.sql

CREATE TABLE System (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    DataBaseVersion INT NOT NULL,
    StartCount INT NOT NULL DEFAULT 1,
    AvailableProgramVersion VARCHAR(20) NULL,
    IgnoreUserLogin BOOLEAN DEFAULT FALSE
);
INSERT INTO System (ID, DataBaseVersion, StartCount, AvailableProgramVersion, IgnoreUserLogin)
VALUES (1, 5, 1, NULL, FALSE);

CREATE TABLE Roles (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    RoleName VARCHAR(50) NOT NULL
);
INSERT INTO Roles (RoleName) VALUES ('Admin'), ('SuperUser'), ('User');

CREATE TABLE Users (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    UserName VARCHAR(50) NOT NULL,
    UserPW VARCHAR(50),
    RoleName VARCHAR(50),
    UserIsActive VARCHAR(3) DEFAULT 'yes'
);
INSERT INTO Users (UserName, UserPW, RoleName, UserIsActive) VALUES ('admin', 'admin', 'Admin', 'yes');

CREATE TABLE Log (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    LogDate DATETIME,
    LogUser VARCHAR(100),
    LogTextShort TEXT,
    LogTextLong TEXT,
    LogLevelText VARCHAR(20)
);

CREATE TABLE Bands (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    Band VARCHAR(20) NOT NULL,
    BandStartFreq DOUBLE,
    BandEndFreq DOUBLE,
    BandModified DATETIME,
    BandModifiedBy VARCHAR(50),
    BandisActive BOOLEAN DEFAULT TRUE,
    BandisPreselected BOOLEAN DEFAULT FALSE
);
INSERT INTO Bands (Band, BandStartFreq, BandEndFreq, BandisActive, BandisPreselected) VALUES
    ('160m', 1.81, 2.0, TRUE, FALSE),
    ('80m', 3.5, 3.8, TRUE, FALSE),
    ('60m', 5.3515, 5.3665, TRUE, FALSE),
    ('40m', 7.0, 7.2, TRUE, FALSE),
    ('30m', 10.1, 10.15, TRUE, FALSE),
    ('20m', 14.0, 14.35, TRUE, TRUE),
    ('17m', 18.068, 18.168, TRUE, FALSE),
    ('15m', 21.0, 21.45, TRUE, FALSE),
    ('12m', 24.89, 24.99, TRUE, FALSE),
    ('10m', 28.0, 29.7, TRUE, FALSE),
    ('6m', 50.0, 52.0, TRUE, FALSE),
    ('2m', 144.0, 146.0, TRUE, FALSE),
    ('70cm', 430.0, 440.0, TRUE, FALSE);

CREATE TABLE Modes (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    Mode VARCHAR(20) NOT NULL,
    ModeIsActive BOOLEAN DEFAULT TRUE,
    ModeIsPreSelected BOOLEAN DEFAULT FALSE
);
INSERT INTO Modes (Mode, ModeIsActive, ModeIsPreSelected) VALUES
    ('SSB', TRUE, TRUE),
    ('CW', TRUE, FALSE),
    ('FM', TRUE, FALSE),
    ('AM', TRUE, FALSE),
    ('RTTY', TRUE, FALSE),
    ('PSK31', TRUE, FALSE),
    ('FT8', TRUE, FALSE),
    ('FT4', TRUE, FALSE);

CREATE TABLE DXCC (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    DXCC_Prefix VARCHAR(20) NOT NULL,
    DXCC_Entity VARCHAR(100),
    DXCC_Continent VARCHAR(10),
    DXCC_UTCdiff VARCHAR(10),
    DXCC_Width VARCHAR(20),
    DXCC_Length VARCHAR(20),
    DXCC_ITU VARCHAR(10),
    DXCC_CQ VARCHAR(10),
    DXCC_Code VARCHAR(10),
    DXCC_Created DATETIME,
    DXCC_CreatedBy VARCHAR(50),
    DXCC_Modified DATETIME,
    DXCC_ModifiedBy VARCHAR(50)
);

CREATE TABLE QSO (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    QSOCreated DATETIME,
    QSOCreatedBy VARCHAR(50),
    QSOModified DATETIME,
    QSOModifiedBy VARCHAR(50),
    QSOStart DATETIME,
    QSOEnd DATETIME,
    QSOFrequency DOUBLE,
    QSOBand VARCHAR(20),
    QSOMode VARCHAR(20),
    QSOCall VARCHAR(30),
    QSOName VARCHAR(100),
    QSO_RST_Sent VARCHAR(10),
    QSO_RST_Received VARCHAR(10),
    QSO_DOK VARCHAR(50),
    QSO_Locator VARCHAR(20),
    QSOState VARCHAR(50),
    QSO_QTH VARCHAR(100),
    QSOCountry VARCHAR(150),
    QSO_IsContact BOOLEAN DEFAULT FALSE,
    QSO_IsSWL BOOLEAN DEFAULT FALSE,
    QSO_Comment TEXT,
    QSO_QSLvia VARCHAR(50),
    QSO_QSLManager VARCHAR(50),
    QSO_Distr VARCHAR(10),
    QSO_CQ SMALLINT DEFAULT 0,
    QSO_ITU SMALLINT DEFAULT 0,
    QSO_IOTA VARCHAR(50),
    QSO_SOTA VARCHAR(50)
);

CREATE TABLE MyCallSign (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    HamQTHuserName VARCHAR(50),
    HamQTHuserPW VARCHAR(50)
);
