-- Tables and columns the site uses (T-SQL, SQL Server types). One table per CREATE; GO separates batches.
-- The SQL Server stand-in (stubs/SqlServer) builds its SQLite database from this file and db/data.sql.

CREATE TABLE [dbo].[user] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [user_id] NVARCHAR(50) NOT NULL,
    [user_type] INT NOT NULL DEFAULT 1,
    [user_up] NVARCHAR(50) NULL,
    [user_level] INT NULL,
    [user_number] NVARCHAR(50) NULL,
    [user_money] DECIMAL(18,4) NOT NULL DEFAULT 0,
    [bet_money] DECIMAL(18,4) NOT NULL DEFAULT 0,
    [token] NVARCHAR(100) NULL,
    [online] NVARCHAR(10) NULL,
    [onlineLastTime] DATETIME NULL,
    [lock] NVARCHAR(10) NULL,
    [date_time] DATETIME NOT NULL DEFAULT GETDATE(),
    [update_time] DATETIME NULL,
    [server_zone] NVARCHAR(50) NULL,
    [lottery_pan] NVARCHAR(10) NULL,
    [recommend_user_id] NVARCHAR(50) NULL,
    [chongzhi_times] INT NOT NULL DEFAULT 0,
    [tixian] NVARCHAR(100) NULL,
    [tuiguang_url] NVARCHAR(500) NULL,
    [tuiguang_short_url] NVARCHAR(500) NULL,
    [user_email] NVARCHAR(100) NULL,
    [user_qq] NVARCHAR(50) NULL,
    [user_tel] NVARCHAR(50) NULL,
    [bank_name] NVARCHAR(100) NULL,
    [bank_user] NVARCHAR(100) NULL,
    [bank_number] NVARCHAR(100) NULL,
    [bank_ceng] NVARCHAR(100) NULL,
    [is_xuxian] NVARCHAR(10) NULL,
    [is_bet_alert] NVARCHAR(10) NULL,
    [bbin_user_id] NVARCHAR(50) NULL,
    [bbin_pwd] NVARCHAR(50) NULL,
    [bbin_uppername] NVARCHAR(50) NULL,
    [uppername] NVARCHAR(50) NULL,
    [pt_user_id] NVARCHAR(50) NULL,
    [pt_pwd] NVARCHAR(50) NULL,
    [user_pwd] NVARCHAR(50) NULL,
    [user_pwd_money] NVARCHAR(50) NULL,
    [user_name] NVARCHAR(50) NULL,
    [is_show_betconfirm] NVARCHAR(10) NULL,
    [poker_user_id] NVARCHAR(50) NULL,
    [vip_level] INT NOT NULL DEFAULT 0
)
GO

CREATE TABLE [dbo].[user_level] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [level_id] INT NOT NULL,
    [level_value] DECIMAL(18,4) NOT NULL DEFAULT 0
)
GO

CREATE TABLE [dbo].[user_settings] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [user_id] NVARCHAR(50) NOT NULL,
    [category] NVARCHAR(50) NULL,
    [attribute_name] NVARCHAR(100) NULL,
    [attribute_value] NVARCHAR(MAX) NULL,
    [Enabled] BIT NOT NULL DEFAULT 1,
    [DateInserted] DATETIME NULL
)
GO

CREATE TABLE [dbo].[message] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [user_id] NVARCHAR(50) NOT NULL,
    [message_type] INT NULL,
    [message_title] NVARCHAR(200) NULL,
    [message_content] NVARCHAR(MAX) NULL,
    [date_time] DATETIME NOT NULL DEFAULT GETDATE()
)
GO

CREATE TABLE [dbo].[news] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [news_type] INT NOT NULL DEFAULT 1,
    [news_title] NVARCHAR(200) NULL,
    [news_content] NVARCHAR(MAX) NULL,
    [status] NVARCHAR(10) NOT NULL DEFAULT N'是',
    [date_time] DATETIME NOT NULL DEFAULT GETDATE()
)
GO

