/*
 * Defines the named value sets shared across the program as enums nested in Enums: tab pages,
 * order and payment states, print kinds, print-queue formats, button actions and configuration
 * keys. Many members carry a Description attribute whose text is a display label. DescriptionAttr
 * in EnumsTools reads that label back and falls back to the member name when there is none.
 * BtnFunction and PrintType are also recovered from strings by member name through ToBtnEnum and
 * ToPrintTypeEnum, so their member names act as string keys. FormatConfigKey turns a ConfigKey
 * into text with hyphens in place of underscores.
 */
namespace DORVOLIO
{
    using System.ComponentModel;

    /// <summary>
    /// Serves as a container: it has no fields or instance members, only nested enums and one
    /// static helper, so each enum is referenced as Enums.Name.
    /// </summary>
    public class Enums
    {
        /// <summary>
        /// Members have no explicit values, so they number from 0 in declaration order, and a
        /// default OrderStatus holds the first one.
        /// </summary>
        public enum OrderStatus
        {
            结账中,
            服务中
        }

        public enum ExecSQLs
        {
            SaveToHistory
        }

        /// <summary>
        /// Numbers are fixed explicitly from 0 to 8, so moving lines does not renumber them;
        /// DescriptionAttr on Order, for example, returns "点餐".
        /// </summary>
        public enum TabPages
        {
            [Description("餐桌")] Desk = 0,
            [Description("点餐")] Order = 1,
            [Description("菜单")] Products = 2,
            [Description("订单")] AppOrder = 3,
            [Description("编辑客户")] Customers = 4,
            [Description("报表")] Reports = 5,
            [Description("功能")] QuickFunctions = 6,
            [Description("设置")] Configs = 7,
            [Description("键盘")] OSK = 8
        }

        /// <summary>
        /// Explicit values 0 to 3 keep each payment kind's number stable; Cash is value 0 and so
        /// also the default.
        /// </summary>
        public enum PayFormats
        {
            Cash = 0,
            VISA = 1,
            PayOthers = 2,
            Vouchers = 3
        }

        /// <summary>
        /// ToPrintTypeEnum parses text into these members by exact name, so renaming a member
        /// breaks any text that still uses the old name; text that fails to parse yields ticket,
        /// value 0.
        /// </summary>
        public enum PrintType
        {
            [Description("整单")] ticket = 0,
            [Description("自动")] auto = 1,
            [Description("日报表")] DayReport = 2,
            [Description("催菜")] dish = 3,
            [Description("厨单")] cook = 4,
            [Description("厨单II")] cookII = 5,
            [Description("酒水单")] bar = 6,
            [Description("请求服务员帮助")] help = 7,
            [Description("我要上天")] god = 8,
            [Description("专用发票打印机")] invoice1 = 9,
            [Description("重打单据")] reprint = 10
        }

        /// <summary>
        /// Values run without gaps from 0 to 21, with 无 as 0 and thus the default; the numbered 厨单
        /// members take 11 to 15 and the 吧单 members 16 to 20.
        /// </summary>
        public enum 打印队列格式
        {
            无 = 0,
            CPCL二维码 = 1,
            CPCL标签 = 2,
            Escpos二维码 = 3,
            Escpos标签 = 4,
            条码A4 = 5,
            条码专业打印机 = 6,
            结账单A4 = 7,
            结账单TicketBaiA4 = 8,
            结账单 = 9,
            结账单TicketBai = 10,
            厨单1 = 11,
            厨单2 = 12,
            厨单3 = 13,
            厨单4 = 14,
            厨单5 = 15,
            吧单1 = 16,
            吧单2 = 17,
            吧单3 = 18,
            吧单4 = 19,
            吧单5 = 20,
            开钱箱 = 21
        }

        /// <summary>
        /// Implicitly numbered 0 to 2 in declaration order, with 默认 as 0.
        /// </summary>
        public enum PayModes
        {
            默认,
            分单,
            打印预览
        }

