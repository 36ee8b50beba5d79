/*
 * Builds the plain-text kitchen tickets and customer receipts for an order and hands them to a
 * preview callback or to the ESC/POS printer calls. PrintoneBig reads the order's pending kitchen
 * or bar rows and cuts them into tickets in one of three ways: one per Option2 printer, one per
 * item, or one for all items. After the tickets go out it clears the pending-print marks.
 * PrintoneHistory reads the history tables and lays out a receipt with a heading, item columns,
 * totals and footers. Both first call 选择打印机, which sets the printer and the line width CN that
 * every rule and column below depends on. The private helpers build heading, customer and footer
 * lines from configuration.
 */
using DORVOLIO.Services;
using DORVOLIO.TicketBAI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using static System.DateTime;
using static System.Environment;

namespace DORVOLIO.FreeRes;

public partial class Rservice
{
    /// <summary>
    /// The returned text depends on the path taken: previewText when the callback accepts it in
    /// one-by-one mode, otherwise a summary assembled in str.
    /// </summary>
    public string PrintoneBig(EnumsRes.PrintType prntype, PrintOptions 打印选项, Func<string, string?, string?, bool>? 打印预览)
    {
        var previewText = "";
        var str = "";
        var Printer = G.CFG_Printer;
        var CN = 48;
        // May replace Printer and CN (the characters per line) for the print type, and returns the
        // footer label in PrintTypeStr.
        选择打印机(prntype, false, out var PrintTypeStr, ref Printer, ref CN);
        // Both rule lines are CN characters plus a line break, e.g. 48 '=' or '-' characters with
        // CN 48. Every ticket part below is sized to match them.
        var dash = "=".PadRight(CN, '=') + NewLine;
        var dash2 = "-".PadRight(CN, '-') + NewLine;

        // The order-number line is replaced outright when the caller supplies its own Head.
        var head_printNoA = GetConfig(EnumsRes.ConfigKey.PrnTicketHeadYourOrderNumber) + 打印选项.OrderID + NewLine;
        string head2 = null;
        if (打印选项.Head != null) head_printNoA = 打印选项.Head + NewLine;
        // Customer and delivery lines go into head2 only when the order has a company name.
        // Otherwise head2 stays null and interpolates as nothing.
        抬头客户资料(打印选项, dash2, ref head2);

        var shortTime = Now.ToString("HH:mm:ss");
        var line2 = GetConfig(EnumsRes.ConfigKey.PrnTicketHeadYourTime) + shortTime;
        // Padding to CN fills the row, e.g. with CN 48 a 20-character time line gets 28 trailing
        // spaces.
        line2 = line2.PadRight(CN, ' ') + NewLine;
        var body = $"{head_printNoA}";
        var normalBody = $"{dash}{head2}{line2}{NewLine}";
        var productDetails = "";
        var s = ' ';
        productDetails += dash2;
        // PreProductDetails keeps the opening '-' rule, so each ticket can be rebuilt as rule +
        // items + rule. productDetails is reset to hold only the item lines of the current ticket.
        var PreProductDetails = productDetails;
        productDetails = "";
        var TicketCook = "";
        string PrintGroup = "";
        int? pt = null;
        var Count = 0;
        var printFailed = false;
        // A ticket is cut each time Option2 changes between two consecutive rows. Rows with equal
        // Option2 therefore share a ticket only when they come next to each other in the returned
        // order.
        var pdlist = GetTicketCookDetails(打印选项.OrderID, prntype, GetConfigBool(EnumsRes.ConfigKey.PrnTicketCookOption2));
        foreach (var pd in pdlist)
        {
            // A spacer line goes in only between two rows whose PrintGroup differ, and only when
            // the earlier group is non-empty. The first row and any row after a null group get
            // none.
            if (PrintGroup.Length > 0 && pd.PrintGroup?.ToString() != PrintGroup) productDetails += "   " + NewLine;
            PrintGroup = pd.PrintGroup?.ToString() ?? "";

            if (GetConfigBool(EnumsRes.ConfigKey.PrnTicketCookOption2) && pd.Option2 != null)
            {
                // Each change of Option2 flushes the items gathered for the previous value. The
                // last group is never flushed here; it is handled after the loop.
                if (pt != null && pd.Option2 != pt)
                {
                    //每次换单都输出剩余未打印的数据
                    str = $"{str}{productDetails}{(pt == 0 ? PrintTypeStr : $"{PrintTypeStr} [A{pt}]")}" + NewLine;
                    // pt 0 means the main printer and a bare PrintTypeStr footer. Any other value,
                    // e.g. 2, adds the suffix [A2] and takes the printer from the setting
                    // PrinterA2.
                    productDetails = PreProductDetails + productDetails + dash2;
                    var remarkLine = 打印选项.Remark + NewLine;
                    TicketCook = body + normalBody + productDetails + remarkLine;
                    try
                    {
                        // When PrintToFile is off, the ticket text is only collected into
                        // previewText for the preview. It goes to the printer only when PrintToFile
                        // is on.
                        if (!GetConfigBool(EnumsRes.ConfigKey.PrintToFile))
                        {
                            previewText += $"{TicketCook}{PrintTypeStr}{(pt == 0 ? "" : $" [A{pt}]")}{NewLine}{NewLine}";
                        }
                        else
                        {
                            var printer = pt == 0 ? Printer : GetConfig($"PrinterA{pt}");
                            Printer_ESC_POS.PrnTicket(null, null, null, null,
                                body + normalBody + productDetails + remarkLine, printer, "9100", false, false,
                                GetConfigBool(EnumsRes.ConfigKey.PrnTicketFootPrnkey), 1,
                                $"{PrintTypeStr}{(pt == 0 ? "" : $" [A{pt}]")}");

                            // PrnTicketCount includes the original. With 3 the loop adds 2 copies
                            // footed <Copia>; with 0 or 1 only the original prints.
                            if (GetConfigInt(EnumsRes.ConfigKey.PrnTicketCount, 0) > 1)
                                for (var i = 0; i < GetConfigInt(EnumsRes.ConfigKey.PrnTicketCount, 0) - 1; i++)
                                    Printer_ESC_POS.PrnTicket(null, null, null, null,
                                        body + normalBody + productDetails + remarkLine, printer, "9100", false, false,
                                        GetConfigBool(EnumsRes.ConfigKey.PrnTicketFootPrnkey), 1,
                                        $"{PrintTypeStr}{(pt == 0 ? "" : $" [A{pt}]")} <Copia>"); //厨单Copy打印
                        }
                    }
                    catch
                    {
                        // A failure only sets the flag, so the remaining groups still print. The
                        // flag later stops the pending marks from being cleared.
                        printFailed = true;
                    }

                    // Clearing here keeps the flushed items out of the next group's ticket.
                    productDetails = "";
                }

                // Rows with a null Option2 leave pt unchanged and join the current group.
                pt = pd.Option2;
            }

            Count += 1;
            // UserCode plus ' x ' is padded to 6 characters and the quantity, formatted with F0,
            // to 4. For example, code 12 and quantity 3 give '12 x  3   '. Longer values are not
            // cut, so they push the name to the right.
            productDetails += $"{pd.UserCode} x ".PadRight(6, s);
            productDetails += pd.Quantity.GetValueOrDefault().ToString("F0").PadRight(4, s);
            var TProductName = $"{pd.ProductName}";
            // Names holding '*' carry two variants. The Left setting wins over Right, and with
            // neither set the full name, '*' included, is printed.
            if (TProductName.Contains("*") == true)
            {
                if (GetConfigBool(EnumsRes.ConfigKey.PrnTicketCookLeft))
                {
                    TProductName = GetNamePart(TProductName, 0);
                }
                else if (GetConfigBool(EnumsRes.ConfigKey.PrnTicketCookRight))
                {
                    TProductName = GetNamePart(TProductName, 1);
                }
            }

            productDetails += TProductName;
            productDetails += NewLine;
            //Ticket Cook 模式2 模式1
            if (GetConfigBool(EnumsRes.ConfigKey.PrnTicketCookOneByOne))
            {
                // In one-by-one mode every item becomes its own ticket with the full header. It
                // always goes to the main Printer and gets no extra copies.
                productDetails = PreProductDetails + productDetails + dash2;
                var remarkLine = 打印选项.Remark + NewLine;
                TicketCook = body + normalBody + productDetails + remarkLine;
                try
                {
                    if (!GetConfigBool(EnumsRes.ConfigKey.PrintToFile))
                    {
                        previewText += TicketCook;
                    }
                    else
                    {
                        Printer_ESC_POS.PrnTicket(null, null, null, null, body + normalBody + productDetails + remarkLine,
                            Printer,
                            "9100", false, false, GetConfigBool(EnumsRes.ConfigKey.PrnTicketFootPrnkey), 1,
                            PrintTypeStr); //厨单Copy打印
                    }
                }
                catch
                {
                    printFailed = true;
                }

                // str collects every item ticket and is returned unless the preview callback
                // accepts previewText.
                str += TicketCook;
                productDetails = "";
            }
        }

        // Clears the pending-print marks of this kind once the tickets went out (below, for the
        // tickets printed after the loop). When sending one failed they stay, so the same items
        // print again next time.
        if (prntype != 0 && !printFailed && (!GetConfigBool(EnumsRes.ConfigKey.PrintToFile) || GetConfigBool(EnumsRes.ConfigKey.PrnTicketCookOneByOne)))
            打印后取消对应标记(打印选项.OrderID, prntype);

        //模式3
        if (GetConfigBool(EnumsRes.ConfigKey.PrnTicketCookOneByOne) == false)
        {
            // Mode 3 prints whatever is left in productDetails as one ticket: the last Option2
            // group, or every item when Option2 is off. With Option2 off pt stays null, so the
            // label reads ' [A]'.
            str = $"{str}{productDetails} [A{pt}]{NewLine}";
            productDetails = PreProductDetails + productDetails + dash2;
            var people = "";
            var remarkLine = 打印选项.Remark;
            // The Body column is read as text and is appended as a head count only when it is
            // numeric.
            var Ntable = SQL_quiry1(
                $"SELECT [Body]  FROM [Orders] where [OrderID]={打印选项.OrderID}");
            if (IsNumeric(Ntable)) remarkLine += $"人数：{Ntable}";
            TicketCook = body + normalBody + productDetails + people + $"{remarkLine}";
            str = $"{body}{normalBody}{PreProductDetails}{str}{dash2}{people}{remarkLine}{PrintTypeStr} ";
            try
            {
                if (!GetConfigBool(EnumsRes.ConfigKey.PrintToFile))
                {
                    // In Option2 preview the last group is added to the groups already collected,
                    // and all of them go to the preview in a single call.
                    if (GetConfigBool(EnumsRes.ConfigKey.PrnTicketCookOption2))
                    {
                        previewText += $"{TicketCook}{PrintTypeStr} [A{pt}]{NewLine}{NewLine}";
                        打印预览.Invoke(previewText, null, "-厨单END-");
                        return str;
                    }

                    // When the copy to kitchen printer II is on and the chosen printer is the
                    // kitchen printer, the preview shows the ticket twice, the second time under a
                    // marker.
                    if (GetConfigBool(EnumsRes.ConfigKey.PrnTicketCookPrintII) && Printer == G.CFG_PrinterCook)
                    {
                        打印预览.Invoke($"{TicketCook}{NewLine}{PrintTypeStr}-厨单复制打印到厨单打印机II-{NewLine}{TicketCook}", null, null); //厨房單 
                    }
                    else
                    {
                        打印预览.Invoke($"{TicketCook}{NewLine}{PrintTypeStr}", null, null); //厨房單 
                    }

                    return $"{body}{normalBody}{str}{productDetails}{people}{remarkLine}{PrintTypeStr} [A{pt}]";
                }
            }
            catch
            {
            }

            // Reached when PrintToFile is on, or when the preview block throws. Its catch is
            // empty, so execution falls through to the printer calls.
            if (GetConfigBool(EnumsRes.ConfigKey.PrnTicketCookOption2))
            {
                var printer = pt == 0 ? Printer : GetConfig($"PrinterA{pt}");
                Printer_ESC_POS.PrnTicket(null, null, null, null, body + normalBody + productDetails + remarkLine, printer,
                    "9100", false, false, GetConfigBool(EnumsRes.ConfigKey.PrnTicketFootPrnkey), 1,
                    $"{PrintTypeStr}{(pt == 0 ? "" : $" [A{pt}]")}"); //厨单Copy打印
                if (GetConfigInt(EnumsRes.ConfigKey.PrnTicketCount, 0) > 1)
                    for (var i = 0; i < GetConfigInt(EnumsRes.ConfigKey.PrnTicketCount, 0) - 1; i++)
                        Printer_ESC_POS.PrnTicket(null, null, null, null, body + normalBody + productDetails + remarkLine,
                            printer, "9100", false, false, GetConfigBool(EnumsRes.ConfigKey.PrnTicketFootPrnkey), 1,
                            $"{PrintTypeStr}{(pt == 0 ? "" : $" [A{pt}]")} <Copia>"); //厨单Copy打印
            }
            else
            {
                Printer_ESC_POS.PrnTicket(null, null, null, null, body + normalBody + productDetails + remarkLine, Printer,
                    "9100", false, false, GetConfigBool(EnumsRes.ConfigKey.PrnTicketFootPrnkey), 1, PrintTypeStr); //厨单Copy打印
                if (GetConfigInt(EnumsRes.ConfigKey.PrnTicketCount, 0) > 1)
                    for (var i = 0; i < GetConfigInt(EnumsRes.ConfigKey.PrnTicketCount, 0) - 1; i++)
                        Printer_ESC_POS.PrnTicket(null, null, null, null, body + normalBody + productDetails + remarkLine,
                            Printer,
                            "9100", false, false, GetConfigBool(EnumsRes.ConfigKey.PrnTicketFootPrnkey), 1,
                            $"{PrintTypeStr} <Copia>"); //厨单Copy打印
            }

            // Clears the marks for the printing path, which the check before the loop left out. A
            // throw from the PrnTicket calls above leaves the method before this point, so the
            // marks then stay.
            if (prntype != 0 && !printFailed && GetConfigBool(EnumsRes.ConfigKey.PrintToFile))
                打印后取消对应标记(打印选项.OrderID, prntype);

            // Each copy below is skipped only when CFG_Enable_ICnViewSer is on and the target
            // printer equals the source printer. With that option off, the copy prints even to the
            // same printer.
            if (GetConfigBool(EnumsRes.ConfigKey.PrnTicketCookPrintII) && prntype == EnumsRes.PrintType.KITCHEN)
                if (!GetConfigBool(EnumsRes.ConfigKey.CFG_Enable_ICnViewSer) ||
                    G.CFG_PrinterCook != G.CFG_PrinterCookII)
                    Printer_ESC_POS.PrnTicket(null, null, null, null,
                        $"{body}{normalBody}{productDetails}{people}{remarkLine}", G.CFG_PrinterCookII, "9100", false,
                        false,
                        GetConfigBool(EnumsRes.ConfigKey.PrnTicketFootPrnkey), 3, "厨单复制到厨单II"); //厨房單打印机II 增加
            //复制到收费打印机
            if (GetConfigBool(EnumsRes.ConfigKey.PrnTicketCookPrint) && prntype == EnumsRes.PrintType.KITCHEN)
                if (!GetConfigBool(EnumsRes.ConfigKey.CFG_Enable_ICnViewSer) || G.CFG_PrinterCook != G.CFG_Printer)
                    Printer_ESC_POS.PrnTicket(null, null, null, null,
                        $"{body}{normalBody}{productDetails}{people}{remarkLine}", G.CFG_Printer, "9100", false, false,
                        GetConfigBool(EnumsRes.ConfigKey.PrnTicketFootPrnkey), 2, "厨单复制到收银台");

            //复制到收费打印机
            if (GetConfigBool(EnumsRes.ConfigKey.PrnTicketCookPrint2) && prntype == EnumsRes.PrintType.KITCHEN_Option2)
                if (!GetConfigBool(EnumsRes.ConfigKey.CFG_Enable_ICnViewSer) || G.CFG_PrinterCookII != G.CFG_Printer)
                    Printer_ESC_POS.PrnTicket(null, null, null, null,
                        $"{body}{normalBody}{productDetails}{people}{remarkLine}", G.CFG_Printer, "9100", false, false,
                        GetConfigBool(EnumsRes.ConfigKey.PrnTicketFootPrnkey), 2, "厨单II复制到收银台");

            //复制到收费打印机 酒吧
            if (GetConfigBool(EnumsRes.ConfigKey.PrnTicketBarPrint) && prntype == EnumsRes.PrintType.BAR)
                if (!GetConfigBool(EnumsRes.ConfigKey.CFG_Enable_ICnViewSer) || G.CFG_PrinterBar != G.CFG_Printer)
                    Printer_ESC_POS.PrnTicket(null, null, null, null,
                        $"{body}{normalBody}{productDetails}{people}{remarkLine}", G.CFG_Printer, "9100", false, false,
                        GetConfigBool(EnumsRes.ConfigKey.PrnTicketFootPrnkey), 2, "酒吧单复制到收银台");
        }
        else
        {
            // previewText is filled only when PrintToFile is off. A true answer from the callback
            // returns it instead of str.
            if (打印预览.Invoke(previewText, null, null))
            {
                return previewText;
            }
        }

        return str;
    }

