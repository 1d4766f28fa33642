-- 订阅:可订阅的内容及价格(每期),会员的订阅(Order_Type 4未付款,1已订阅,0关注)
CREATE TABLE ZL_SubscriptionCount (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  Title TEXT NOT NULL DEFAULT '',
  Price DOUBLE NOT NULL DEFAULT 0
);
CREATE TABLE ZL_MySubscription (
  Id INTEGER PRIMARY KEY AUTOINCREMENT,
  User_Name TEXT NOT NULL DEFAULT '',
  Email TEXT,
  Tel TEXT,
  Reference_ID INTEGER NOT NULL DEFAULT 0,
  Order_Type INTEGER NOT NULL DEFAULT 4,
  Period INTEGER NOT NULL DEFAULT 1,
  Order_Time DATETIME,
  Start_Date DATETIME
);
-- 初始数据:两项订阅内容;会员member的虚拟币
INSERT INTO ZL_SubscriptionCount (Title, Price) VALUES ('商城新品周刊', 10);
INSERT INTO ZL_SubscriptionCount (Title, Price) VALUES ('会员优惠月报', 20);
UPDATE ZL_User SET DummyPurse=100 WHERE UserID=1;