        /// <summary>
        /// ToBtnEnum maps text back to a member by its exact, case-sensitive name, so these names
        /// must match what callers pass. Unmatched text yields flpDesk, the first member and value
        /// 0, which makes an unknown action indistinguishable from flpDesk. Adding a member
        /// anywhere but the end renumbers every member after it.
        /// </summary>
        public enum BtnFunction
        {
            flpDesk,
            OrderDiscount,
            OrderDiscountOK,
            OrderDiscountPercentOK,
            refreshOrder,
            ChangeDesk,
            ChangeInvoiceNo,
            Pers,
            PersOK,
            Back2Desk,
            flpCategory,
            flpOrdersMenuSerch,
            ConfigSerch,
            flpOrders,
            btnAddmenu,
            btnMinusmenu,
            btnPopupOrderRemark,
            btnPopupOrderRemarkMonitor1,
            btnPopupOrderRemarkMonitor2,
            CleanOrder,
            CancelDesk,
            MenuEditSerch,
            CategoryEditSelect,
            CategoryAdd,
            CategoryDel,
            MenuAdd,
            MenuDel,
            CusGroupSelect,
            CusGroupNameAdd,
            CustomerAdd,
            CustomerDel,
            CustomerSerch,
            ReportDaySelect,
            Excel,
            printTicket,
            printTicketTaskList,
            btnTscLabel,
            preTicket,
            Cajon,
            selectDay,
            flpPay,
            btnInvoice,
            btnInvoice2,
            btnSplitTicket,
            sql,
            RePrint,
            DeskSerch,
            ModifyInvoiceDates
        }

        /// <summary>
        /// No explicit values: each key's number is its position from 0, so inserting a key
        /// mid-list shifts every later number. Some Description texts begin with a tab character,
        /// which DescriptionAttr returns unchanged; tel yields "\t电话" while T_Phone yields "电话"
        /// without it.
        /// </summary>
        public enum ConfigKey
        {
            [Description("\t打印机")] Printer,
            [Description("\t客户资料锁定")] statedisabled,
            [Description("\t电话")] tel,
            [Description("\t地址")] adress,
            [Description("地图网址")] adressMap,
            [Description("网站名称")] SiteName,
            [Description("厨单打印机")] PrinterCook,
            [Description("吧台打印机")] PrinterBar,
            [Description("显示餐台")] ShowDesk,
            [Description("厨单打印菜名II")] CookTicketPrnName2,
            [Description("启用半份菜")] OrderHalfServing,
            [Description("打印")] PrintEnable,

            [Description("店名")] T_CompanyName,
            [Description("店名II")] T_CompanyName2,

            [Description("税号")] T_TaxNumber,
            [Description("税号前缀")] T_TaxNumberStr,
            [Description("地址")] T_Address,
            [Description("城市")] T_City,
            [Description("地区")] T_Region,
            [Description("邮编")] T_PostalCode,
            [Description("票脚")] T_foot_txt,
            [Description("票脚2")] T_foot_txt2,
            [Description("票脚3")] T_foot_txt3,
            [Description("电话")] T_Phone,

            [Description("收款开钱箱")] PrintCajonEnable,
            [Description("非收款开钱箱")] PrintCajonEnable2,
            [Description("版本")] Ver,
            [Description("km800")] km800,

            [Description("厨单只打印*号前的文字")] PrintCookTicketOnlyFirstPart,

            [Description("餐桌二维码")] QRCodeDeskEnable,
            [Description("餐桌二维码TOKEN")] QRCodeDeskTOKEN,
            [Description("店内二维码")] QRCodeInsideEnable,
            [Description("店内二维码TOKEN")] QRCodeInsideTOKEN,

            [Description("厨单分开打印")] PrinterCookSplit,
            [Description("厨单打印机II")] PrinterCookII,
            [Description("厨单复制打印到厨单打印机II")] PrinterCopyToCookII,