    /// <summary>
    /// Splits on '*' and returns part 0 or 1, e.g. 'A*B' with 1 gives 'B'. Callers pass only 0 or
    /// 1, and the Length &gt; 1 check makes both indexes valid. A name with no '*' comes back
    /// unchanged, and any part after the second is ignored.
    /// </summary>
    public string GetNamePart(string TProductName, int firstPart)
    {
        var strs = TProductName.Split('*');
        if (strs.Length > 1)
        {
            TProductName = strs[firstPart];
        }

        return TProductName;
    }

    /// <summary>
    /// Builds the receipt from the history tables for 打印选项.OrderID and returns its text whether or
    /// not it was printed.
    /// </summary>
    public string PrintoneHistory(int orderID, EnumsRes.PrintType prntype, PrintOptions 打印选项, bool forceEInvoice,
        Func<string, string?, string?, bool>? 打印预览)
    {
        var Ticket = GetTicketHitory(打印选项.OrderID);
        var Head = "";
        string? Guid = null;
        var instr = "";
        var invoc = "";
        string FacturaID = Ticket.FacturaID?.ToString() ?? "";
        var PrinterInvoice = ""; //发票打印机
        var mail = "";
        var weixnO = "";
        if (GetConfigBool(EnumsRes.ConfigKey.CFG_Quiry2SheetSp))
        {
            // Asks whether the history holds a row with a positive FacturaID and a non-empty
            // InvoiceLabel. A non-empty result later selects the invoice-number heading.
            invoc = $"SELECT FacturaID  FROM Orders_hitory where FacturaID={打印选项.OrderID} and FacturaID>0 and DATALENGTH(InvoiceLabel)>0";
            invoc = SQL_quiry1(invoc);
        }

        if (!string.IsNullOrEmpty(S.TicketBAICode))
        {
            // 处理票号 fills Head, mail and weixnO here. A non-empty mail later blanks the date and
            // number lines and turns the footer into Head plus a QR code of mail.
            处理票号(out Head, 打印选项.OrderID, out mail, out weixnO, null);
        }

        var Printer = G.CFG_Printer;
        var CN = 48;
        //选择打印机
        选择打印机(prntype, FacturaID.Length > 0 && G.CFG_PrinterInvoice.Length > 0, out PrinterInvoice, ref Printer,
            ref CN);
        var dash = "=".PadRight(CN, '=') + NewLine;
        var dash2 = "-".PadRight(CN, '-') + NewLine;
        var sep = "";
        var sep2 = "";
        // The stored logo goes first; 小票抬头 then appends the shop heading lines to the same sep.
        if (打印选项.PrnTicketFootNvLogo) sep = Printer_ESC_POS.PrnNVlogo(sep) + NewLine;
        string head2_ht = null;
        小票抬头(打印选项, ref sep, ref head2_ht, Guid, null);
        // Passing true makes the shipping lookup read Orders_hitory instead of Orders.
        抬头客户资料(打印选项, dash2, ref head2_ht, true);

        // 发票抬头信息 解析
        try
        {
            var txtInvoice = Ticket.txtInvoice;
            if (!string.IsNullOrWhiteSpace(txtInvoice) && txtInvoice.Contains(":"))
            {
                // The text needs at least six ':'-separated fields: 0 name, 1 CIF, 2 address, 5
                // then 3 on one line, 4 phone. With fewer fields the index throws, the catch
                // swallows it and InvoiceInfo keeps its earlier value.
                var fields = txtInvoice.Split(':');
                打印选项.InvoiceInfo = $"Cliente: \r\n  " + fields[0] + "\r\n  " + "CIF: " + fields[1] + "\r\n  " + fields[2] +
                                        "   " + fields[5] + fields[3] + "\r\n  " + "Tlf: " + fields[4] + "\r\n";
            }
        }
        catch
        {
            // 发票内容未按规定格式填写
        }

        if (head2_ht == null) head2_ht = "";
        // Two line breaks leave a blank row after the block. An empty block still yields a full
        // row of spaces.
        head2_ht = head2_ht.PadRight(CN, ' ') + NewLine + NewLine;
        // OrderDate.Value throws when the history row has no date.
        var timestamp = $"{GetConfig(EnumsRes.ConfigKey.PrnTicketHeadYourTime)}{Ticket.OrderDate.Value:dd/MM/yyyy}";
        timestamp = timestamp.PadRight(CN, ' ') + NewLine;
        string head3_fatura;
        // The heading is chosen in this order of precedence: the caller's Head; then a non-empty
        // mail, which gives no heading and no date; then an invoice number when an invoice exists
        // or invoice details were given; then a bill number for any FacturaID; and last the order
        // number.
        if (打印选项.Head != null)
        {
            head3_fatura = 打印选项.Head;
        }
        else if (mail?.Length > 0)
        {
            timestamp = "";
            head3_fatura = "";
        }
        else if (invoc.Length > 0 || (打印选项.InvoiceInfo != null && !string.IsNullOrWhiteSpace(打印选项.InvoiceInfo)))
        {
            head3_fatura =
                GetConfig(EnumsRes.ConfigKey.PrnTicketHeadYourInvoicenumber) + FacturaID;
        }
        else if (FacturaID.Length > 0)
        {
            head3_fatura = GetConfig(EnumsRes.ConfigKey.PrnTicketHeadYourBillNumber) + FacturaID;
        }
        else
        {
            head3_fatura = GetConfig(EnumsRes.ConfigKey.PrnTicketHeadYourOrderNumber) + 打印选项.OrderID;
        }

        head3_fatura = head3_fatura?.PadRight(CN, ' ') + NewLine;


        sep2 = sep;
        // With PrnTicketHead1Ful off, the logo, the shop heading and the address/customer block
        // are all dropped. Only the rule, date and number lines remain.
        if (!GetConfigBool(EnumsRes.ConfigKey.PrnTicketHead1Ful))
        {
            sep2 = "";
            head2_ht = "";
        }

        
        var headLines = dash;
        headLines += head2_ht;
        headLines += timestamp;
        headLines += head3_fatura;
        if (!string.IsNullOrWhiteSpace(打印选项.InvoiceInfo))
        {
            headLines = headLines + dash2 + 打印选项.InvoiceInfo + dash2 + NewLine;
        }

        var returnString = "";
        var s = ' ';
        // Four columns: quantity 4, name, price 6 and total 6, so the name gets CN - 16, e.g. 32
        // with CN 48. The header row pads the price title to only 5, so it ends one character
        // short of the value rows.
        var columnWidth = CN - 4 - 6 - 6;
        returnString += GetConfig(EnumsRes.ConfigKey.PrnTicketHead3Count).PadRight(4, s);
        returnString += GetConfig(EnumsRes.ConfigKey.PrnTicketHead3ItemName).PadRight(columnWidth, s);
        returnString += GetConfig(EnumsRes.ConfigKey.PrnTicketHead3Price).PadRight(5, s);
        returnString += GetConfig(EnumsRes.ConfigKey.PrnTicketHead3Total).PadLeft(6, s);
        returnString += NewLine;
        returnString += dash2;
        var productLineCount = 0;
        var historyDetails = GetTicketDetailsHitory(打印选项.OrderID);
        foreach (var td in historyDetails)
        {
            productLineCount += 1;
            returnString += $"{td.Quantity:F0}".PadRight(4, s);
            if (td.ProductName.Contains("*") == true)
            {
                if (GetConfigBool(EnumsRes.ConfigKey.PrnTicketProductNameLeft))
                {
                    td.ProductName = GetNamePart(td.ProductName, 0);
                }
                else if (GetConfigBool(EnumsRes.ConfigKey.PrnTicketProductNameRight))
                {
                    td.ProductName = GetNamePart(td.ProductName, 1);
                }
            }

            // Width is measured in Encoding.Default bytes. Names with characters that take more
            // than one byte therefore get fewer pad spaces and are cut earlier.
            var byteCountName = Encoding.Default.GetByteCount(td.ProductName);

            if (byteCountName > columnWidth)
            {
                // Long names are cut to columnWidth bytes and decoded back. A multi-byte character
                // can be split at the cut, and every '?' in the result becomes a space.
                var charBuffer = Encoding.Default.GetChars(
                    Encoding.Default.GetBytes(td.ProductName), 0, columnWidth);
                td.ProductName = new string(charBuffer).Replace("?", " ");
            }
            else
            {
                var pad = "";
                try
                {
                    // Pads the name to the column: 20 bytes in a 32 column gives 12 spaces, and
                    // exactly 32 bytes gets none.
                    pad = pad.PadRight(columnWidth - byteCountName, s);
                }
                catch
                {
                    try
                    {
                        pad = pad.PadRight(columnWidth - byteCountName, s);
                    }
                    catch
                    {
                    }
                }

                td.ProductName = td.ProductName + pad;
            }

            returnString += td.ProductName;
            // Price and total use N2 and are right-aligned in 6 characters, e.g. 12.5 becomes '
            // 12.50'. Longer numbers are not cut and widen the row.
            returnString += $"{td.UnitPrice:N2}".PadLeft(6, s);
            returnString += $"{td.Total:N2}".PadLeft(6, s);
            returnString += NewLine;
        }

        returnString += dash2;
        // By default the footer names the invoice printer, if there is one, followed by the
        // remark. The branches below may replace it.
        var footer = string.IsNullOrWhiteSpace(PrinterInvoice) ? "" : "Impresion：" + PrinterInvoice + NewLine + 打印选项.Remark;
        try
        {
            if (mail?.Length > 0)
            {
                Head = Head + weixnO + "\r\n";
                Head = Head + Printer_ESC_POS.QrCode(mail, 7, 0, 2, 0) + "\r\n\r\n";
                footer = Head;
            }
            else if (GetConfigBool(EnumsRes.ConfigKey.PrnTicketTypeImpuesto) | FacturaID.Length > 0)
            {
                // With PrnTicketTypeImpuesto on or any FacturaID present, the footer is replaced
                // by what 单据税率 builds from the same detail rows.
                footer = 单据税率(historyDetails);
            }
        }
        catch
        {
        }

        // 票脚 appends the remark and the configured footer lines to whichever footer was chosen.
        footer = 票脚(打印选项, footer);
        var totalLine =
            GetConfig(EnumsRes.ConfigKey.PrnTicketFooterTotal) +
            $"{Ticket.SubTotal.GetValueOrDefault():N2}" +
            NewLine;

        if (GetConfigBool(EnumsRes.ConfigKey.PrnTicketFooterPericomNumber))
        {
            // Only the last three digits are printed, e.g. order 12345 shows 345 and order 42
            // shows 42.
            var PrinterNumber = 打印选项.OrderID.ToString();
            try
            {
                totalLine += NewLine + GetConfig(EnumsRes.ConfigKey.PrnTicketFooterPericomNumberHeader) + " : " +
                             (PrinterNumber.Length > 3 ? PrinterNumber.Substring(PrinterNumber.Length - 3, 3) : PrinterNumber) + NewLine;
            }
            catch
            {
                totalLine += NewLine + GetConfig(EnumsRes.ConfigKey.PrnTicketFooterPericomNumberHeader) + " : " + PrinterNumber + NewLine;
            }
        }

        // The previewed and returned text joins the parts in the same order the printer receives
        // them.
        instr = sep2 + headLines + returnString + totalLine + NewLine + footer;
        // A true answer from the preview callback skips printing; the text is returned either way.
        if (打印预览.Invoke(instr, PrinterInvoice, null))
        {
            return instr;
        }
        else
        {
            // Unlike the kitchen tickets, the receipt is sent once, with no extra copies.
            Printer_ESC_POS.PrnTicket(sep2, headLines, returnString, totalLine, footer, Printer, "9100", true, true, false, 0, null);
        }

        return instr;
    }

