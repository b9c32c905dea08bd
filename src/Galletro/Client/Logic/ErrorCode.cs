/*
 * Turns a numeric server error code into display text. The nested enum lists the codes the client
 * knows about, and GetErrorStr uses a member's name as the key into TextManager's system strings.
 * When no text exists for that key, it falls back to a caller-supplied message or the generic
 * ERROR_NORMAL text. Known codes get their number appended in parentheses in that fallback, while
 * unknown codes are shown without a number.
 */
using Galletro.Client.Logic;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Galletro.Client.Core;

namespace Galletro.Client.Logic
{
    public class ErrorCode
    {
        /// <summary>
        /// Member names matter as much as values, because GetErrorStr looks up the name itself as a
        /// text key, so renaming a member loses its message unless the text table is renamed too.
        /// Values cluster by leading digits per area, such as 1000xx system, 1010xx and 1019xx
        /// account, 1030xx auth, 1020xx billing, 1040xx channel and 9010xx gift, plus a few shorter
        /// codes.
        /// </summary>
        public enum EmStageErrorCode
        {
            SYS_CONFIGURE_CODE = 100002, //系统配置错误
            SYS_ARGUMENT_CODE = 100009, //非法参数
            SYS_LACK_PARAM_CODE = 100100, //缺少必要参数
            SYS_PARAM_VALIDATE_FAILURE_CODE = 100101, //签名验证失败

            ACC_UNKOWN_CODE = 101000, //账号未知错误
            ACC_EXIST_CODE = 101001, //登录账号存在
            ACC_NOT_EXIST_CODE = 101002, //登录账号不存在
            ACC_PWD_ERROR_CODE = 101003, //账号登录密码错误
            ACC_STATUS_FREEZE_CODE = 101004, //账号冻结，被封禁
            ACC_BILL_FREEZE_CODE = 101005, //计费状态暂停，如欠费
            ACC_REGIST_INFO_ERROR_CODE = 101007, //注册信息错误
            ACC_EMAIL_FORMATTER_CODE = 101008,//Email格式错误
            ACC_REGIST_ACC_FORMAT_CODE = 101009,//账号格式错误
            ACC_REGIST_RPASSWORD_NOT_SAME_CODE = 101011,//密码与确认密码不同
            ACC_BIND_ACTIVATION_CODE_FAILD_CODE = 101012,//绑定激活码失败
            ACC_NOT_REPEAT_BIND_ACTIVATION_CODE = 101013, //避免重复绑定激活码
            ACC_register_ERROR_CODE = 101099, //账号注册请求出错
            ACC_register_SUCCESS_CODE = 101100, //账号注册成功

            ACC_LOGIN_LOGINING = 101900,//正在登陆
            ACC_X_AUTH_FAILURE_CODE = 101901, //未认证
            ACC_BILL_BALANCE_NOT_ENOUGH_CODE = 101902, //账户余额不足
            
            AUTH_FAILURE_CODE = 103000, //认证错误
            AUTH_ACC_NOT_FOUND_CODE = 103001, //账号不存在
            AUTH_LOGIN_FAILURE_CODE = 103002, //认证登录失败
            AUTH_PREVENT_ENTRY_CODE = 103003, //防沉迷不让进
            AUTH_CREDENTIAL_VALIDATE_CODE = 103004, //凭证验证失败
            AUTH_TICKET_INVALID_CODE = 103005, //验票失效
            AUTH_AUTHORIZE_FAILURE_CODE = 103006, //认证授权失败
            AUTH_SERVICE_UNAUTHORIZE_CODE = 103007, //服务没有授权
            AUTH_WHITELIST_LIMIT_CODE = 103010, //白名单限制
            AUTH_OPENTIME_LIMIT_CODE = 103011, //开服时间限制

            DOSS_ACCOUNT_SERVER_LIMIT = 10002, //超出最大在线，且当前账号没有帮权限
            DOSS_ACCOUNT_WHITELIST_LIMIT = 10003, //白名单限制
            DOSS_SERVER_MAINTENANCE_LIMIT = 10005, //服务器维护中

