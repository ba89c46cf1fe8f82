-- Archive database (PostgreSQL): the tables and columns that the SDK and the replacement
-- management classes read and write. Names are unquoted, so the SDK's upper-case SQL matches.

-- Clients (Mandanten)
CREATE TABLE MANDANTEN (
    MANDANTENNR integer NOT NULL,
    KANZLEI integer NOT NULL DEFAULT 0,
    FIBU integer NOT NULL,
    BESCHR varchar(80),
    STRASSE varchar(80),
    PLZ varchar(10),
    ORT varchar(80),
    USTID varchar(20),
    STEUERNR varchar(20),
    KNE integer NOT NULL DEFAULT 0,
    KI_AKTIV smallint NOT NULL DEFAULT 0,
    PRIMARY KEY (MANDANTENNR, KANZLEI, FIBU)
);

-- A user's access to a client.
CREATE TABLE MANDANTENRECHTE (
    KUERZEL varchar(10) NOT NULL,
    MANDANT integer NOT NULL,
    KANZLEI integer NOT NULL DEFAULT 0,
    FIBU integer NOT NULL
);

CREATE TABLE MAND_BANKKONTEN (
    MANDNR integer NOT NULL,
    KANZLEI integer NOT NULL DEFAULT 0,
    BETRIEBNR integer NOT NULL DEFAULT 0,
    FIBU integer NOT NULL,
    IBAN varchar(34)
);

CREATE TABLE SYS_MAND_PREF (
    MANDANT integer NOT NULL,
    KANZLEI integer NOT NULL DEFAULT 0,
    NAME varchar(60),
    WERT varchar(255)
);

-- System settings kept in the database (e.g. the SU flags for new clients) and who set them last.
CREATE TABLE SYS_EINSTELLUNGEN (
    NAME varchar(60) PRIMARY KEY,
    WERT varchar(255),
    KUERZEL varchar(10),
    BENUTZER varchar(80)
);

-- Field settings per client and prefix (UDPFLICHT_: mandatory, UDAKTIV_: active); client 0 holds
-- the defaults a new client copies.
CREATE TABLE SYS_MAND_UDFELDER (
    PREFIX varchar(20) NOT NULL,
    MANDANT integer NOT NULL,
    KANZLEI integer NOT NULL DEFAULT 0,
    FELD varchar(40) NOT NULL,
    WERT smallint NOT NULL DEFAULT 0,
    PRIMARY KEY (PREFIX, MANDANT, KANZLEI, FELD)
);

INSERT INTO SYS_MAND_UDFELDER (PREFIX, MANDANT, KANZLEI, FELD, WERT) VALUES
    ('UDPFLICHT_', 0, 0, 'BELEGNR', 1), ('UDPFLICHT_', 0, 0, 'BELEGDATUM', 1), ('UDPFLICHT_', 0, 0, 'BETRAG', 1),
    ('UDPFLICHT_', 0, 0, 'KONTO', 0), ('UDAKTIV_', 0, 0, 'BELEGNR', 1), ('UDAKTIV_', 0, 0, 'BELEGDATUM', 1),
    ('UDAKTIV_', 0, 0, 'BETRAG', 1), ('UDAKTIV_', 0, 0, 'KONTO', 1);

-- Database log (protocol) entries.
CREATE TABLE SYS_PROTOKOLL (
    ID serial PRIMARY KEY,
    ZEIT timestamp NOT NULL DEFAULT now(),
    TYP varchar(20) NOT NULL,
    PROT_ART varchar(40) NOT NULL,
    KUERZEL varchar(10),
    BENUTZER varchar(80),
    MELDUNG text,
    DOCUID varchar(40)
);

-- Users and groups
CREATE TABLE BENUTZER (
    KUERZEL varchar(10) PRIMARY KEY,
    NAME varchar(80),
    FIBUUSER varchar(80),
    FIBUPWD varchar(255),
    PASSWORT varchar(255),
    EMAIL varchar(120),
    USE_WIN_ACC smallint NOT NULL DEFAULT 0,
    REQUEST_PASS smallint NOT NULL DEFAULT 0,
    WIN_KTO_NAME varchar(120),
    WIN_KTO_PASSWD varchar(64),
    INAKTIV smallint NOT NULL DEFAULT 0
);

INSERT INTO BENUTZER (KUERZEL, NAME) VALUES ('SU', 'Admin');