    /// <summary>
    /// Writes to head2 through ref and also returns it. Nothing is added unless the customer has a
    /// non-empty company name.
    /// </summary>
    private string 抬头客户资料(PrintOptions 打印选项, string input2, ref string head2, bool Orders_hitory = false)
    {
        if (打印选项.CustomerInfo?.CompanyName != null && 打印选项.CustomerInfo.CompanyName.Length > 0)
        {
            // A null ShipCustomerID reads as '0'; any other value marks the order as a delivery.
            var qryShipid = $"SELECT case when ShipCustomerID is null then '0' else ShipCustomerID end  FROM {(Orders_hitory ? "Orders_hitory" : "Orders")} where OrderID={打印选项.OrderID}";
            qryShipid = SQL_quiry1(qryShipid);
            // A phone counts only when this option is on and its length equals
            // CFG_ShipPhoneLength_default, e.g. 9 digits with a setting of 9.
            var hasPhone = GetConfigBool(EnumsRes.ConfigKey.PrnTicketOptionHeadAttPhone) && 打印选项.CustomerInfo?.Phone != null &&
                           打印选项.CustomerInfo.Phone.Length == GetConfigInt(EnumsRes.ConfigKey.CFG_ShipPhoneLength_default, 0);
            var tkw = 打印选项.Remark.Contains("Forma: 外 卖") || 打印选项.Remark.Contains("Forma: TakeAway") ||
                      打印选项.Remark.Contains("Forma: Para llevar");
            // Delivery orders get the rule passed in as input2 above the delivery heading, and
            // ShipType defaults to takeaway. Other orders get the company heading and default to
            // inside. An existing ShipType is never overwritten.
            if (qryShipid != "0" | hasPhone)
            {
                head2 += NewLine + input2 + GetConfig(EnumsRes.ConfigKey.PrnTicketHeadYourDelivery) + 打印选项.CustomerInfo.CompanyName +
                         NewLine;
                if (string.IsNullOrWhiteSpace(打印选项.ShipType)) 打印选项.ShipType = "takeaway";
            }
            else
            {
                head2 += NewLine + GetConfig(EnumsRes.ConfigKey.PrnTicketHeadYourCompany) + 打印选项.CustomerInfo.CompanyName +
                         NewLine;
                if (string.IsNullOrWhiteSpace(打印选项.ShipType)) 打印选项.ShipType = "inside";
            }

            // Blank parts are skipped together with their separator. For example, address 'Calle
            // 1', city 'Madrid' and code '28001' give 'Calle 1,Madrid,28001' and a line break,
            // followed by the phone after its configured label.
            head2 = 读取抬头信息(打印选项.CustomerInfo.Address, head2);
            head2 = 读取抬头信息(打印选项.CustomerInfo.City, head2, false, ",");
            head2 = 读取抬头信息(打印选项.CustomerInfo.PostalCode, head2, true, ",");
            // 客户号码按配置来
            head2 = 读取抬头信息(打印选项.CustomerInfo.Phone, head2, false, GetConfig(EnumsRes.ConfigKey.PrnTicketHeadYourPhone));
        }

        return head2;
    }

