-- The WEBADMIN database on MariaDB, in place of the SQL Server one; loads again and again without error.
CREATE DATABASE IF NOT EXISTS WEBADMIN;
USE WEBADMIN;
CREATE USER IF NOT EXISTS 'webadmin'@'127.0.0.1' IDENTIFIED BY 'webadmin';
GRANT EXECUTE ON WEBADMIN.* TO 'webadmin'@'127.0.0.1';

CREATE TABLE IF NOT EXISTS tblSecretQuestion (nSecretQuestCode INT PRIMARY KEY, sSecretQuestion VARCHAR(200) NOT NULL);
INSERT IGNORE INTO tblSecretQuestion VALUES
	(1, 'What is your mother''s maiden name?'),
	(2, 'What was the name of your first school?'),
	(3, 'In which city were you born?'),
	(4, 'What is the name of your first pet?');

DROP PROCEDURE IF EXISTS stp_GetSecretQuestions;
CREATE PROCEDURE stp_GetSecretQuestions()
	SELECT nSecretQuestCode, sSecretQuestion FROM tblSecretQuestion ORDER BY nSecretQuestCode;

CREATE TABLE IF NOT EXISTS tblUser (
	sUserId VARCHAR(20) PRIMARY KEY, sPassword VARCHAR(100), nSecretQuestCode INT, sSecretAns VARCHAR(100), sEmailId VARCHAR(100),
	SAFName VARCHAR(50), SALName VARCHAR(50), sAddress1 VARCHAR(100), sAddress2 VARCHAR(100), sPIN VARCHAR(10), sCity VARCHAR(50),
	sPhoneNo VARCHAR(20), sPhoneNoOff VARCHAR(20), sFax VARCHAR(20), sFaxOff VARCHAR(20), sGroupId VARCHAR(20), sMobile VARCHAR(20));

CREATE TABLE IF NOT EXISTS tblMailerLog (
	sUserId VARCHAR(20), sGroupId VARCHAR(20), sFName VARCHAR(50), sLName VARCHAR(50), sMailerMode VARCHAR(10),
	sEmailId VARCHAR(100), sMobile VARCHAR(20), cPwdSent CHAR(1), cForgotPwd CHAR(1), dtLogDate DATETIME);

DROP PROCEDURE IF EXISTS stp_CheckForForgotPassword;
CREATE PROCEDURE stp_CheckForForgotPassword(pUserId VARCHAR(20), pQuestCode INT, pSecretAns VARCHAR(100))
	SELECT IF(COUNT(*) > 0, '0', '1') AS Result, MAX(sEmailId) AS EmailId FROM tblUser
	WHERE sUserId = pUserId AND nSecretQuestCode = pQuestCode AND sSecretAns = pSecretAns;

DROP PROCEDURE IF EXISTS stp_UpdateForForgotPassword;
DELIMITER //
CREATE PROCEDURE stp_UpdateForForgotPassword(pUserId VARCHAR(20), pQuestCode INT, pSecretAns VARCHAR(100), pPassword VARCHAR(100))
BEGIN
	UPDATE tblUser SET sPassword = pPassword WHERE sUserId = pUserId AND nSecretQuestCode = pQuestCode AND sSecretAns = pSecretAns;
	SELECT * FROM tblUser WHERE sUserId = pUserId AND nSecretQuestCode = pQuestCode AND sSecretAns = pSecretAns;
END //
DELIMITER ;

DROP PROCEDURE IF EXISTS stp_InsertMailerLogDetails;
CREATE PROCEDURE stp_InsertMailerLogDetails(pUserId VARCHAR(20), pGroupId VARCHAR(20), pFName VARCHAR(50), pLName VARCHAR(50),
	pMailerMode VARCHAR(10), pEmailId VARCHAR(100), pMobile VARCHAR(20), pPwdSent CHAR(1), pForgotPwd CHAR(1))
	INSERT INTO tblMailerLog VALUES (pUserId, pGroupId, pFName, pLName, pMailerMode, pEmailId, pMobile, pPwdSent, pForgotPwd, NOW());
