-- The tests' users; their answers ('Blue Lagoon', 'Pune') were encrypted by CommonMethods.Encrypting with web.config's key.
USE WEBADMIN;
DELETE FROM tblMailerLog WHERE sUserId LIKE 'TESTUSER_';
REPLACE INTO tblUser VALUES
	('TESTUSER1', 'old', 2, 'Vk/CcK/okmgnkn5xlfZHsw==', 'ann@lorvetro.example', 'Ann', 'Smith', '12 Park Road', 'Hill View',
		'400001', 'Mumbai', '', '0221234567', '', '0227654321', 'G1', '9820012345'),
	('TESTUSER2', 'old', 3, 'Vl9g8udD3mmWurCF8kpqFw==', '', 'Bob', 'Jones', '3 Lake Lane', '', '411001', 'Pune', '', '', '', '', 'G1', '');