    /// <summary>
    /// Turns printer-formatted text into plain text by deleting control sequences. The
    /// multi-character sequences are removed before the single control characters; deleting the
    /// single characters first would break the sequences apart and leave their remaining characters
    /// behind. Every '!' is removed too, including those in ordinary text.
    /// </summary>
    public string ReplaceSimplo(string commands)
    {
        var Begin_Printer = Chr(27);
        var Initial_Printer = Begin_Printer + "@";
        var de = new ASCIIEncoding();
        var EJ_Open_De = de.GetString([(byte)28, (byte)112, 1, 0]); //这个好像是开钱箱
        var comando30 = Chr(29) + Chr(33) + Chr(3);
        var x2_Font = Chr(29) + "H2" + Chr(29) + "k" + Chr(73) + Chr(123) +
                      Chr(66); // 缩小*2
        commands = commands.Replace(Initial_Printer, "").Replace(EJ_Open_De, "")
            .Replace(comando30, "")
            .Replace(Printer_ESC_POS.SetFontSize("", 0), "")
            .Replace(x2_Font, "")
            .Replace(Chr(0), "")
            .Replace(Chr(27), "")
            .Replace(Chr(16), "")
            .Replace(Chr(29), "")
            .Replace(Chr(1), "")
            .Replace("!", "");
        return commands;
    }

