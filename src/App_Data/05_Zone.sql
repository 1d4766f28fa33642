-- 会员空间(Zone_ShowList):会员的空间、空间风格(模板路径相对于web.config的TemplateDir)、空间访问记录
CREATE TABLE ZL_Sns_BlogTable (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  UserID INTEGER NOT NULL UNIQUE,
  StyleID INTEGER NOT NULL DEFAULT 0
);
CREATE TABLE ZL_Sns_BlogStyleTable (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  StyleState INTEGER NOT NULL DEFAULT 0,
  UserIndexStyle TEXT, LogStyle TEXT, LogShowStyle TEXT, PhotoStyle TEXT, PhotoShowStyle TEXT,
  PicShowStyle TEXT, GroupStyle TEXT, GroupShowStyle TEXT, GroupTopicShow TEXT
);
CREATE TABLE ZL_Sns_LookLog (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  userid INTEGER NOT NULL,
  lookip TEXT,
  lookid INTEGER NOT NULL,
  looktime DATETIME
);
-- 初始数据:风格1已开启(首页与日志页有模板),风格2未开启;会员member(UserID 1)的空间用风格1
INSERT INTO ZL_Sns_BlogStyleTable (StyleState, UserIndexStyle, LogStyle) VALUES (1, '/Zone/Default/Index.html', '/Zone/Default/Log.html');
INSERT INTO ZL_Sns_BlogStyleTable (StyleState, UserIndexStyle, LogStyle) VALUES (0, '/Zone/Default/Index.html', '/Zone/Default/Log.html');
INSERT INTO ZL_Sns_BlogTable (UserID, StyleID) VALUES (1, 1);