            [Description("小票自定义-桌号")] PrintStrDesk,
            [Description("小票自定义-电话")] PrintStrTel,
            [Description("小票自定义-日期")] PrintStrDate,
            [Description("小票自定义-日期格式")] PrintStrDateFormat,
            [Description("小票自定义-发票")] PrintStrInvoice,
            [Description("小票自定义-收据")] PrintStrReceipt,
            [Description("小票自定义-正式发票")] PrintStrInvoiceWithClientInfo,
            [Description("小票自定义-数量")] PrintStrQty,
            [Description("小票自定义-菜名")] PrintStrDescription,
            [Description("小票自定义-售价")] PrintStrPrice,
            [Description("小票自定义-小计")] PrintStrSubtotal,
            [Description("小票自定义-税%")] PrintStrTaxRate,
            [Description("小票自定义-税")] PrintStrTax,
            [Description("小票自定义-不含税")] PrintStrExcludingTax,
            [Description("小票自定义-合计")] PrintStrTotal,
            [Description("打印抬头")] PrintTitleEnable,
            [Description("打印税率信息")] PrintTaxEnable,
            [Description("专用发票打印机")] PrinterInvoice,
            [Description("专用发票有抬头启用另一套票号")] PrintInvoiceNoSerial2Enable,


            [Description("小票自定义-折扣")] PrintStrDiscount,

            [Description("手改发票号")] ModInvoiceNoEnable,
            [Description("厨单字体特大")] PrintCookFontSizeBig,
            [Description("专用发票号前缀")] InvoiceIILabel,
            [Description("小票自定义-外卖")] PrintStrDelivery,
            [Description("日报表延迟(次日5时前都算当天帐)")] ReportDelay5h,
            [Description("本地电话号码长度")] LocalPhoneNumberLength,
            [Description("默认外卖客户分组")] DefaultCusGroup,
            [Description("外卖打印两份")] PrintDoubleDeliveryTicket,
            [Description("授权码")] AutCode,
            [Description("ExpiredDate")] ExpiredDate,
            [Description("使用打印队列")] UseTaskListPrint,
            [Description("餐单排序使用分组")] OrderByPrintGroup,
            [Description("启用传菜模块")] EnableTransferModule,
            [Description("启用厨房显示器模块")] EnableCookMonitorModule,

            [Description("未登录不能减菜")] EnableCannotReduceWithoutLoggingIn,
            [Description("FreeRes 令牌")] FreeResKey,
            [Description("小票自定义-折前合计")] PrintStrTotalEarly,
            [Description("记录销单")] logCancelOp,
            [Description("图片")] enablePhoto,
            [Description("月报表显示收款方式")] reportHistoryWithRecivedDetails,
            [Description("小票自定义-货币")] PrintStrCurrency,
            [Description("厨单打印份数")] CookTicketCopy,

            [Description("锁定密码")] AdminPW,
            [Description("厨单只打印*号后的文字")] PrintCookTicketOnlyLastPart,
            [Description("帐单只打印*号前的文字")] PrintTicketOnlyFirstPart,
            [Description("帐单只打印*号后的文字")] PrintTicketOnlyLastPart,
            [Description("开单显示菜号")] OrderMenuShowCodes,
            [Description("开单默认菜号排序")] OrderMenuOrderByCode,
            [Description("打印取餐号")] PrintPickupNumber,
            [Description("打印取餐号文本")] PrintPickupNumberStr,

            [Description("重打单据")] RePrintTicket,
            [Description("允许退单")] EnableReturnProducts,
            [Description("显示搜索条")] ShowSearchBar,
            [Description("搜索菜使用前端匹配")] SearchWithPrix,
            [Description("启用快速点餐")] QuicklyOrder,
            [Description("启用Freekey")] FreekeyTimer,

            [Description("电子发票授权码")] EInvoiceCode,
            [Description("TicketBAI授权码")] TicketBAICode,
            [Description("TicketBAI的API地址")] TicketBAI_API,
            [Description("默认税率(%)")] DefaultTax
        }

        /// <summary>
        /// Uses the member name, not its number, and replaces every underscore: T_foot_txt2 becomes
        /// "T-foot-txt2" and TicketBAI_API becomes "TicketBAI-API", while Printer passes through
        /// unchanged.
        /// </summary>
        public static string FormatConfigKey(ConfigKey key)
        {
            return key.ToString().Replace("_", "-");
        }
    }
}
