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
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'MONEY_CHONGZHI', N'10|50000')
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

-- third-party game platforms: the clients' addresses (stubs/Platforms stands in for the platforms on port 8090) and keys
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'AG_CODE', N'ssc')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'AG_REQUEST_KEY', N'ag-ssc-request-key')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'AG_SOAP_URL', N'http://127.0.0.1:8090/ag/soap')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'AG_API_URL', N'http://127.0.0.1:8090/ag/')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'AG_EGAME_URL', N'http://127.0.0.1:8090/egame')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'PT_API_URL', N'http://127.0.0.1:8090/pt/')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'PT_PLAY_URL', N'http://127.0.0.1:8090/pt/PTPlayLogin.aspx')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'PT_EXPAND_ENTITY', N'ssc')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'MG_API_URL', N'http://127.0.0.1:8090/mg/')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'MG_EXPAND_ENTITY', N'ssc')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'BBIN_API_URL', N'http://127.0.0.1:8090/bbin/')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'BBIN_WEBSITE', N'ssc')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'BBIN_KEYB', N'bbin-ssc-keyb')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'POKER_API_URL', N'http://127.0.0.1:8090/poker/')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'POKER_AGENT', N'70001')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'POKER_KEY', N'ky-ssc-key')
INSERT INTO [system_config] ([config_key], [config_value]) VALUES (N'POKER_LINE_CODE', N'ssc1')
UPDATE [system_config] SET [config_value]=N'sscagent' WHERE [config_key]=N'uppername'
GO

INSERT INTO [mg_menu] ([mg_menu_code], [mg_menu_name]) VALUES (N'slots', N'老虎机')
INSERT INTO [mg_menu] ([mg_menu_code], [mg_menu_name]) VALUES (N'table', N'桌面游戏')
INSERT INTO [mg_setting] ([mg_type], [item_id], [app_id], [mg_name], [mg_url], [mg_menu_code], [is_new], [is_hot], [status], [mg_sort], [click_count]) VALUES (N'Flash', 1001, 1001, N'Thunderstruck', N'/images/mg/1001.jpg', N'slots', N'1', N'1', N'是', 1, 0)
INSERT INTO [mg_setting] ([mg_type], [item_id], [app_id], [mg_name], [mg_url], [mg_menu_code], [is_new], [is_hot], [status], [mg_sort], [click_count]) VALUES (N'Flash', 1002, 1001, N'Blackjack', N'/images/mg/1002.jpg', N'table', N'0', N'0', N'是', 2, 0)
INSERT INTO [mg_setting] ([mg_type], [item_id], [app_id], [mg_name], [mg_url], [mg_menu_code], [is_new], [is_hot], [status], [mg_sort], [click_count]) VALUES (N'html5', 1001, 1002, N'Thunderstruck', N'/images/mg/1001.jpg', N'slots', N'1', N'1', N'是', 1, 0)
GO
