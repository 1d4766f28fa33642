-- 初始数据:会员 member / member123,管理员 admin / admin888(密码存MD5)
INSERT INTO ZL_User (UserName, UserPwd, GroupID, Email) VALUES ('member', 'a510166163833c79aa703646f59c04bb', 1, 'member@example.com');
INSERT INTO ZL_Manager (AdminName, AdminPassword) VALUES ('admin', '7fef6171469e80d32c0559f88b377245');
