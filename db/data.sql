-- Base rows a site needs before its first user (T-SQL). Run after db/schema.sql.

INSERT INTO [servicesip] ([address], [name], [enabled], [order_key]) VALUES (N'http://127.0.0.1:8080/', N'线路一', N'是', 1)
INSERT INTO [servicesip] ([address], [name], [enabled], [order_key]) VALUES (N'http://localhost:8080/', N'线路二', N'是', 2)
GO

-- CDBSystem_config keys the code reads (sql.md 2.4); the values are this machine's
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'SYSTEM_NAME', N'SSC')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'SYSTEM_MAINWEBSITE', N'http://127.0.0.1:8080/')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'SYSTEM_MOBILEWEBSITE', N'http://127.0.0.1:8080/')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'SYSTEM_DEPOSIT_URL', N'http://127.0.0.1:8080/')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'STATIC_FILES_URL', N'http://127.0.0.1:8080/')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'SignalrServerUrl', N'http://127.0.0.1:8080/signalr')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'SHORT_URL_SERVER', N'http://127.0.0.1:8090/')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'DNS_SUGUEST_URL', N'http://127.0.0.1:8080/Default')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'tuiguang_url', N'http://127.0.0.1:8080/')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'ANDROID_MOBILE_DOWNLOAD_URL', N'http://127.0.0.1:8080/')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'ANDROID_MOBILE_H5_DOWNLOAD_URL', N'http://127.0.0.1:8080/')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'IOS_MOBILE_DOWNLOAD_URL', N'http://127.0.0.1:8080/')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'IOS_MOBILE_H5_DOWNLOAD_URL', N'http://127.0.0.1:8080/')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'BBIN_PLAY_URL', N'http://127.0.0.1:8090/')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'BBIN_TAG', N'')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'uppername', N'')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'DEFAULT_DOWN_USER_LEVEL', N'1')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'LOTTERYOFF', N'false')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'MONEY_CHONGZHI', N'10|100|50000|3')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'REGISTERATLOGINPAGE', N'true')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'SHOW_AG', N'true')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'SHOW_LIVING', N'true')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'SHOW_MG', N'true')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'SHOW_PT', N'true')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'SHOW_NAVICATE_PAGE', N'true')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'SHOW_RUKUANFORM', N'true')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'SHOW_TOPIC_RANK', N'true')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'SUPPORTALIPAY', N'true')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'SUPPORTGONGSHANG', N'true')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'SUPPORTTENPAY', N'true')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'SUPPORTWEIXIN', N'true')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'SUPPORTWEIXINMIANDUIMIAN', N'true')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'SYSTEM_OPEN_CHASE', N'true')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'SYSTEM_CUSTOMERMAIL', N'service@example.com')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'SYSTEM_CUSTOMERQQ', N'10000')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'SYSTEM_CUSTOMERTEL', N'400-000-0000')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'SYSTEM_ZHAOSHANGQQ', N'10001')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'SYSTEM_ZHAOSHANGTEL', N'400-000-0001')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'contactUs', N'http://127.0.0.1:8080/Default/About?code=contactUs')
GO

-- landing and static pages
INSERT INTO [system_about] ([code], [title], [content]) VALUES (N'aboutUs', N'关于我们', N'本站提供各类彩票的购彩服务。')
INSERT INTO [system_about] ([code], [title], [content]) VALUES (N'contactUs', N'联系我们', N'客服邮箱：service@example.com')
INSERT INTO [lucky_activity] ([title_image_url], [content_image_url], [forward_url]) VALUES (N'/images/activity1_title.jpg', N'/images/activity1.jpg', N'/Default/Register')
INSERT INTO [pt_menu] ([pt_menu_code], [pt_menu_name]) VALUES (N'slots', N'老虎机')
INSERT INTO [pt_menu] ([pt_menu_code], [pt_menu_name]) VALUES (N'table', N'桌面游戏')
INSERT INTO [pt_setting] ([pt_code], [pt_url], [pt_name], [pt_language], [pt_menu_code], [play_code], [play_name], [is_new], [is_hot], [status], [pt_sort], [click_count]) VALUES (N'ashfta', N'/images/pt/ashfta.jpg', N'Fairest of Them All', N'zh', N'slots', N'ashfta', N'白雪公主', N'1', N'1', N'是', 1, 0)
INSERT INTO [pt_setting] ([pt_code], [pt_url], [pt_name], [pt_language], [pt_menu_code], [play_code], [play_name], [is_new], [is_hot], [status], [pt_sort], [click_count]) VALUES (N'bj', N'/images/pt/bj.jpg', N'Blackjack', N'zh', N'table', N'bj', N'二十一点', N'0', N'0', N'是', 2, 0)
GO