            BILL_UNKOWN_CODE = 102000, //计费未知错误
            BILL_ORDER_NOT_PAY_CODE = 102001, //订单未支付
            BILL_ORDER_RELATIONSHIP_EXIST_CODE = 102002, //订单支付的已存在
            BILL_ORDER_NOT_EXIST_CODE = 102003, //订单不存在
            BILL_ORDER_PARYED_CODE = 102004, //订单重复支付
            BILL_ORDER_OWNER_CODE = 102005, //订单玩家信息不吻合
            BILL_ORDER_PRICE_CODE = 102006, //价格不匹配
            BILL_ORDER_STATUS_CODE = 102007, //订单状态不允许
            BILL_ITEMS_NOT_EXIST_CODE = 102008, //物品不存在
            BILL_ITEMS_EXPIRED_CODE = 102009, //物品秒杀过期
            BILL_ITEMS_NOT_SALE_CODE = 102010, //物品不允许入售
            BILL_ITEMS_PRICE_NOT_MATCH_CODE = 102011, //物品价格不匹配
            BILL_RULE_NOT_EXIST_CODE = 102012, //规则不存在
            BILL_ORDER_COMPLETED_CODE = 102013, //订单已完成
            BILL_ORDER_CANCLED_CODE = 102014, //订单已作废
            BILL_ORDER_DELIVERED_CODE = 102015, //订单已发货
            BILL_ORDER_NOT_DELIVERED_CODE = 102016, //订单无发货
            BILL_TRADE_VALIDATE_CODE = 102017, //交易号验证错误
            BILL_TRADE_FAILUER_CODE = 102018, //交易失效或关闭
            BILL_TRADE_DOING_CODE = 102019, //处理中
            BILL_TRADE_WAIT_BUYER_PAY_CODE = 102020, //交易未支付
            BILL_TRADE_REPEAT_PURCHASE_CODE = 102021, //不可重复玩家
            BILL_ORDER_RDELIVERED_CODE = 102007, //该女神已存在

            CHANNEL_UNKOWN_CODE = 104000, //渠道未知错误
            CHANNEL_NOT_EXIST_CODE = 104001, //渠道不存在
            CHANNEL_AUTH_CODE = 104002, //渠道认证失败
            CHANNEL_NOT_SUPPORT_PAY_CODE = 104003, //渠道不支持此平台支付

            GIFT_UNKOWN_CODE = 901000, //礼包未知错误
            GIFT_CODE_NOT_FOUND_CODE = 901001, //礼品码不存在
            GIFT_CODE_STATUS_CODE = 901002, //礼品码状态错误
            GIFT_CODE_USE_NOT_START_CODE = 901003, //礼品码使用期未开始
            GIFT_CODE_USE_AREADY_END_CODE = 901004, //礼品码使用期已截止
            GIFT_STATUS_CODE = 901005, //礼品状态错误
            GIFT_ACC_LIMIT_CODE = 901006, //礼品账户限制
            GIFT_ROLE_LIMIT_CODE = 901007, //礼品角色限制
            GIFT_SERVICE_LIMIT_CODE = 901008, //礼品服务限制
            GIFT_CHANNEL_LIMIT_CODE = 901009, //礼品渠道限制
            GIFT_SIGN_TIME_LIMIT_CODE = 901010, //账户使用时间超限
            GIFT_BATCH_LIMIT_CODE = 901011, //礼包批次超限
            NAMEERROR = 21109, //昵称错误
        }

        // 获取错误字符串
        public static string GetErrorStr(int code, string normalStr = "")
        {
            // IsDefined works on the raw int because the enum's underlying type is int; a value
            // not listed, such as 999, goes straight to the fallback at the bottom.
            bool bOk = Enum.IsDefined(typeof(EmStageErrorCode), code);
            if (bOk)
            {
                // For 101003 this yields "ACC_PWD_ERROR_CODE", which is then used as the text key.
                string sysErrorCode = Enum.GetName(typeof(EmStageErrorCode), code);
                if (TextManager.HasSysString(sysErrorCode))
                {
                    return TextManager.GetSysString(sysErrorCode);
                }

                // Known code without its own text: with normalStr "Login failed" and code 101003
                // the result is "Login failed (101003)"; with no normalStr the generic
                // ERROR_NORMAL text takes its place.
                if (string.IsNullOrEmpty(normalStr))
                {
                    return string.Format("{0} ({1})", TextManager.GetSysString("ERROR_NORMAL"), code);
                }

                return string.Format("{0} ({1})", normalStr, code);
            }

            // Unknown codes never show the number, only the caller's message or the generic text.
            if (string.IsNullOrEmpty(normalStr))
            {
                return TextManager.GetSysString("ERROR_NORMAL");
            }

            return normalStr;
        }
    }
}
