-- 竞标内容、竞标金额变动记录、下载服务器(SetBid、pay、downfile)
CREATE TABLE ZL_CommonModel (
  GeneralID INTEGER PRIMARY KEY AUTOINCREMENT,
  Inputer TEXT NOT NULL DEFAULT '',
  IsBid INTEGER NOT NULL DEFAULT 0,
  ComplianceUserList TEXT NOT NULL DEFAULT '',
  SuccessfulUserID INTEGER NOT NULL DEFAULT 0,
  BidMoney DOUBLE NOT NULL DEFAULT 0
);
CREATE TABLE ZL_BigLog (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  Cid INTEGER NOT NULL DEFAULT 0,
  Ctime DATETIME,
  num INTEGER NOT NULL DEFAULT 0,
  title TEXT NOT NULL DEFAULT '',
  type TEXT NOT NULL DEFAULT '',
  userID INTEGER NOT NULL DEFAULT 0
);
CREATE TABLE ZL_DownServer (
  ServerID INTEGER PRIMARY KEY AUTOINCREMENT,
  UrlEncrypt INTEGER NOT NULL DEFAULT 1,
  EncryptKey TEXT NOT NULL DEFAULT '',
  Encryptime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  TimeEncrypt INTEGER NOT NULL DEFAULT 0,
  UpTimeuti INTEGER NOT NULL DEFAULT 0,
  ReadRoot TEXT NOT NULL DEFAULT ''
);
-- 竞标中的内容1,录入者为会员member
INSERT INTO ZL_CommonModel (Inputer, IsBid, BidMoney) VALUES ('member', 1, 1000);
-- 下载服务器:1 Base64;2 以密钥EvreTix8 DES加密;3 RSA(私钥);4 Base64的"路径|时间",30分钟内有效,限会员组1
INSERT INTO ZL_DownServer (UrlEncrypt, EncryptKey) VALUES (1, '');
INSERT INTO ZL_DownServer (UrlEncrypt, EncryptKey) VALUES (2, 'EvreTix8');
INSERT INTO ZL_DownServer (UrlEncrypt, EncryptKey) VALUES (3, '<RSAKeyValue><Modulus>kAVn146A8Old3G5bIY/AuYEAIvOtVKXN5g4Bz4yqdkHzYtHQPqOu9gnU4rhQrDLCikovwU5+30dzzX2T4tYm3n+wONnIdlt2t2hbzSrz1is/KVu9ExZffbyHFsyQAo3eoGgAQzHitc0Lf58oWIh8kiva3IWh/FhpQAs2ZX3JxI0=</Modulus><Exponent>AQAB</Exponent><P>qz6kbotlAs1vduU0fSSXfmy+SyiTj8NKcEcZonbcLf1Vv5r1JvXiiVOWmaYFEahIzQYZvQ08OV/4mr2L6j3isQ==</P><Q>101uexiQtybVOM+RNQDWAyPlMUmyToqQ7q/lkns6rzJig/Ubuks5pismH3pV5oBFCPy0coI+k/CFRptTeNUenQ==</Q><DP>lL6e2Z6fKOYFMgM5qpIEPT57tJEUS8XYfNple+c+rXvl5b7VvvfJxHskz2WT9Zh1VBE+fiZm73dbXB3U0KzcoQ==</DP><DQ>GrZFpcoXclHEFIdUKbJP2xXiAqp1D9+LOcHjBrh5QHFM3bhUV1mr7lzeHvurmqyBZCsOLELShsJJlsgApDY01Q==</DQ><InverseQ>MnYWLEi0DhpCDSIALevaQvMm+rRt+WMlPB/RAsc0S4BWHYqbgz61xeoPX6Bre2cltmebVZN99hunsAHB9srkmg==</InverseQ><D>MX/6IedTv/mljgbMAawD5H5HCrxP/cEDFKgJzUkeqYifW36boXvmvZ/BcK9C4vyLSraW1UziZGGNlroroxJRxzCmRPfVw/Q+/qkil3nZD7YKSu7lKcW0oeagiMtOttxCMX2cpl56PG8fGzmu02LQzbCnkr3YnHevacSz48y4tkE=</D></RSAKeyValue>');
INSERT INTO ZL_DownServer (UrlEncrypt, TimeEncrypt, UpTimeuti, ReadRoot) VALUES (1, 1, 30, '1');
