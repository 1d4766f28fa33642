-- 团购已结束的商品(TG002)与会员的团购报名,可在ColoneOrderCart.aspx?id=报名ID生成尾款订单
INSERT INTO ZL_Commodities (Proname, ProCode, Proinfo, ProUnit, ProClass, Stock, JisuanFs, ShiPrice, LinPrice, ColonelTime, ColoneDeposit, Sold)
  VALUES ('团购：电饭煲', 'TG002', '团购已结束,报名会员可下尾款订单', '台', 1, 50, 1, 499, 399, '2020-01-01 00:00:00|2020-12-31 23:59:59', 50, 12);
INSERT INTO ZL_GroupBuy (ProID, Num, Price) SELECT ID, 0, 359 FROM ZL_Commodities WHERE ProCode='TG002';
INSERT INTO ZL_GroupBuy (ProID, Num, Price) SELECT ID, 10, 329 FROM ZL_Commodities WHERE ProCode='TG002';
INSERT INTO ZL_GroupBuyList (ProID, UserID, Snum, Deposit, DepositTime, Btime, buytime)
  SELECT ID, 1, 1, 50, '2020-06-01 10:00:00', '2020-06-01 10:00:00', '2020-06-01 10:00:00' FROM ZL_Commodities WHERE ProCode='TG002';
