/*
 * Builds fixed-width receipt-printer text for a daily report of paid orders, sends order, invoice
 * and report printing to the right routine by print type, assigns invoice (FacturaID) or
 * delivery-note (AlbaranID) numbers to orders, and serves product queries and edits. The report
 * path loads data through LoadReport, then picks the printer and its line width through 选择打印机 and
 * 打印机每行字数. It then assembles head, header, detail rows, totals and footer, and passes the text to
 * the preview callback. Printing over ESC/POS happens only when that callback returns false. All
 * database work goes through Startup.fsql or SQL_quiry1, and settings come from G and the
 * GetConfig helpers.
 */
using DORVOLIO.Models.Dto;
using DORVOLIO.Models.Restaurant;
using DORVOLIO.Services;
using FreeSql;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DORVOLIO.FreeRes
{
    /// <summary>
    /// 餐厅服务。
    /// </summary>
    public partial class Rservice
    {
        #region 商店日结
        /// <summary>
        /// 按照日期打印日报。
        /// </summary>
        /// <param name="prntype">打印机类型，一般打印到收据打印机。</param>
        /// <param name="打印选项">打印选项，意义不大。</param>
        /// <param name="orderDate1">哪一天。</param>
        /// <param name="打印预览">打印预览动作。</param>
        /// <returns>日报文本。</returns>
        public string PrintDayReport(EnumsRes.PrintType prntype, PrintOptions 打印选项, DateTime orderDate1, Func<string, string, string, bool> 打印预览)
        {
            // Only orders with status "已结账" on the given day are requested, with no end date. The
            // remaining flags are copied from G, so IsReportHistory decides whether LoadReport
            // reads history or today's data.
            ReportOptions 报表选项 = new ReportOptions
            {
                Status = "已结账",
                OrderDate1 = orderDate1,
                OrderDate2 = "",
                IsOrderListOnlyApp = G.isOrderListOnlyApp,
                IsReportMounth = G.isReportMounth,
                IsReportHistory = G.isReportHistory,
                IsReportHistoryByDay = G.isReportHistoryByDay,
            };

            // LoadReport always puts exactly one entry in ResReportTotal, and the totals section
            // below relies on that by calling First().
            ResReportFull 日报数据 = LoadReport(报表选项);
            string ticket_txts; // 最终款式

            // These are defaults that 选择打印机 overwrites. Passing false keeps the printer chosen by
            // print type instead of the invoice printer.
            string PrintTypeStr = "";
            string Printer = G.CFG_Printer;
            int PrinterLineWords = 48;
            选择打印机(prntype, false, ref PrintTypeStr, ref Printer, ref PrinterLineWords);

            // Both rules are exactly one printer line wide: 48 '=' or '-' on a default printer, 24
            // on a halved one.
            string line0 = "=";
            line0 = line0.PadRight(PrinterLineWords, '=') + Environment.NewLine;
            string line = "-";
            line = line.PadRight(PrinterLineWords, '-') + Environment.NewLine;
            string head = "";
            string head2 = "";
            string dateLine;
            string headLine = "";
            string guid = "";
            string companyName = "";
            // 小票抬头 fills head and head2. guid and companyName are passed as empty strings.
            小票抬头(打印选项, ref head, ref head2, guid, companyName);

            // The printed date is the moment of printing, not orderDate1, so the report day itself
            // does not appear in the header.
            string orderDate = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");

            // head2 fills a whole line and is followed by a blank line.
            head2 = head2.PadRight(PrinterLineWords, ' ') + Environment.NewLine + Environment.NewLine;
            dateLine = "Fecha: " + orderDate;

            dateLine = dateLine.PadRight(PrinterLineWords, ' ') + Environment.NewLine;
            // With no Head, headLine stays empty and the padding below turns it into a blank
            // full-width line.
            if (打印选项.Head != null)
            {
                headLine = 打印选项.Head;
            }

            headLine = headLine.PadRight(PrinterLineWords, ' ') + Environment.NewLine;

            // head is kept out of header because PrnTicket takes it as a separate argument. It is
            // joined back in front only in the returned text.
            string header = line0;

            header += head2;
            header += dateLine;
            header += headLine;
            if (!string.IsNullOrWhiteSpace(打印选项.InvoiceInfo))
            {
                // Invoice info is framed by two dash rules and followed by a blank line.
                header += line + 打印选项.InvoiceInfo + line + Environment.NewLine;
            }

            // 订单详情
            string detailsHeader = "";
            char fillChar = ' ';
            // The invoice column takes what the 23-character date and 10-character subtotal leave:
            // 15 characters on a 48-wide printer, and none on a printer narrower than 33, such as
            // a half-width one of 24.
            int invoiceChars = Math.Max(0, PrinterLineWords - 23 - 10);
            detailsHeader += "Fecha ".PadRight(23, fillChar); detailsHeader += "Factura ".PadRight(invoiceChars, fillChar);
            detailsHeader += "Subtotal".PadLeft(10, fillChar); detailsHeader += Environment.NewLine;

            detailsHeader += line;
            string details = detailsHeader;

            // Each report entry becomes one row: a date, an invoice number and a subtotal.
            foreach (var item in 日报数据.ResReport)
            {
                // PadRight never truncates, so a date string longer than 23 characters pushes the
                // other columns right.
                details += item.OrderDateStrES.PadRight(23, fillChar);
                // An electronic invoice number is preferred. Otherwise FacturaID is used, and the
                // column is left empty when both are missing.
                string inv = !string.IsNullOrWhiteSpace(item.EInvoiceNumber) ? item.EInvoiceNumber : (item.FacturaID?.ToString() ?? "");
                // The width is measured in bytes of the default encoding, not in characters, so a
                // multi-byte character counts once for each of its bytes.
                int invlen = System.Text.Encoding.Default.GetByteCount(inv);
                if (invlen > invoiceChars)
                {
                    // Too-long numbers are cut to invoiceChars bytes and decoded back, and any '?'
                    // is turned into a space. With a width of 15, "FAC-000000012345" becomes
                    // "FAC-00000001234".
                    char[] charBuffer = System.Text.Encoding.Default.GetChars(System.Text.Encoding.Default.GetBytes(inv), 0, invoiceChars);
                    inv = new string(charBuffer).Replace("?", " ");
                }
                else
                {
                    // Here invlen is at most invoiceChars, so the pad width is never negative. For
                    // example, "42" on a width of 15 gets 13 spaces.
                    string pad = "";
                    try
                    {
                        // Pads to the column width, so a number of exactly that width gets no
                        // padding.
                        pad = pad.PadRight(invoiceChars - invlen, fillChar);

                    }
                    catch
                    {
                        try
                        {
                            pad = pad.PadRight(invoiceChars - invlen, fillChar);

                        }
                        catch
                        {


                        }
                    }

                    inv += pad;
                }
                details += inv;

                // N2 formats with the current culture's separators. Under en-US, 1234.5 becomes
                // "1,234.50", right-aligned in 10 characters.
                details += item.SubTotal.ToString("N2").PadLeft(10, fillChar);
                details += Environment.NewLine;
            }
            details += line;

            // 小票环脚
            string footer = 票脚(打印选项, "");

            string 汇总 = "";
            // The payment-method breakdown is printed only when PrintOrder_Total_StaticIVA is set.
            // It reads the single total entry.
            if (GetConfigBool(EnumsRes.ConfigKey.PrintOrder_Total_StaticIVA) == true)
            {
                汇总 += "Cash       " + 格式化金额(日报数据.ResReportTotal.First().Cash) + Environment.NewLine;
                汇总 += "VISA       " + 格式化金额(日报数据.ResReportTotal.First().VISA) + Environment.NewLine;
                汇总 += "Otros      " + 格式化金额(日报数据.ResReportTotal.First().PayOthers) + Environment.NewLine;
                汇总 += "Tic. Res.  " + 格式化金额(日报数据.ResReportTotal.First().Vouchers) + Environment.NewLine;
            }

            // Tax and base are split from the gross total at the rate the label prints. At 10%, a
            // total of 110.00 gives Iva 10.00 and Base 100.00.
            int iva = GetConfigInt(EnumsRes.ConfigKey.PrintOrder_Total_IVA, 10);
            // iva is promoted to decimal, so the split is not rounded until N2. At 21%, a total of
            // 100.00 prints Iva 17.36 and Base 82.64, which still add up to 100.00.
            汇总 += "Iva(" + iva + "%)   " + 格式化金额(日报数据.ResReportTotal.First().SubTotal * iva / (100 + iva)) + Environment.NewLine;
            汇总 += "Base      " + 格式化金额(日报数据.ResReportTotal.First().SubTotal * 100 / (100 + iva)) + Environment.NewLine;
            汇总 += "TOTAL     " + 格式化金额(日报数据.ResReportTotal.First().SubTotal) + Environment.NewLine;

            // The full text has a blank line between the totals and the footer.
            ticket_txts = head + header + details + 汇总 + Environment.NewLine + footer;

            // 打印预览
            bool success = 打印预览(ticket_txts, null, null);

            // A true result means the preview handled the ticket. On false, the parts are printed
            // directly on the chosen printer.
            if (!success)
            {
                // 打印
                DORVOLIO.Services.Printer_ESC_POS.PrnTicket(head, header, details, 汇总, footer, Printer, "9100", true, true, false, 0, null);
            }
            // The text is returned whether or not it was sent to the printer.
            return ticket_txts;
        }
        /// <summary>
        /// 选择打印机 sets the printer name and type label from prntype. When 专用发票打印机 is true, both are
        /// replaced by the invoice printer and its label. The line width is then derived from
        /// whichever printer won.
        /// </summary>
        private void 选择打印机(EnumsRes.PrintType prntype, bool 专用发票打印机, ref string PrintTypeStr, ref string Printer, ref int PrinterLineWords)
        {
            Printer = ConventPrinterName(prntype);

            try
            {
                // If prntype's description cannot be read, the label falls back to the Order
                // type's description.
                PrintTypeStr = prntype.DescriptionAttr<EnumsRes.PrintType>();
            }
            catch (Exception)
            {
                PrintTypeStr = EnumsRes.PrintType.Order.DescriptionAttr();
            }

            if (专用发票打印机)
            {
                Printer = G.CFG_PrinterInvoice;
                PrintTypeStr = EnumsRes.PrintType.Invoce.DescriptionAttr();
            }

            // The width is computed after any invoice override, so a width written in the invoice
            // printer's name takes effect.
            PrinterLineWords = 打印机每行字数(Printer, PrinterLineWords, prntype);
        }
        /// <summary>
        /// Cook and CookChange share the cook printer, while CookII and Bar have their own. Every
        /// other type, including Report and Order, goes to the main printer.
        /// </summary>
        private string ConventPrinterName(EnumsRes.PrintType prntype)
        {
            string ret;
            switch (prntype)
            {
                case EnumsRes.PrintType.Cook:
                case EnumsRes.PrintType.CookChange:
                    ret = G.CFG_PrinterCook;
                    break;
                case EnumsRes.PrintType.CookII:
                    ret = G.CFG_PrinterCookII;
                    break;
                case EnumsRes.PrintType.Bar:
                    ret = G.CFG_PrinterBar;
                    break;
                default:
                    ret = G.CFG_Printer;
                    break;
            }

            return ret;
        }
        private int 打印机每行字数(string Printer, int PrinterLineWords, EnumsRes.PrintType prntype)
        {
            // A colon after the first character means the name carries its width. "POS:42" splits
            // into two parts and uses 42, while "POS:9100:42" uses the third part, 42. A name
            // starting with ':' takes the else branch, and a non-numeric part makes
            // Convert.ToInt32 throw.
            if (Printer.IndexOf(":") > 0)
            {
                string[] arrayPrinter = Printer.Split(':');
                PrinterLineWords = System.Convert.ToInt32(arrayPrinter.Length <= 2 || arrayPrinter[2] == null ? (arrayPrinter.Length <= 1 || arrayPrinter[1] == null ? (object)PrinterLineWords : (object)arrayPrinter[1]) : (object)arrayPrinter[2]);
            }
            else
            {
                // Without a width in the name, the width is halved only when
                // PrinterLineWordsHalf_Auto is on and the type is CookChange, CookII or Bar; Cook
                // is not halved. Integer division makes 48 into 24 and 45 into 22.
                if (GetConfigBool(EnumsRes.ConfigKey.PrinterLineWordsHalf_Auto) && (prntype == EnumsRes.PrintType.CookChange || prntype == EnumsRes.PrintType.CookII || prntype == EnumsRes.PrintType.Bar))
                {
                    PrinterLineWords = PrinterLineWords / 2;
                }
            }

            return PrinterLineWords;
        }
        /// <summary>
        /// 格式化金额，用于输出到小票打印机。
        /// </summary>
        /// <param name="value">原始金额。</param>
        /// <returns>右对齐且补齐为9字符长的文本。</returns>
        public string 格式化金额(decimal value)
        {
            // Uses the current culture. 1234.5 gives "1,234.50", padded to " 1,234.50". Longer
            // amounts are not truncated.
            return value.ToString("N2").PadLeft(9, ' ');
        }
        /// <summary>
        /// 免税自动编号。
        /// </summary>
        public bool PrintAuto(int OrderID, bool visa = false, bool prntxtInvoice = false, int miniFace = 100)
        {
            // Returns true only when this call gives the order a FacturaID. It returns false when
            // the order already has one, when it gets a delivery-note number or nothing, and on
            // any exception.
            try
            {
                string strInvoiceII = "";
                // At the default miniFace of 100, the visa path is forced: any order without an
                // invoice number gets one directly.
                if (miniFace == 100) visa = true;
                int? existingFacturaID = null;

                bool isInvoiceII = false;

                if (GetConfigBool(EnumsRes.ConfigKey.单发票模式))
                {
                    if (prntxtInvoice)
                    {
                        //II
                        isInvoiceII = true;
                        // In printed second-invoice mode an existing invoice counts only when it
                        // also carries a label.
                        existingFacturaID = Startup.fsql.Select<DORVOLIO.Models.Restaurant.ResOrders>()
                                                .Where(a => a.OrderID == OrderID && a.FacturaID > 0 && a.InvoiceLabel.Length > 0)
                                                .First(a => a.FacturaID);
                        // The label comes from configWeb, with single quotes doubled so it can sit
                        // inside an SQL string literal. It becomes a ",InvoiceLabel=..." fragment
                        // appended to the UPDATE's SET list.
                        strInvoiceII = SQL_quiry1("SELECT kevalue FROM configWeb where keyname = 'InvoiceIILabel'");
                        strInvoiceII = (isInvoiceII ? ",InvoiceLabel='" + (strInvoiceII ?? "").Replace("'", "''") + "'" : "");
                    }
                    else
                    {
                        // Outside the labelled series, any positive FacturaID counts as an
                        // existing invoice. The HasValue checks below treat null as no invoice.
                        existingFacturaID = Startup.fsql.Select<DORVOLIO.Models.Restaurant.ResOrders>()
                                                .Where(a => a.OrderID == OrderID && a.FacturaID > 0)
                                                .First(a => a.FacturaID);
                    }
                }
                else
                {
                    existingFacturaID = Startup.fsql.Select<DORVOLIO.Models.Restaurant.ResOrders>()
                                            .Where(a => a.OrderID == OrderID && a.FacturaID > 0)
                                            .First(a => a.FacturaID);
                }

                // The visa path never looks at AlbaranID. The next number is max+1, counted over
                // all orders or only labelled ones for the second series, and an empty table
                // yields 1.
                if (visa)
                {
                    if (!existingFacturaID.HasValue)
                    {
                        string strFID = @"SELECT case when max(FacturaID) is null then 0 else max(FacturaID) end +1 FROM Orders";
                        if (isInvoiceII) strFID = @"SELECT case when max(FacturaID) is null then 0 else max(FacturaID) end +1 FROM Orders where DATALENGTH(InvoiceLabel)>0";

                        SQL_quiry1(string.Format("Update Orders set FacturaID=({0}) {1} where OrderID={2}", strFID, strInvoiceII, OrderID));

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

                // Albaran is computed only by the unlabelled invoice branch below, which does not
                // write it; the delivery-note path computes its number inside its UPDATE.
                int? Albaran = 0;

                // An existing delivery-note number means the order was already settled that way.
                int? AlbaranOld = Startup.fsql.Select<DORVOLIO.Models.Restaurant.ResOrders>()
                        .Where(a => a.OrderID == OrderID && a.AlbaranID > 0)
                        .First(a => a.AlbaranID);

                // Only orders with neither kind of number go on to the daily quota check.
                if (!AlbaranOld.HasValue && !existingFacturaID.HasValue)
                {
                    // Both totals cover orders in "结账中" or "已结账" whose RequiredDate falls on the
                    // server's current date. Style 23 compares only the date part. The second
                    // total keeps only orders with a FacturaID.
                    decimal TodayBill = Convert.ToDecimal(SQL_quiry1(@"SELECT   case when sum( SubTotal)is null then 0 else sum( SubTotal) end FROM Orders where ([Status]='结账中' or [Status]='已结账') and CONVERT(varchar(100), RequiredDate, 23) =CONVERT(varchar(100), GETDATE (), 23)"));
                    decimal TodayFacBill = Convert.ToDecimal(SQL_quiry1(@"SELECT  case when sum( SubTotal)is null then 0 else sum( SubTotal) end   FROM Orders where ([Status]='结账中' or [Status]='已结账') and FacturaID<>0 and CONVERT(varchar(100), RequiredDate, 23) =CONVERT(varchar(100), GETDATE (), 23)"));

                    // With 300.00 billed today and 90.00 already invoiced, this gives 30. If
                    // today's total is zero, the decimal division throws and the outer catch
                    // returns false.
                    decimal invoicedPercent = (TodayFacBill / TodayBill) * 100;

                    // Below miniFace, the order gets an invoice number. At or above it, the order
                    // gets a delivery-note number instead. With 30 against miniFace 40, it is
                    // invoiced.
                    if (invoicedPercent < miniFace)
                    {
                        // The number written first by FreeSql is counted over all orders, or, in
                        // the branch below, only over labelled ones. The raw UPDATE then replaces
                        // it.
                        int newFID = 1 + Startup.fsql.Select<DORVOLIO.Models.Restaurant.ResOrders>().Max(a => a.FacturaID ?? 0);

                        if (isInvoiceII)
                        {
                            //II
                            newFID = 1 + Startup.fsql.Select<DORVOLIO.Models.Restaurant.ResOrders>().Where(a => a.InvoiceLabel.Length > 0).Max(a => a.FacturaID ?? 0);
                        }
                        else
                        {
                            // 原单发票模式
                            Albaran = 1 + Startup.fsql.Select<DORVOLIO.Models.Restaurant.ResOrders>().Max(a => a.AlbaranID ?? 0);
                        }

                        // 22-12-07 新加MinFace判定后统一增加FacturaID，此前submit时给的是Albaran
                        Startup.fsql.Update<ResOrders>().Set(a => a.FacturaID == newFID).Where(a => a.OrderID == OrderID).ExecuteAffrows();

                        // 在传打印服务器前先写入ID，防止回写时出现进程抢占情况
                        // The number is taken again inside the UPDATE, over the other orders of the
                        // series, so two terminals that read the same maximum above do not both
                        // write it.
                        SQL_quiry1(string.Format("Update Orders set FacturaID=(SELECT case when max(FacturaID) is null then 0 else max(FacturaID) end +1 FROM Orders where OrderID<>{2}{0}) {1} where OrderID={2}", isInvoiceII ? " and DATALENGTH(InvoiceLabel)>0" : "", strInvoiceII, OrderID));
                        return true;
                    }
                    else
                    {
                        // The delivery-note number is max+1 over all orders and is computed inside
                        // the UPDATE. The method still returns false, because no invoice number
                        // was given.
                        SQL_quiry1(string.Format("Update Orders set AlbaranID=(SELECT case when max(AlbaranID) is null then 0 else max(AlbaranID) end +1 FROM Orders) where OrderID={0}", OrderID));

                    }

                    return false;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                // Failures are swallowed, so callers see the same false as for an order that was
                // not invoiced.
                return false;
            }

        }

        #endregion
        #region 商店打印
        /// <summary>
        /// 加载打印预览等信息。
        /// </summary>
        /// <param name="prntype">打印机类型。</param>
        /// <param name="orderID">订单号。</param>
        /// <param name="invoiceInfo">发票信息。</param>
        /// <param name="打印预览">打印预览动作。</param>
        /// <param name="onRefresh">重绘初始打印预览动作。</param>
        /// <param name="forceEInvoice">强行专票。</param>
        /// <param name="miniFace">最小普票面额（超出变专票）。</param>
        /// <param name="prnTicketFootNvLogo">切纸时带餐厅Logo上打印一份。</param>
        /// <param name="orderDate1">指定日期的日结报表。</param>
        /// <returns>打印成功的文本。</returns>
        public async Task<string> PrintIt(EnumsRes.PrintType prntype, int? orderID, string invoiceInfo, Func<string, string, string, bool> 打印预览, Action<int> onRefresh, bool forceEInvoice = false, int miniFace = 100, bool prnTicketFootNvLogo = false, DateTime? orderDate1 = null)
        {
            // Only Report may run without an order. Otherwise this message is returned as the
            // ticket text.
            if (prntype != EnumsRes.PrintType.Report && !orderID.HasValue)
                return "数据不合法";

            string ticket_txt = ""; // 最终小票款式

            // OrderID becomes 0 when no order is given, which only the Report type reaches.
            PrintOptions 打印选项 = new PrintOptions
            {
                OrderID = orderID.GetValueOrDefault(),
                ShipType = "",
                PaymentType = "",
                Remark = "",
                InvoiceInfo = invoiceInfo,   // 发送到TBAI服务器，作备注用
                MiniFace = miniFace,
                PrnTicketFootNvLogo = prnTicketFootNvLogo,
            };

            // 备注
            if (!G.isReportHistory && orderID.HasValue)
            {
                try
                {
                    // A missing order returns null rather than text. If the count query throws,
                    // printing goes on.
                    long oCount = Startup.fsql.Select<ResOrders>().Where(a => a.OrderID == 打印选项.OrderID).Count();
                    if (oCount == 0) return null;
                }
                catch { }

                try
                {
                    // A null remark becomes an empty string. A failed read keeps the initial empty
                    // remark.
                    打印选项.Remark = Startup.fsql.Select<ResOrders>()
                            .Where(a => a.OrderID == 打印选项.OrderID)
                             .First(a => a.Remark ?? "");
                }
                catch
                {

                }
            }

            // Runs on every path that reaches the switch, but not when the order was not found.
            loadCfg(false);

            // AutoEInvoice and every unlisted type go through the async PrintAuto overload with
            // the refresh callback. Report goes to PrintDayReport, and Cashdrawer uses the history
            // printer while G.isReportHistory is set.
            switch (prntype)
            {
                case EnumsRes.PrintType.Order:
                    ticket_txt = await Printone(打印选项.OrderID, prntype, 打印选项, forceEInvoice, 打印预览);
                    break;
                case EnumsRes.PrintType.AutoEInvoice:
                    ticket_txt = await PrintAuto(打印选项.OrderID, ticket_txt, 打印选项, 打印预览, onRefresh);
                    break;
                case EnumsRes.PrintType.Report:
                    // With no date given, the report is for today, taken as midnight of the local
                    // date.
                    ticket_txt = PrintDayReport(prntype, 打印选项, orderDate1 ?? DateTime.Now.Date, 打印预览);
                    break;
                case EnumsRes.PrintType.Cashdrawer:
                    if (this.G.isReportHistory)
                    {
                        ticket_txt = PrintoneHistory(打印选项.OrderID, prntype, 打印选项, forceEInvoice, 打印预览);
                    }
                    else
                    {
                        ticket_txt = await Printone(打印选项.OrderID, prntype, 打印选项, forceEInvoice, 打印预览);
                    }
                    break;
                default:
                    ticket_txt = await PrintAuto(打印选项.OrderID, ticket_txt, 打印选项, 打印预览, onRefresh);
                    break;
            }

            return ticket_txt;
        }
        #endregion
        #region ProductsApps应用Web需要

        /// <summary>
        /// 下一产品代码
        /// </summary>
        public long NextProductCode => Startup.fsql.Select<ResProducts>().Max(a => a.ProductID) + 1;

        /// <summary>
        /// 获取产品数量
        /// </summary>
        /// <param name="parent">父级菜单。</param>
        /// <returns>产品数量</returns>
        public long GetProductsCount(string parent = null) => Startup.fsql.Select<ResProducts>()
            .WhereIf(parent != null, a => a.Parent == parent)
            .Count();

        /// <summary>
        /// 自定义查询语句。
        /// </summary>
        public List<ResProducts> GetProducts(string sql) => Startup.fsql.Select<ResProducts>().WithSql(sql).ToList();
        /// <summary>
        /// 货物查询。
        /// </summary>
        /// <param name="enablePhoto">打算返回图片。</param>
        /// <param name="EditCategoryID">季节性菜单编号。</param>
        /// <param name="search">检索关键字。</param>
        /// <param name="searchWithPrix">前缀匹配。</param>
        public List<ResProducts> GetProducts(bool enablePhoto, int? EditCategoryID, string search, bool searchWithPrix)
        {
            // A null or -1 category means all categories, and a blank search means no text filter.
            // Each OrderBy adds a further sort key: print group, then category, then code length,
            // then code. Because of the length key, "9" sorts before "10".
            List<ResProducts> products = Startup.fsql.Select<ResProducts>()
                    .Include(a => a.resCategories)
                    .WhereIf(EditCategoryID != null && EditCategoryID != -1, a => a.CategoryID == EditCategoryID)
                    .WhereIf(!string.IsNullOrWhiteSpace(search) && !searchWithPrix, a => a.UserCode.Contains(search) || a.ProductName.Contains(search) || a.ProductName2.Contains(search))  // 模糊匹配
                    .WhereIf(!string.IsNullOrWhiteSpace(search) && searchWithPrix, a => a.UserCode.StartsWith(search) || a.ProductName.StartsWith(search) || a.ProductName2.StartsWith(search)) // 前缀匹配
                    .OrderBy(a => a.resCategories.PrintGroup).OrderBy(a => a.resCategories.CategoryID).OrderBy(a => a.UserCode.Length).OrderBy(a => a.UserCode)
                    .ToList();

            // 不需要图片时去除图片二进制减少数据大小
            if (!enablePhoto) products.ForEach(a => a.Picture = "");

            // Pictures are cleared only after loading, so they are still read from the database.
            return products;
        }
        /// <summary>
        /// 货物数量。
        /// </summary>
        public long ProductCount() => Startup.fsql.Select<ResProducts>().Count();

        /// <summary>
        /// 删除产品数据。
        /// </summary>
        /// <param name="ProductID">产品编号。</param>
        /// <returns>受影响的行数。</returns>
        public long DeleteProduct(int ProductID) => Startup.fsql.Delete<ResProducts>().Where(a => a.ProductID == ProductID).ExecuteAffrows();

        /// <summary>
        /// Inserts the given product as a new row and returns the affected row count.
        /// </summary>
        public long AddProduct(ResProducts item) => Startup.fsql.Insert<ResProducts>().AppendData(item).ExecuteAffrows();
        /// <summary>
        /// SetSource updates the row matching the item's primary key with the item's values.
        /// </summary>
        public long EditProduct(ResProducts item) => Startup.fsql.Update<ResProducts>().SetSource(item).ExecuteAffrows();
        /// <summary>
        /// A null UnitsOnOrder counts as zero, so only products with positive quantities are
        /// listed, largest first.
        /// </summary>
        public List<ResProducts> ProductUnitsOnOrder() => Startup.fsql.Select<ResProducts>().Where(a => ((a.UnitsOnOrder ?? 0) > 0)).OrderByDescending(a => a.UnitsOnOrder).ToList();
        #endregion
        #region 旧项目代码

        /// <summary>
        /// 加载报表。
        /// </summary>
        /// <param name="_reportOptions">报表的查询选项。</param>
        /// <returns>一日或者一段时间的报表。</returns>
        public ResReportFull LoadReport(ReportOptions _reportOptions = null)
        {
            // Without options, the shared Startup.Options are used.
            _reportOptions = _reportOptions ?? DORVOLIO.FreeRes.Startup.Options;

            // History reports are typed as daily or collected according to IsReportHistoryByDay.
            // Both branches wrap a single ReportTotal entry and IVA details built from the
            // e-invoice UUIDs the loader collected.
            if (_reportOptions.IsReportHistory)
            {
                List<ResReport> res = LoadReportHistory(out List<string> ListEInvoiceUUID, _reportOptions);
                return new ResReportFull
                {
                    报表类型 = _reportOptions.IsReportHistoryByDay ? 报表类型.历史报表每日 : 报表类型.历史报表集合,
                    ResReport = res,
                    ResReportTotal = new List<ResReportTotal> { ReportTotal(res) },
                    IvaDetalles = 处理IvaDetalles(ListEInvoiceUUID),
                };
            }
            else
            {
                // The non-history path always produces a today-turnover report, whatever the
                // options' dates.
                List<ResReport> res = LoadReportDay(out List<string> ListEInvoiceUUID, _reportOptions);
                return new ResReportFull
                {
                    报表类型 = 报表类型.今日营业额,
                    ResReport = res,
                    ResReportTotal = new List<ResReportTotal> { ReportTotal(res) },
                    IvaDetalles = 处理IvaDetalles(ListEInvoiceUUID),
                };
            }
        }
        #endregion
    }
}
