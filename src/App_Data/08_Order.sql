-- 订单与结算:订单、订单附加字段及其值、敏感词、发票类型、支付平台、支付单、送货方式、收货地址、VIP卡、团购
CREATE TABLE ZL_OrderInfo (
  id INTEGER PRIMARY KEY AUTOINCREMENT,
  OrderNo TEXT NOT NULL,
  Ordertype INTEGER NOT NULL DEFAULT 0,
  Userid INTEGER NOT NULL DEFAULT 0,
  AddUser TEXT, AddTime DATETIME,
  Receiver TEXT, Reuser TEXT, Rename TEXT, Jiedao TEXT, Email TEXT, Phone TEXT, ZipCode TEXT,
  Mobile INTEGER NOT NULL DEFAULT 0, MobileNum TEXT,
  Guojia TEXT, province TEXT, city TEXT, Shengfen TEXT, Chengshi TEXT, Diqu TEXT,
  Payment INTEGER NOT NULL DEFAULT 0,
  Delivery INTEGER NOT NULL DEFAULT 0,
  Deliverytime INTEGER NOT NULL DEFAULT 0,
  Invoice TEXT,
  Invoiceneeds INTEGER NOT NULL DEFAULT 0,
  InvoType INTEGER NOT NULL DEFAULT 0,
  Outstock INTEGER NOT NULL DEFAULT 0,
  Ordermessage TEXT, Merchandiser TEXT, Internalrecords TEXT,
  IsCount INTEGER NOT NULL DEFAULT 0,
  Ordersamount DOUBLE NOT NULL DEFAULT 0,
  Receivablesamount DOUBLE NOT NULL DEFAULT 0,
  Specifiedprice DOUBLE NOT NULL DEFAULT 0,
  Freight DOUBLE NOT NULL DEFAULT 0,
  Freight_remark TEXT,
  Balance_price DOUBLE NOT NULL DEFAULT 0,
  Balance_remark TEXT,
  Developedvotes INTEGER NOT NULL DEFAULT 0,
  OrderStatus INTEGER NOT NULL DEFAULT 0,
  Paymentstatus INTEGER NOT NULL DEFAULT 0,
  StateLogistics INTEGER NOT NULL DEFAULT 0,
  Signed INTEGER NOT NULL DEFAULT 0,
  Settle INTEGER NOT NULL DEFAULT 0,
  Aside INTEGER NOT NULL DEFAULT 0,
  Suspended INTEGER NOT NULL DEFAULT 0,
  Integral INTEGER NOT NULL DEFAULT 0,
  Promoter INTEGER NOT NULL DEFAULT 0
);
-- 订单附加字段的定义(Type为订单类型,页面用0);FieldType: TextType、MultipleTextType等
CREATE TABLE ZL_OrderBaseField (
  FieldID INTEGER PRIMARY KEY AUTOINCREMENT,
  FieldName TEXT NOT NULL,
  FieldAlias TEXT NOT NULL,
  FieldType TEXT NOT NULL DEFAULT 'TextType',
  IsNotNull INTEGER NOT NULL DEFAULT 0,
  Content TEXT NOT NULL DEFAULT '',
  Type INTEGER NOT NULL DEFAULT 0,
  OrderID INTEGER NOT NULL DEFAULT 0
);
-- 每个订单的附加字段值
CREATE TABLE ZL_OrderFieldValue (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  OrderID INTEGER NOT NULL,
  Type INTEGER NOT NULL DEFAULT 0,
  FieldName TEXT NOT NULL,
  FieldValue TEXT
);
CREATE TABLE ZL_Sensitivity (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  keyname TEXT NOT NULL
);
-- 发票类型:Invto为加收的百分比
CREATE TABLE ZL_InvtoType (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  InvtoType TEXT NOT NULL,
  Invto DOUBLE NOT NULL DEFAULT 0
);
-- 支付平台:Rate为手续费百分比
CREATE TABLE ZL_PayPlat (
  PayPlatID INTEGER PRIMARY KEY AUTOINCREMENT,
  PayPlatName TEXT NOT NULL,
  Rate DOUBLE NOT NULL DEFAULT 0
);
CREATE TABLE ZL_Payment (
  PaymentID INTEGER PRIMARY KEY AUTOINCREMENT,
  UserID INTEGER NOT NULL DEFAULT 0,
  PayPlatID INTEGER NOT NULL DEFAULT 0,
  PaymentNum TEXT NOT NULL,
  MoneyPay DOUBLE NOT NULL DEFAULT 0,
  MoneyTrue DOUBLE NOT NULL DEFAULT 0,
  PayTime DATETIME, SuccessTime DATETIME,
  Status INTEGER NOT NULL DEFAULT 0,
  PlatformInfo TEXT, Remark TEXT
);
-- 送货方式:delitype为运费(元)
CREATE TABLE ZL_Delivier (
  id INTEGER PRIMARY KEY AUTOINCREMENT,
  deliname TEXT NOT NULL,
  delitype DOUBLE NOT NULL DEFAULT 0
);
-- 收货地址:Provinces为"省 市";页面把isDefault为0的一条当默认地址;空值存为空串
CREATE TABLE ZL_UserRecei (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  UserID INTEGER NOT NULL,
  ReceivName TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
  Provinces TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
  Street TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
  Email TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
  phone TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
  MobileNum TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
  Zipcode TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
  isDefault INTEGER NOT NULL DEFAULT 0
);
-- VIP卡类型:iscount为优惠比例(0.1即九折)
CREATE TABLE ZL_CardType (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  typename TEXT NOT NULL,
  iscount DOUBLE NOT NULL DEFAULT 0
);
-- VIP卡:CardState 2为已激活,CircumscribeTime为有效期至
CREATE TABLE ZL_Card (
  Card_ID INTEGER PRIMARY KEY AUTOINCREMENT,
  CardNum TEXT NOT NULL,
  UserID INTEGER NOT NULL DEFAULT 0,
  CardState INTEGER NOT NULL DEFAULT 0,
  CircumscribeTime DATETIME,
  VIPType INTEGER NOT NULL DEFAULT 0
);
-- 团购价格阶梯:商品已售达到Num件时单价为Price
CREATE TABLE ZL_GroupBuy (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  ProID INTEGER NOT NULL,
  Num INTEGER NOT NULL DEFAULT 0,
  Price DOUBLE NOT NULL DEFAULT 0
);
-- 会员的团购报名:订金及其支付单DepositPayID,尾款订单OrderID
CREATE TABLE ZL_GroupBuyList (
  id INTEGER PRIMARY KEY AUTOINCREMENT,
  ProID INTEGER NOT NULL,
  UserID INTEGER NOT NULL,
  Snum INTEGER NOT NULL DEFAULT 0,
  Deposit DOUBLE NOT NULL DEFAULT 0,
  DepositPayID INTEGER NOT NULL DEFAULT 0,
  DepositTime DATETIME, Btime DATETIME, buytime DATETIME,
  OrderID INTEGER NOT NULL DEFAULT 0
);

