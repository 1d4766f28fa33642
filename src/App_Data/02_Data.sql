-- 初始数据:会员 member / member123,管理员 admin / admin888(密码存MD5)
INSERT INTO ZL_User (UserName, UserPwd, GroupID, Email) VALUES ('member', 'a510166163833c79aa703646f59c04bb', 1, 'member@example.com');
INSERT INTO ZL_UserBase (UserID, TrueName, Province, City, Address, Email, HomePhone, Mobile, ZipCode) VALUES (1, '张三', '北京市', '北京市', '朝阳区建国路1号', 'member@example.com', '010-12345678', '13800000000', '100000');
INSERT INTO ZL_Manager (AdminName, AdminPassword) VALUES ('admin', '7fef6171469e80d32c0559f88b377245');