    /// <summary>
    /// Appends the remark directly, with no line break, then each non-blank PrnTicketFooter1 to 3
    /// on a new line. Blank footers add nothing.
    /// </summary>
    private string 票脚(PrintOptions 打印选项, string foot)
    {
        foot += 打印选项.Remark;
        if (!string.IsNullOrWhiteSpace(GetConfig(EnumsRes.ConfigKey.PrnTicketFooter1)))
            foot = foot + NewLine + GetConfig(EnumsRes.ConfigKey.PrnTicketFooter1);
        if (!string.IsNullOrWhiteSpace(GetConfig(EnumsRes.ConfigKey.PrnTicketFooter2)))
            foot = foot + NewLine + GetConfig(EnumsRes.ConfigKey.PrnTicketFooter2);
        if (!string.IsNullOrWhiteSpace(GetConfig(EnumsRes.ConfigKey.PrnTicketFooter3)))
            foot = foot + NewLine + GetConfig(EnumsRes.ConfigKey.PrnTicketFooter3);
        return foot;
    }


    /// <summary>
    /// Only the first matching source fills the heading: the configured PrnTicketHead1, then the
    /// caller's Head2, then the Guid or CompanyName line. When none applies, both ref strings stay
    /// as they were.
    /// </summary>
    void 小票抬头(PrintOptions 打印选项, ref string head, ref string head2, string? Guid, string? CompanyName)
    {
        if (!string.IsNullOrWhiteSpace(GetConfig(EnumsRes.ConfigKey.PrnTicketHead1)))
        {
            // head gets the shop name line and, when set, CompanyName2 on its own line. The
            // address lines go to head2.
            head = head + GetConfig(EnumsRes.ConfigKey.PrnTicketHead1) + NewLine;
            head = 读取抬头信息(打印选项.CompanyName2, head, true);
            head2 = 读取抬头信息(GetConfig(EnumsRes.ConfigKey.PrnTicketHead4Adress1), head2);
            head2 = 读取抬头信息(GetConfig(EnumsRes.ConfigKey.PrnTicketHead4Adress2), head2, true);
            head2 = 读取抬头信息(GetConfig(EnumsRes.ConfigKey.PrnTicketHead4Adress3), head2);
            head2 = 读取抬头信息(GetConfig(EnumsRes.ConfigKey.PrnTicketHead4Adress4), head2, false, ","); // "地区
            head2 = 读取抬头信息(GetConfig(EnumsRes.ConfigKey.PrnTicketHead4Adress5), head2, false, ","); // "防区
            // Address 6 starts a new line after 'Tel: ' and address 7 follows on the same line.
            // Either is skipped together with its label when blank.
            head2 = 读取抬头信息(GetConfig(EnumsRes.ConfigKey.PrnTicketHead4Adress6), head2, false, NewLine + "Tel: "); // "Phone: 
            head2 = 读取抬头信息(GetConfig(EnumsRes.ConfigKey.PrnTicketHead4Adress7), head2, false, "  Wechat: ");
        }
        else if (打印选项.Head2 != null)
        {
            head2 = 打印选项.Head2;
        }
        else if (Guid != null && CompanyName == null)
        {
            head2 = "WeChat: " + Guid;
        }
        else if (CompanyName != null)
        {
            head2 = "WeChat: " + CompanyName;
        }
    }

    /// <summary>
    /// Appends attText, the item and an optional line break only when item is not blank, so a blank
    /// item also drops its label. For example, head 'A', item 'Madrid' and attText ',' give
    /// 'A,Madrid'.
    /// </summary>
    string 读取抬头信息(string? item, string head, bool CRLF = false, string attText = "")
    {
        if (!string.IsNullOrWhiteSpace(item)) head = head + attText + item + (CRLF ? NewLine : "");
        return head;
    }
}
