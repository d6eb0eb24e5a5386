-- Sample rows for a database made from src/schema.sql. JCT's files are named after their classes;
-- the user names GLS's files.
INSERT INTO FILE_DICTIONARY VALUES ('JCT', 'Transaction', 0), ('GLS', 'Sample', 1);
INSERT INTO FILE_CLASS VALUES ('JCT', 1, 'new'), ('JCT', 2, 'current'), ('JCT', 4, 'history'),
	('GLS', 1, 'current'), ('GLS', 2, 'archive');
INSERT INTO FILE_TABLE VALUES ('JCT', 'TRANS', 'ID INTEGER, AMOUNT REAL'), ('GLS', 'TRANS', 'ID INTEGER, AMOUNT REAL');
INSERT INTO FILE_SCAN VALUES ('new.jct', 'new', 'JCT', 1), ('current.jct', 'current', 'JCT', 2),
	('Jan.gls', 'Jan', 'GLS', 1), ('Feb.gls', 'Feb', 'GLS', 1), ('Old.gls', 'Old', 'GLS', 2);
CREATE TABLE new_JCT_TRANS (ID INTEGER, AMOUNT REAL);
CREATE TABLE current_JCT_TRANS (ID INTEGER, AMOUNT REAL);
CREATE TABLE Jan_GLS_TRANS (ID INTEGER, AMOUNT REAL);
CREATE TABLE Feb_GLS_TRANS (ID INTEGER, AMOUNT REAL);
CREATE TABLE Old_GLS_TRANS (ID INTEGER, AMOUNT REAL);
INSERT INTO Jan_GLS_TRANS VALUES (1, 9.5);