-- A group with its type (GroupTypes) and its global rights (GlobaleRechteInfo, 1 = granted).
CREATE TABLE GRUPPEN (
    NAME varchar(40) PRIMARY KEY,
    BESCHREIBUNG varchar(255),
    TYP smallint NOT NULL DEFAULT 0,
    INAKTIV smallint NOT NULL DEFAULT 0,
    CANSTARTARCHIVMANAGER smallint NOT NULL DEFAULT 0,
    CANSTARTBENUTZERMANAGER smallint NOT NULL DEFAULT 0,
    CANSTARTUNIDES smallint NOT NULL DEFAULT 0,
    CANSTARTUNICAPTURE smallint NOT NULL DEFAULT 0,
    CANSTARTUNIVIEW smallint NOT NULL DEFAULT 0,
    CANEDIT smallint NOT NULL DEFAULT 0,
    CANEXPORT smallint NOT NULL DEFAULT 0,
    CANPRINT smallint NOT NULL DEFAULT 0,
    CANDMSEXPORT smallint NOT NULL DEFAULT 0,
    CANSENDASEMAIL smallint NOT NULL DEFAULT 0,
    CANSTARTWEBUNICAPTURE smallint NOT NULL DEFAULT 0,
    CANSTARTWEBUNIDES smallint NOT NULL DEFAULT 0,
    CANSTARTWEBUNIVIEW smallint NOT NULL DEFAULT 0,
    CANSTARTWEBVERWALTUNG smallint NOT NULL DEFAULT 0,
    CANSTARTWEBWORKFLOW smallint NOT NULL DEFAULT 0,
    CANCHANGEDMSSETTINGS smallint NOT NULL DEFAULT 0
);

CREATE TABLE GRUPPEN_BENUTZER (
    GRUPPE varchar(40) NOT NULL REFERENCES GRUPPEN (NAME),
    KUERZEL varchar(10) NOT NULL REFERENCES BENUTZER (KUERZEL),
    PRIMARY KEY (GRUPPE, KUERZEL)
);

-- Rights on a folder, for a group (GRUPPE) or a single user (KUERZEL).
CREATE TABLE ORDNERRECHTE (
    ARO varchar(62) NOT NULL,
    GRUPPE varchar(40),
    KUERZEL varchar(10),
    LESEN smallint NOT NULL DEFAULT 0,
    SCHREIBEN smallint NOT NULL DEFAULT 0,
    LOESCHEN smallint NOT NULL DEFAULT 0
);