-- 初始数据
INSERT INTO ZL_PayPlat (PayPlatName, Rate) VALUES ('支付宝', 0), ('网银在线', 1);
INSERT INTO ZL_Delivier (deliname, delitype) VALUES ('普通快递', 10), ('EMS', 25);
INSERT INTO ZL_InvtoType (InvtoType, Invto) VALUES ('普通发票', 5);
INSERT INTO ZL_OrderBaseField (FieldName, FieldAlias, FieldType, IsNotNull, Type, OrderID) VALUES
  ('Remark', '订单备注', 'MultipleTextType', 0, 0, 1),
  ('Linkman', '联系人', 'TextType', 1, 0, 2);
INSERT INTO ZL_Sensitivity (keyname) VALUES ('垃圾'), ('骗子');
INSERT INTO ZL_CardType (typename, iscount) VALUES ('VIP金卡', 0.1);
INSERT INTO ZL_Card (CardNum, UserID, CardState, CircumscribeTime, VIPType) VALUES ('VIP0001', 1, 2, '2099-12-31 00:00:00', 1);
INSERT INTO ZL_UserRecei (UserID, ReceivName, Provinces, Street, Email, phone, MobileNum, Zipcode, isDefault)
  VALUES (1, '张三', '广东 广州', '天河路100号', 'member@example.com', '020-12345678', '13800000000', '510000', 0);
-- 团购商品:团购时间"开始|结束",订金ColoneDeposit,价格阶梯在ZL_GroupBuy
INSERT INTO ZL_Commodities (Proname, ProCode, Proinfo, ProUnit, ProClass, Stock, JisuanFs, ShiPrice, LinPrice, ColonelTime, ColoneDeposit, Sold)
  VALUES ('团购：家用空气净化器', 'TG001', '团购商品,售出越多越便宜', '台', 1, 100, 1, 1299, 999, '2020-01-01 00:00:00|2099-12-31 23:59:59', 100, 0);
INSERT INTO ZL_GroupBuy (ProID, Num, Price) SELECT ID, 0, 899 FROM ZL_Commodities WHERE ProCode='TG001';
INSERT INTO ZL_GroupBuy (ProID, Num, Price) SELECT ID, 10, 799 FROM ZL_Commodities WHERE ProCode='TG001';
INSERT INTO ZL_GroupBuy (ProID, Num, Price) SELECT ID, 50, 699 FROM ZL_Commodities WHERE ProCode='TG001';
