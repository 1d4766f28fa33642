-- 结算页(UserCartOne、PointCartinfo)的初始数据:普通商品保温杯(订单满百送积分、加1元换购帆布袋),积分商品帆布袋(30积分)
INSERT INTO ZL_Commodities (Proname, ProCode, Proinfo, ProUnit, ProClass, Stock, Sales, JisuanFs, Wholesaleone, Quota, Rateset, ShiPrice, LinPrice)
  VALUES ('不锈钢保温杯', 'JS001', '500毫升,保温12小时', '个', 1, 50, 1, 1, 1, -1, 2, 129, 99);
INSERT INTO ZL_Commodities (Proname, ProCode, Proinfo, ProUnit, ProClass, Stock, Sales, JisuanFs, Wholesaleone, Quota, Rateset, PointVal)
  VALUES ('积分兑换：帆布袋', 'JF001', '用积分兑换的帆布袋', '个', 3, 20, 1, 1, 1, -1, 2, 30);
INSERT INTO ZL_Promotions (Promoname, Pricetop, Priceend, GetPresent, Presentmoney, IntegralTure, Integral, PromoProlist, Promostart, Promoend)
  SELECT '满百换购', 100, 100000, 1, 1, 0, 0, ID, '2020-01-01 00:00:00', '2099-12-31 00:00:00' FROM ZL_Commodities WHERE ProCode='JF001';
UPDATE ZL_Commodities SET Preset=(SELECT ID FROM ZL_Promotions WHERE Promoname='满百送积分') || ',' || (SELECT ID FROM ZL_Promotions WHERE Promoname='满百换购') WHERE ProCode='JS001';