-- Archives and folders
-- An archive: its id (ARO; 3 characters for created archives, MANDANTEN for the clients' archive),
-- which is also the first part of its folders' ids. System archives (SYSTEM = 1) are not renamed or deleted.
CREATE TABLE ARCHIVE (
    ARO varchar(20) PRIMARY KEY,
    NAME varchar(255) NOT NULL,
    BESCHREIBUNG varchar(255),
    ANLAGEDATUM timestamp NOT NULL DEFAULT now(),
    SYSTEM smallint NOT NULL DEFAULT 0
);

-- A shelf of an archive (ANAME): its id (REGAL, the middle part of folder ids) and display name.
CREATE TABLE REGALE (
    ANAME varchar(20) NOT NULL REFERENCES ARCHIVE (ARO),
    REGAL varchar(40) NOT NULL,
    NAME varchar(255) NOT NULL,
    PRIMARY KEY (ANAME, REGAL)
);

-- A folder: its internal id "archive:shelf:folder" (ARO), its archive (ANAME) and display name.
-- System folders (SYSTEM = 1, the clients' invoice folders) are not renamed or deleted.
CREATE TABLE ORDNER (
    ARO varchar(62) PRIMARY KEY,
    ANAME varchar(20) NOT NULL,
    NAME varchar(255),
    SYSTEM smallint NOT NULL DEFAULT 0
);

CREATE TABLE SYS_SUCHTAB (
    DOCUID varchar(40) PRIMARY KEY,
    ARO varchar(62) NOT NULL
);

-- Document index and ZUGFeRD import
CREATE TABLE SYS_ZUGFERD_XMLS (
    ID varchar(40) PRIMARY KEY,
    XMLFILENAME varchar(255),
    DATA text,
    HEFT_ID varchar(40)
);

CREATE TABLE LIEFERANTEN (
    MANDNR integer NOT NULL,
    KANZLEI integer NOT NULL DEFAULT 0,
    BETRIEBNR integer NOT NULL DEFAULT 0,
    NR bigint NOT NULL,
    BEZEICHNUNG varchar(80),
    IBAN varchar(34),
    USTID varchar(20)
);

-- The index of a document: its folder, its parent document and its index fields (name, value).
CREATE TABLE SYS_DOCINDEX (
    DOCUID varchar(40) PRIMARY KEY,
    PARENT_DOCUID varchar(40),
    ARO varchar(62)
);

CREATE TABLE SYS_DOCINDEX_FELDER (
    DOCUID varchar(40) NOT NULL REFERENCES SYS_DOCINDEX (DOCUID) ON DELETE CASCADE,
    NAME varchar(60) NOT NULL,
    WERT text,
    PRIMARY KEY (DOCUID, NAME)
);

-- Split booking rows of a document (HEFT_ID = document UID), kept in the order they were saved (ID).
CREATE TABLE SYS_BU_SPLIT (
    ID serial PRIMARY KEY,
    HEFT_ID varchar(40) NOT NULL,
    SPLITNR integer NOT NULL DEFAULT 0,
    GKONTO bigint NOT NULL DEFAULT 0,
    KOST1 varchar(20),
    KOST2 varchar(20),
    SL_BU varchar(10),
    NETTO double precision NOT NULL DEFAULT 0,
    BRUTTO double precision NOT NULL DEFAULT 0,
    MWST double precision NOT NULL DEFAULT 0,
    BUTEXT varchar(255)
);

-- Personal accounts (KONTOART 1 or 2, e.g. suppliers) with their account-assignment proposal.
CREATE TABLE PERSONENKONTEN (
    MANDNR integer NOT NULL,
    KANZLEI integer NOT NULL DEFAULT 0,
    FIBU integer NOT NULL,
    BETRIEBNR integer NOT NULL DEFAULT 0,
    KONTOART integer NOT NULL,
    KONTO bigint NOT NULL,
    BEZEICHNUNG varchar(80),
    STRASSE varchar(80),
    PLZ varchar(10),
    ORT varchar(80),
    U_ST_ID varchar(20),
    STEUERNR varchar(20),
    VORSCHLAG_KONTO bigint NOT NULL DEFAULT 0,
    VORSCHLAG_KOST1 varchar(20),
    VORSCHLAG_KOST2 varchar(20),
    VORSCHLAG_BU integer NOT NULL DEFAULT 0,
    PRIMARY KEY (MANDNR, KANZLEI, FIBU, BETRIEBNR, KONTOART, KONTO)
);

-- ZUGFeRD account-assignment proposals of a client: which fields they fill (USE_*) and the rules per
-- tax type, category and rate (the first matching rule in ID order wins).
CREATE TABLE SYS_ZUGFERD_VORSCHLAG (
    MANDNR integer NOT NULL,
    KANZLEI integer NOT NULL DEFAULT 0,
    BETRIEBNR integer NOT NULL DEFAULT 0,
    FIBU integer NOT NULL,
    USE_GKONTO smallint NOT NULL DEFAULT 0,
    USE_KOST1 smallint NOT NULL DEFAULT 0,
    USE_KOST2 smallint NOT NULL DEFAULT 0,
    USE_SL_BU smallint NOT NULL DEFAULT 0,
    PRIMARY KEY (MANDNR, KANZLEI, BETRIEBNR, FIBU)
);

CREATE TABLE SYS_ZUGFERD_KONTIERUNG (
    ID serial PRIMARY KEY,
    MANDNR integer NOT NULL,
    KANZLEI integer NOT NULL DEFAULT 0,
    BETRIEBNR integer NOT NULL DEFAULT 0,
    FIBU integer NOT NULL,
    STEUERART varchar(10),
    STEUERKATEGORIE varchar(10),
    MWST varchar(10),
    GKONTO bigint NOT NULL DEFAULT 0,
    KOST1 varchar(20),
    KOST2 varchar(20),
    SL_BU varchar(10)
);

-- Cost-centre split of a document.
CREATE TABLE SYS_KOSTENSTELLENAUFTEILUNG (
    ID serial PRIMARY KEY,
    DOCUID varchar(40) NOT NULL,
    KOST1 varchar(20),
    KOST2 varchar(20),
    BETRAG double precision NOT NULL DEFAULT 0
);