CREATE TABLE [dbo].[lottery_info] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [lottery_type] INT NOT NULL,
    [expect_number] NVARCHAR(50) NOT NULL,
    [open_number] NVARCHAR(100) NULL,
    [fenxi] NVARCHAR(200) NULL,
    [open_time] DATETIME NOT NULL,
    [accountTimes] INT NOT NULL DEFAULT 0,
    [accountTime] DATETIME NOT NULL DEFAULT GETDATE()
)
GO

-- no id / lottery_type / expect_number / open_number / open_time columns here: MobileController joins this
-- table with lottery_info rows through SELECT * and reads those names from the lottery_info side
CREATE TABLE [dbo].[lottery_type] (
    [lottery_id] INT NOT NULL PRIMARY KEY,
    [lottery_code] NVARCHAR(50) NULL,
    [lottery_name] NVARCHAR(100) NULL,
    [template] NVARCHAR(50) NULL,
    [SortId] INT NOT NULL DEFAULT 0,
    [is_open] NVARCHAR(10) NOT NULL DEFAULT N'是',
    [IS_StopBet] NVARCHAR(10) NOT NULL DEFAULT N'是'
)
GO

CREATE TABLE [dbo].[lottery_plan] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [lottery_type] INT NOT NULL,
    [issueorder] NVARCHAR(50) NOT NULL,
    [startTime] DATETIME NULL,
    [EndTime] DATETIME NULL,
    [EndTimeHour] NVARCHAR(20) NULL
)
GO

CREATE TABLE [dbo].[lottery_setting] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [lottery_type] NVARCHAR(10) NOT NULL,
    [lottery_pan] NVARCHAR(10) NOT NULL,
    [bet_id] INT NOT NULL,
    [bet_name] NVARCHAR(100) NULL,
    [bet_peilv] DECIMAL(18,4) NOT NULL DEFAULT 0,
    [bet_peilv_distance] DECIMAL(18,4) NOT NULL DEFAULT 0,
    [bet_peilv_free] DECIMAL(18,4) NOT NULL DEFAULT 0,
    [begin_bonus] DECIMAL(18,4) NOT NULL DEFAULT 0,
    [bonus_distance] DECIMAL(18,4) NOT NULL DEFAULT 0,
    [bet_bz] NVARCHAR(500) NULL,
    [is_open] BIT NOT NULL DEFAULT 1,
    [sort_id] INT NOT NULL DEFAULT 0
)
GO

CREATE TABLE [dbo].[lottery_setting_sub] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [lottery_type] INT NOT NULL,
    [bet_id] INT NOT NULL,
    [bet_group] NVARCHAR(100) NULL,
    [bet_name] NVARCHAR(100) NULL,
    [orgin_bonus] DECIMAL(18,4) NOT NULL DEFAULT 0,
    [begin_bonus] DECIMAL(18,4) NOT NULL DEFAULT 0,
    [bonus_distance] DECIMAL(18,4) NOT NULL DEFAULT 0,
    [is_open] BIT NOT NULL DEFAULT 1
)
GO

CREATE TABLE [dbo].[lottery_mobile_setting] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [lottery_type] INT NOT NULL,
    [bet_id] INT NOT NULL,
    [bet_id_code] NVARCHAR(50) NULL,
    [BetName] NVARCHAR(100) NULL,
    [old_bet_id] INT NOT NULL
)
GO

CREATE TABLE [dbo].[lottery_BetType] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [lottery_type] INT NOT NULL,
    [bet_id] INT NOT NULL,
    [BetTypeId] INT NOT NULL,
    [BetName] NVARCHAR(100) NULL,
    [PreDataPanel] NVARCHAR(500) NULL,
    [DataPanel] NVARCHAR(500) NULL,
    [Rules] NVARCHAR(500) NULL,
    [order_type] INT NOT NULL DEFAULT 0
)
GO

CREATE TABLE [dbo].[lottery_method] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [lottery_type] INT NOT NULL
)
GO