-- user/account: 用户等级（level_id 越大返点越高，0.035 起每级 0.001）
INSERT INTO [user_level] ([level_id], [level_value]) VALUES (0, 0.035)
INSERT INTO [user_level] ([level_id], [level_value]) VALUES (1, 0.036)
INSERT INTO [user_level] ([level_id], [level_value]) VALUES (2, 0.037)
INSERT INTO [user_level] ([level_id], [level_value]) VALUES (3, 0.038)
INSERT INTO [user_level] ([level_id], [level_value]) VALUES (4, 0.039)
INSERT INTO [user_level] ([level_id], [level_value]) VALUES (5, 0.040)
INSERT INTO [user_level] ([level_id], [level_value]) VALUES (6, 0.041)
INSERT INTO [user_level] ([level_id], [level_value]) VALUES (7, 0.042)
INSERT INTO [user_level] ([level_id], [level_value]) VALUES (8, 0.043)
INSERT INTO [user_level] ([level_id], [level_value]) VALUES (9, 0.044)
INSERT INTO [user_level] ([level_id], [level_value]) VALUES (10, 0.045)
INSERT INTO [user_level] ([level_id], [level_value]) VALUES (11, 0.046)
INSERT INTO [user_level] ([level_id], [level_value]) VALUES (12, 0.047)
INSERT INTO [user_level] ([level_id], [level_value]) VALUES (13, 0.048)
INSERT INTO [user_level] ([level_id], [level_value]) VALUES (14, 0.049)
INSERT INTO [user_level] ([level_id], [level_value]) VALUES (15, 0.050)
GO

-- user/account: 注册默认的上级（邀请码 10214），总代理，密码 MD5('a123456')；VIP 客服
INSERT INTO [user] ([user_id], [user_type], [user_up], [user_level], [user_number], [user_pwd], [user_pwd_money], [lottery_pan], [server_zone], [bank_ceng], [online], [lock], [is_xuxian], [date_time], [update_time], [onlineLastTime]) VALUES (N'topagent', 1, N'', 15, N'10214', N'dc483e80a7a0bd9ef71d8cf973673924', N'dc483e80a7a0bd9ef71d8cf973673924', N'A', N'', N'A', N'否', N'否', N'否', GETDATE(), GETDATE(), GETDATE())
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'VIP_KEFU', N'kefu01,kefu02')
GO

-- money: MONEY_CHONGZHI（与 money_chongzhi 同一键）= 最低充值|最低提款|最高提款|每日提款次数；智付微信扫码充值开关
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'OPEN_ZHIFU_CHAT', N'true')
-- money: 收款账户，按银行层级 bank_ceng（注册时继承上级，默认 A）；智付微信的商户号/密钥交给充值服务
INSERT INTO [bank] ([bank_no], [bank_name], [bank_number], [bank_user], [pay_url], [Mer_code], [Mer_key], [bank_ceng], [status]) VALUES (N'ICBC', N'中国工商银行', N'6222020000000000001', N'张收款', N'', N'', N'', N'A', N'是')
INSERT INTO [bank] ([bank_no], [bank_name], [bank_number], [bank_user], [pay_url], [Mer_code], [Mer_key], [bank_ceng], [status]) VALUES (N'ABC', N'中国农业银行', N'6228480000000000002', N'李收款', N'', N'', N'', N'A', N'是')
INSERT INTO [bank] ([bank_no], [bank_name], [bank_number], [bank_user], [pay_url], [Mer_code], [Mer_key], [bank_ceng], [status]) VALUES (N'CCB', N'中国建设银行', N'6227000000000000003', N'王收款', N'', N'', N'', N'A', N'是')
INSERT INTO [bank] ([bank_no], [bank_name], [bank_number], [bank_user], [pay_url], [Mer_code], [Mer_key], [bank_ceng], [status]) VALUES (N'ALIPAY', N'支付宝', N'pay@example.com', N'赵收款', N'', N'', N'', N'A', N'是')
INSERT INTO [bank] ([bank_no], [bank_name], [bank_number], [bank_user], [pay_url], [Mer_code], [Mer_key], [bank_ceng], [status]) VALUES (N'TENPAY', N'财付通', N'10000000', N'钱收款', N'', N'', N'', N'A', N'是')
INSERT INTO [bank] ([bank_no], [bank_name], [bank_number], [bank_user], [pay_url], [Mer_code], [Mer_key], [bank_ceng], [status]) VALUES (N'WECHAT', N'微信红包', N'wx_shoukuan', N'孙收款', N'', N'', N'', N'A', N'是')
INSERT INTO [bank] ([bank_no], [bank_name], [bank_number], [bank_user], [pay_url], [Mer_code], [Mer_key], [bank_ceng], [status]) VALUES (N'ONLINE', N'在线充值', N'', N'', N'http://127.0.0.1:8080/emaildeposit/zhifuChat', N'', N'', N'A', N'是')
INSERT INTO [bank] ([bank_no], [bank_name], [bank_number], [bank_user], [pay_url], [Mer_code], [Mer_key], [bank_ceng], [status]) VALUES (N'ZHIFU', N'智付微信', N'', N'', N'', N'M10001', N'k3y10001', N'A', N'是')
GO
