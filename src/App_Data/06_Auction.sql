-- 竞拍:出价记录;初始数据为两种竞拍方式(GuessPattern 1:每次出价加0.1元扣1积分;2:自填价格扣2积分)各一件进行中的竞拍商品,会员member有积分
CREATE TABLE ZL_ShopCompete (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  ProID INTEGER NOT NULL DEFAULT 0,
  UserID INTEGER NOT NULL DEFAULT 0,
  ShopType INTEGER NOT NULL DEFAULT 0,
  ShopNum INTEGER NOT NULL DEFAULT 0,
  PMoney DOUBLE NOT NULL DEFAULT 0,
  AddTime DATETIME
);
INSERT INTO ZL_Commodities (Proname, ProUnit, GuessType, GuessXML) VALUES ('竞拍:数码相机(每次加价0.1元)', '台', 3,
  '<GuessXML><StartBiddingDate>2024-01-01 00:00:00</StartBiddingDate><EndBiddingDate>2099-12-31 23:59:59</EndBiddingDate><GuessPattern>1</GuessPattern><Cometype>2</Cometype><ComeNumber>100</ComeNumber><Margin>0</Margin><StartPrice>0</StartPrice><Number>1001</Number><Comet></Comet></GuessXML>');
INSERT INTO ZL_Commodities (Proname, ProUnit, GuessType, GuessXML) VALUES ('竞拍:笔记本电脑(自填价格)', '台', 3,
  '<GuessXML><StartBiddingDate>2024-01-01 00:00:00</StartBiddingDate><EndBiddingDate>2099-12-31 23:59:59</EndBiddingDate><GuessPattern>2</GuessPattern><Cometype>3</Cometype><ComeNumber>100000</ComeNumber><Margin>100</Margin><StartPrice>1000</StartPrice><Number>1002</Number><Comet></Comet></GuessXML>');
UPDATE ZL_User SET UserPoint=100 WHERE UserID=1;