CREATE TABLE [dbo].[bank] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [bank_no] NVARCHAR(50) NULL,
    [bank_name] NVARCHAR(100) NULL,
    [bank_number] NVARCHAR(100) NULL,
    [bank_user] NVARCHAR(100) NULL,
    [pay_url] NVARCHAR(500) NULL,
    [Mer_code] NVARCHAR(100) NULL,
    [Mer_key] NVARCHAR(200) NULL,
    [bank_ceng] NVARCHAR(100) NULL,
    [status] NVARCHAR(10) NOT NULL DEFAULT N'是'
)
GO

CREATE TABLE [dbo].[servicesip] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [address] NVARCHAR(200) NOT NULL,
    [name] NVARCHAR(100) NULL,
    [enabled] NVARCHAR(10) NOT NULL DEFAULT N'是',
    [order_key] INT NOT NULL DEFAULT 0
)
GO

CREATE TABLE [dbo].[system_log] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [user_id] NVARCHAR(50) NULL,
    [log_type] NVARCHAR(50) NULL,
    [log_content] NVARCHAR(MAX) NULL,
    [ip] NVARCHAR(50) NULL,
    [add_time] DATETIME NOT NULL DEFAULT GETDATE()
)
GO

CREATE TABLE [dbo].[report] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [user_id] NVARCHAR(50) NOT NULL,
    [date_time] DATETIME NOT NULL,
    [bet] DECIMAL(18,4) NOT NULL DEFAULT 0,
    [chongzhi] DECIMAL(18,4) NOT NULL DEFAULT 0,
    [tixian] DECIMAL(18,4) NOT NULL DEFAULT 0,
    [caijin] DECIMAL(18,4) NOT NULL DEFAULT 0,
    [acount] DECIMAL(18,4) NOT NULL DEFAULT 0,
    [return_point] DECIMAL(18,4) NOT NULL DEFAULT 0,
    [return_point_other] DECIMAL(18,4) NOT NULL DEFAULT 0,
    [bet_tuandui] DECIMAL(18,4) NOT NULL DEFAULT 0,
    [chongzhi_tuandui] DECIMAL(18,4) NOT NULL DEFAULT 0,
    [tixian_tuandui] DECIMAL(18,4) NOT NULL DEFAULT 0,
    [caijin_tuandui] DECIMAL(18,4) NOT NULL DEFAULT 0,
    [acount_tuandui] DECIMAL(18,4) NOT NULL DEFAULT 0,
    [return_point_tuandui] DECIMAL(18,4) NOT NULL DEFAULT 0,
    [return_point_other_tuandui] DECIMAL(18,4) NOT NULL DEFAULT 0,
    [fenhong_tuandui] DECIMAL(18,4) NOT NULL DEFAULT 0
)
GO

-- bets: one table a month, lottery_bet_yyyyMM (CTableName.GetlotteryBetTableName() creates the current month's
-- table in each bet database the first time it is named; its columns are in CTableName.LOTTERY_BET_COLUMNS)

-- the current money-order table (CTableName.money_order()); monthly copies are money_order_yyyyMM
CREATE TABLE [dbo].[money_order] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [order_id] NVARCHAR(50) NOT NULL,
    [user_id] NVARCHAR(50) NOT NULL,
    [order_type] INT NOT NULL,
    [bet_order_id] NVARCHAR(50) NULL,
    [order_money] DECIMAL(18,4) NOT NULL DEFAULT 0,
    [user_money] DECIMAL(18,4) NOT NULL DEFAULT 0,
    [money_from] NVARCHAR(50) NULL,
    [order_bz] NVARCHAR(500) NULL,
    [is_xuxian] NVARCHAR(10) NULL,
    [status] NVARCHAR(10) NOT NULL DEFAULT N'是',
    [date_time] DATETIME NOT NULL DEFAULT GETDATE()
)
GO

