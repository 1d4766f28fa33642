-- 云购物车商品(ProClass 5):普通商品(限购5件)、有批发价与会员价/节日价的商品、捆绑套餐及其捆绑商品、缺货商品
-- Quota/DownQuota为-1时不限;Wholesaleone为1时可零售;Rateset 2按原价计;套餐价为所选捆绑商品本站价之和
INSERT INTO ZL_Commodities (Proname, ProCode, Proinfo, ProUnit, ProClass, Stock, Sales, JisuanFs, Quota, DownQuota, Wholesaleone, Rateset, ShiPrice, LinPrice)
  VALUES ('云购：手冲咖啡壶', 'YG001', '普通商品,每单限购5个', '个', 5, 50, 1, 1, 5, 1, 1, 2, 150, 120);
INSERT INTO ZL_Commodities (Proname, ProCode, Proinfo, ProUnit, ProClass, Stock, Sales, JisuanFs, Quota, DownQuota, Wholesales, Wholesalesinfo, Wholesaleone, Rateset, ShiPrice, LinPrice, FestPeriod, FestlPrice, UserPrice, UserType)
  VALUES ('云购：咖啡豆(500克)', 'YG002', '10袋起55元,50袋起50元,100袋起45元;会员价58元;节日期间40元', '袋', 5, 500, 1, 1, -1, -1, 1, '10|55,50|50,100|45', 1, 2, 80, 60, '2024-10-01|2024-10-07', 40, '58', 0);
INSERT INTO ZL_Commodities (Proname, ProCode, Proinfo, ProUnit, ProClass, Priority, Propeid, Stock, Sales, JisuanFs, Quota, DownQuota, Wholesaleone, Rateset, ShiPrice, LinPrice, Preset)
  SELECT '云购：咖啡礼盒', 'YG003', '套餐:选手冲咖啡壶和咖啡豆各一', '盒', 5, 1, 2, 20, 1, 1, -1, -1, 1, 2, 200, 180, ID FROM ZL_Promotions WHERE Promoname='满百送积分';
INSERT INTO ZL_BindPro (ProID, BindProID) SELECT b.ID, p.ID FROM ZL_Commodities b, ZL_Commodities p WHERE b.ProCode='YG003' AND p.ProCode IN ('YG001', 'YG002');
INSERT INTO ZL_Commodities (Proname, ProCode, Proinfo, ProUnit, ProClass, Stock, Sales, JisuanFs, Quota, DownQuota, Wholesaleone, Rateset, ShiPrice, LinPrice)
  VALUES ('云购：咖啡滤纸', 'YG004', '缺货', '包', 5, 0, 1, 1, -1, -1, 1, 2, 15, 12);