-- CDBSystem_config.GetInfo(key): one value per key
CREATE TABLE [dbo].[system_config] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [config_key] NVARCHAR(100) NOT NULL UNIQUE,
    [config_value] NVARCHAR(MAX) NULL
)
GO

-- landing and static pages
CREATE TABLE [dbo].[system_about] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [code] NVARCHAR(50) NOT NULL,
    [title] NVARCHAR(200) NULL,
    [content] NVARCHAR(MAX) NULL
)
GO

CREATE TABLE [dbo].[lucky_activity] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [title_image_url] NVARCHAR(300) NULL,
    [content_image_url] NVARCHAR(300) NULL,
    [forward_url] NVARCHAR(300) NULL
)
GO

CREATE TABLE [dbo].[pt_menu] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [pt_menu_code] NVARCHAR(50) NOT NULL,
    [pt_menu_name] NVARCHAR(100) NULL
)
GO

CREATE TABLE [dbo].[pt_setting] (
    [pt_id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [pt_code] NVARCHAR(50) NULL,
    [pt_url] NVARCHAR(300) NULL,
    [pt_name] NVARCHAR(100) NULL,
    [pt_language] NVARCHAR(20) NULL,
    [pt_menu_code] NVARCHAR(50) NULL,
    [play_code] NVARCHAR(50) NULL,
    [play_name] NVARCHAR(100) NULL,
    [is_new] NVARCHAR(10) NULL,
    [is_hot] NVARCHAR(10) NULL,
    [status] NVARCHAR(10) NULL,
    [pt_sort] INT NULL,
    [click_count] INT NULL
)
GO

-- user/account: 收货地址登记（CDBRegister_record），每个用户一行
CREATE TABLE [dbo].[register_record] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [user_id] NVARCHAR(50) NOT NULL,
    [name] NVARCHAR(50) NULL,
    [phone] NVARCHAR(50) NULL,
    [address] NVARCHAR(500) NULL,
    [qq] NVARCHAR(50) NULL,
    [email] NVARCHAR(100) NULL,
    [remark] NVARCHAR(500) NULL,
    [date_time] DATETIME NOT NULL DEFAULT GETDATE()
)
GO

-- third-party game platforms
CREATE TABLE [dbo].[mg_menu] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [mg_menu_code] NVARCHAR(50) NOT NULL,
    [mg_menu_name] NVARCHAR(100) NULL
)
GO

CREATE TABLE [dbo].[mg_setting] (
    [mg_id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [mg_type] NVARCHAR(20) NOT NULL,
    [item_id] INT NOT NULL,
    [app_id] INT NOT NULL,
    [mg_name] NVARCHAR(100) NULL,
    [mg_url] NVARCHAR(300) NULL,
    [mg_menu_code] NVARCHAR(50) NULL,
    [is_new] NVARCHAR(10) NULL,
    [is_hot] NVARCHAR(10) NULL,
    [status] NVARCHAR(10) NULL,
    [mg_sort] INT NULL,
    [click_count] INT NULL
)
GO

-- money: 用户提交的转账入款申请（CDBMoney_receive），待人工核对入款
CREATE TABLE [dbo].[money_receive] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [user_id] NVARCHAR(50) NOT NULL,
    [bank_type] NVARCHAR(100) NULL,
    [acc_name] NVARCHAR(100) NULL,
    [acc_no] NVARCHAR(100) NULL,
    [amount] DECIMAL(18,4) NOT NULL DEFAULT 0,
    [trade_from] NVARCHAR(100) NULL,
    [status] NVARCHAR(10) NOT NULL DEFAULT N'否',
    [date_time] DATETIME NOT NULL DEFAULT GETDATE()
)
GO

-- money: 智付微信扫码充值的订单（CDBPayYolly），字段同充值服务的应答；PAYMENTNAME 为用户名，RSPSTATUS 1 未付 2 已入账
CREATE TABLE [dbo].[pay_yolly] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [guid] NVARCHAR(50) NOT NULL,
    [YOLLYID] NVARCHAR(100) NULL,
    [YOLLYCODE] NVARCHAR(200) NULL,
    [YOLLYFLOW] NVARCHAR(100) NULL,
    [YOLLYTIME] NVARCHAR(50) NULL,
    [RSPCODE] NVARCHAR(20) NULL,
    [RSPDESC] NVARCHAR(200) NULL,
    [RSPFLOWNUMBER] NVARCHAR(100) NOT NULL,
    [PRETRADECODE] NVARCHAR(500) NULL,
    [PAYMENTNAME] NVARCHAR(50) NULL,
    [PAYMENTAMOUNT] DECIMAL(18,4) NOT NULL DEFAULT 0,
    [PAYPRODUCTTYPECODE] NVARCHAR(50) NULL,
    [RSPSTATUS] NVARCHAR(10) NULL,
    [REMARK] NVARCHAR(200) NULL,
    [PEYMENTDATETIME] NVARCHAR(50) NULL,
    [REFUNDAMOUNT] NVARCHAR(50) NULL,
    [REFUNDDATETIME] NVARCHAR(50) NULL,
    [date_time] DATETIME NOT NULL DEFAULT GETDATE()
)
GO

-- lobby, messages, news, promotions: 优惠活动（CDBPromotion；status 是/否 上线与否，sort_id 小的在前）
CREATE TABLE [dbo].[promotion] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [title] NVARCHAR(200) NULL,
    [small_pic_url] NVARCHAR(300) NULL,
    [big_pic_url] NVARCHAR(300) NULL,
    [active_time] NVARCHAR(100) NULL,
    [active_object] NVARCHAR(100) NULL,
    [profile] NVARCHAR(500) NULL,
    [detail] NVARCHAR(MAX) NULL,
    [jump_url] NVARCHAR(300) NULL,
    [status] NVARCHAR(10) NOT NULL DEFAULT N'是',
    [sort_id] INT NOT NULL DEFAULT 0
)
GO

-- betting: chase tasks (追号) and their issues; each issue is also a bet row (order_id) in lottery_bet_yyyyMM
CREATE TABLE [dbo].[lottery_chase_task] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [task_id] NVARCHAR(50) NOT NULL,
    [user_id] NVARCHAR(50) NOT NULL,
    [lottery_type] INT NOT NULL,
    [lottery_play] INT NOT NULL,
    [lottery_content] NVARCHAR(MAX) NULL,
    [lottery_num] INT NOT NULL DEFAULT 0,
    [lottery_start_number] NVARCHAR(50) NULL,
    [lottery_stop_number] NVARCHAR(50) NULL,
    [lottery_total] DECIMAL(18,4) NOT NULL DEFAULT 0,
    [lottery_bet_money] DECIMAL(18,4) NOT NULL DEFAULT 0,
    [lottery_cancel_money] DECIMAL(18,4) NOT NULL DEFAULT 0,
    [is_continue] NVARCHAR(10) NOT NULL DEFAULT N'0',
    [is_xuxian] NVARCHAR(10) NULL,
    [task_status] NVARCHAR(10) NOT NULL DEFAULT N'否',
    [task_time] DATETIME NOT NULL DEFAULT GETDATE()
)
GO

CREATE TABLE [dbo].[lottery_chase] (
    [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [order_id] NVARCHAR(50) NOT NULL,
    [task_id] NVARCHAR(50) NOT NULL,
    [user_id] NVARCHAR(50) NOT NULL,
    [lottery_type] INT NOT NULL,
    [expect_number] NVARCHAR(50) NOT NULL,
    [bet_money] DECIMAL(18,4) NOT NULL DEFAULT 0,
    [bet_record] NVARCHAR(MAX) NULL,
    [bet_content] NVARCHAR(MAX) NULL,
    [status] NVARCHAR(10) NOT NULL DEFAULT N'否',
    [date_time] DATETIME NOT NULL DEFAULT GETDATE()
)
GO
