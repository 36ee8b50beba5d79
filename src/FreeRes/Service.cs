/*
 * Backs a restaurant back office with data access and TicketBAI e-invoicing. Every query and write
 * goes through the shared Startup.fsql connection, and appSetting supplies the invoice settings.
 * Invoice issue runs from 导出TicketBAI: it builds the request from an order, records it as an
 * E_Invoice row, posts it through _restService and copies the reply onto the order. Annulment,
 * existence checks, ticket printing and the tax summaries in reports then read that stored reply
 * back through 查询TicketBAI_不含退单 and 处理IvaDetalles. The rest is CRUD over groups, users, tasks,
 * settings, customers, products and orders, plus daily, monthly and archived sales reports.
 */
using DORVOLIO.API;
using DORVOLIO.Models.Restaurant;
using FreeSql;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace DORVOLIO.FreeRes
{
    public partial class Service
    {
        /// <summary>
        /// UTF-8 bytes of this string become the AES key in DecryptByAES, so it must stay 16, 24 or
        /// 32 bytes long.
        /// </summary>
        private static readonly string Decrypt_Key = "YOUR_AES_KEY_16B";

        /// <summary>
        /// UTF-8 bytes of this string become the CBC IV in DecryptByAES, so it must stay exactly 16
        /// bytes long.
        /// </summary>
        private static readonly string Decrypt_AES_IV = "YOUR_AES_IV_16BY";


        /// <summary>
        /// Group names for selection lists: rows with an empty name or the name "隐藏" are left out,
        /// in database order.
        /// </summary>
        public List<DORVOLIO.Models.Restaurant.CusGroupName> GetCusGroupInit()
        {
            return Startup.fsql.Select<DORVOLIO.Models.Restaurant.CusGroupName>()
                .Where(a => a.CusGroupname != "" && a.CusGroupname != "隐藏")
                .ToList();
        }
        /// <summary>
        /// Lists only groups that at least one customer belongs to, because it groups customers
        /// rather than reading the group table. The key is (CusGroup, name, UsePrice2), sorted by
        /// group number, and PageLimit caps the number of groups.
        /// </summary>
        public List<CustomerGroupDto> CustomerGroupRefresh(int? PageLimit = null)
        {

            var p_groupby = Startup.fsql.Select<ResCustomersLite>()
                     .Include(a => a.CusGroupNames)
                    .Where(a => a.CusGroupNames.CusGroupname != "" && a.CusGroupNames.CusGroupname != "隐藏")
                     .GroupBy(a => new { a.CusGroup, a.CusGroupNames.CusGroupname, a.CusGroupNames.UsePrice2 })
                     .OrderBy(a => a.Key.CusGroup);
                
            // Limit is applied after ordering, so PageLimit 5 returns the five lowest group
            // numbers.
            if (PageLimit.HasValue) p_groupby = p_groupby.Limit(PageLimit.Value);
            var CusGroup = p_groupby
                .ToList(a => new CustomerGroupDto()
                {
                    CusGroup = a.Key.CusGroup ?? 0,
                    UsePrice2 = a.Key.UsePrice2 ?? false,
                    CusGroupname = a.Key.CusGroupname 
                });
          
            // Builds the display label: a group with UsePrice2 gets a "2:" prefix, and a missing
            // name falls back to the number. Group 3 named "Terraza" with UsePrice2 becomes
            // "2:Terraza"; group 7 with no name becomes "7".
            CusGroup.ForEach(a => { a.CusGroupname = (a.UsePrice2? "2:" : "") + (a.CusGroupname ?? $"{a.CusGroup}") ; });
            return CusGroup;
        }
        public List<DORVOLIO.Models.Restaurant.CusGroupName> GetCusGroup()
        {
            // Full table including hidden and unnamed groups, sorted by CusGroupID for the editing
            // screen.
            return Startup.fsql.Select<DORVOLIO.Models.Restaurant.CusGroupName>().OrderBy(a => a.CusGroupID).ToList();
        }
        public long DeleteCusGroupName(int CusGroupID)
        {
            // Returns the number of rows deleted, 0 when the ID does not exist.
            return Startup.fsql.Delete<DORVOLIO.Models.Restaurant.CusGroupName>().Where(a => a.CusGroupID == CusGroupID).ExecuteAffrows();
        }
        public long AddCusGroupName(DORVOLIO.Models.Restaurant.CusGroupName item)
        {
            return Startup.fsql.Insert<DORVOLIO.Models.Restaurant.CusGroupName>().AppendData(item).ExecuteAffrows();
        }
        public long EditCusGroupName(DORVOLIO.Models.Restaurant.CusGroupName item)
        {
            // SetSource updates the row matched by the entity's primary key with all of its
            // columns.
            return Startup.fsql.Update<DORVOLIO.Models.Restaurant.CusGroupName>().SetSource(item).ExecuteAffrows();
        }
        /// <summary>
        /// Issues a TicketBAI invoice for an order and reports only success or failure.
        /// </summary>
        public async Task<bool> 处理电子发票(int OrderID)
        {
           
            string TaxNo = "xxx";

            // EInvoiceCode must be set and at least 8 characters, and TicketBAICode must be
            // non-empty, or nothing is sent and the result is false.
            if (appSetting.EInvoiceCode == null || appSetting.EInvoiceCode.Length < 8) return false;
            if (string.IsNullOrEmpty(appSetting.TicketBAICode)) return false;
            TicketBAI.FacturasRespone res = await 导出TicketBAI(OrderID, TaxNo);
            // Success means the service answered with ErrorCode 0; any other code, including the 1
            // that 导出TicketBAI returns on exceptions, gives false.
            if (res.ErrorCode == 0)
            {
                var qrcode = res.factura.qr;
                var title = res.factura.serie + res.factura.numero;
            }
            else
            {
                return false;
            }
            return true;
        }



        /// <summary>
        /// Uses the TicketBAI_API setting when it has text, otherwise a fixed default endpoint;
        /// every TicketBAI call below appends its path to this.
        /// </summary>
        private string urlTicketBAI => (string.IsNullOrWhiteSpace(appSetting.TicketBAI_API) ? "https://api.tbai.eu:5244" : appSetting.TicketBAI_API);

        /// <summary>
        /// Shared HTTP helper for the TicketBAI calls; each wrapper passes URL, body, method,
        /// content type and an access-token pair to its fetch.
        /// </summary>
        protected DORVOLIO.API.AppResService _restService = new AppResService(null);

        /// <summary>
        /// 使用电脑证书生成TBAI票号
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public async Task<string> FacturaAlta(string data)
        {

            string token = "";

            // Posts the invoice creation JSON built by 导出TicketBAI and returns the raw response
            // text, which the caller deserializes.
            return await _restService.fetch(urlTicketBAI + "/factura/alta", data, "POST", "application/json", "access-token", token);
        }
        /// <summary>
        /// 作废发票
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public async Task<string> FacturaAnulacion(string data)
        {

            string token = "";

            // Called by 删除发票TicketBAI with a serialized FormatoRetorno naming the series, number
            // and date of the invoice to annul.
            return await _restService.fetch(urlTicketBAI + "/factura/anulacion", data, "POST", "application/json", "access-token", token);
        }


        /// <summary>
        /// 输入NIF等资料获取TBAI码
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public async Task<string> Verification(string data)
        {

            string token = "";

            // Called by 验证资料TicketBAI to check the issuer's titular data against the service.
            return await _restService.fetch(urlTicketBAI + "/verificacion_presencial", data, "POST", "application/json", "access-token", token);
        }

        /// <summary>
        /// 检查发票是否存在
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public async Task<string> VerificarFactura(string data)
        {

            string token = "";

            // Called by VerificarTicketBAIFactura with the series, number and date of a stored
            // invoice.
            return await _restService.fetch(urlTicketBAI + "/factura/datos", data, "POST", "application/json", "access-token", token);
        }



        /// <summary>
        /// 输入NIF等资料获取TBAI码
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public async Task<string> VerificationNIF(string data)
        {

            string token = "";

            // Unlike the other calls, this one sends the body with a text/plain content type.
            return await _restService.fetch(urlTicketBAI + "/comprobar_nif", data, "POST", "text/plain", "access-token", token);
        }

        /// <summary>
        /// Newest invoice row of the order by ID, leaving out the "Retorno" rows written by
        /// 删除发票TicketBAI; FreeSql's First gives null when none match, and callers guard with ?.
        /// </summary>
        public E_Invoice 查询TicketBAI_不含退单(int OrderID)
        {
            // Because annulment rows are excluded, an annulled invoice is still the row returned
            // here after annulment.
            return Startup.fsql.Select<E_Invoice>()
 .Where(a => a.OrderID == OrderID && a.CustomerName != "Retorno")
    .OrderByDescending(a => a.ID).First();
        }

        /// <summary>
        /// Every invoice row of the order in issue order, annulment rows included.
        /// </summary>
        public List<E_Invoice> 查询TicketBAI(int OrderID)
        {
            return Startup.fsql.Select<E_Invoice>()
 .Where(a => a.OrderID == OrderID)
    .OrderBy(a => a.ID).ToList();
        }
        public string 查询电子发票EInvoiceUUID(int OrderID)
        {
            // Reads the list then takes First, so an unknown OrderID throws
            // InvalidOperationException instead of returning null.
            return Startup.fsql.Select<ResOrders>()
 .Where(a => a.OrderID == OrderID)
           .ToList(a => a.EInvoiceUUID).First();
        }

      

        /// <summary>
        /// 验证客户资料（TicketBAI码）
        /// </summary>
        /// <param name="taxNumber"></param>
        /// <returns></returns>
        public async Task<TicketBAI.VerificationNIFRespone> 验证客户TicketBAI(int CustomerID, string taxNumber)
        {
            // Every failure, including a missing customer or a response that cannot be parsed,
            // comes back as ErrorCodigo 1 with the exception message.
            try
            {
                // Customer 1 is treated as the anonymous ticket customer: it gets ErrorCodigo -666
                // with no remote call.
                if (CustomerID == 1) return new TicketBAI.VerificationNIFRespone
                {
                    ErrorCodigo = -666,
                    ErrorDescripcion = "Es ticket",
                };
                // The customer's TaxNumber and CompanyName become the data to check; First throws
                // when the customer is missing, and the catch handles that.
                var customer = Startup.fsql.Select<ResCustomers>()
              .Where(a => a.CustomerID == CustomerID.ToString()).Take(1)
                 .ToList(a => new TicketBAI.FacturasAlta.Comprobar() { nif = a.TaxNumber, nombre = a.CompanyName }).First();


                // The titular is the issuer: a blank or "demo" taxNumber falls back to the fixed
                // NIF, and a blank TicketBAICode setting to the fixed code.
                TicketBAI.VerificationNIF datas = new TicketBAI.VerificationNIF()
                {

                    titular = new TicketBAI.FacturasAlta.Titular()
                    {
                        nif = string.IsNullOrWhiteSpace(taxNumber) ? "X0000000T" : (taxNumber == "demo") ? "X0000000T" : taxNumber,
                        codigo = string.IsNullOrWhiteSpace(appSetting.TicketBAICode) ? "YOUR_TICKETBAI_CODE" : appSetting.TicketBAICode,
                    },
                    comprobar = customer,

                };

                // The body sent leaves out null members; the indented copy below exists only for
                // the console.
                string data_str = JsonConvert.SerializeObject(datas, setting);

                string json = JsonConvert.SerializeObject(datas, setting2);
                // The titular code is masked with *** before logging. Replace matches every
                // occurrence of that text, so identical text elsewhere is masked too.
                Console.WriteLine(json.Replace(datas.titular.codigo, "***").Green());
                string result = await VerificationNIF(data_str);
                Console.WriteLine(result);
                TicketBAI.VerificationNIFRespone result_ = JsonConvert.DeserializeObject<TicketBAI.VerificationNIFRespone>(result);

                json = JsonConvert.SerializeObject(result_, Formatting.Indented);
                Console.WriteLine(json.Orange());
                return result_;
            }
            catch (Exception e)
            {

                return new TicketBAI.VerificationNIFRespone()
                {
                    ErrorCodigo = 1,
                    ErrorDescripcion = e.Message,

                };
            }








        }



        /// <summary>
        /// Request bodies omit null properties, so optional TicketBAI fields that are not set are
        /// not sent at all.
        /// </summary>
        private readonly JsonSerializerSettings setting = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

        /// <summary>
        /// Same null handling with indentation, used only for console logging of requests.
        /// </summary>
        private readonly JsonSerializerSettings setting2 = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, Formatting = Formatting.Indented };

        /// <summary>
        /// 导出TicketBAI
        /// </summary>
        /// <param name="OrderID"></param>
        /// <param name="taxNumber"></param>
        /// <returns></returns>
        public async Task<TicketBAI.FacturasRespone> 导出TicketBAI(int OrderID, string taxNumber, float defaultTax = 0.21f)
        {
            try
            {
                // The order and its customer become the recipient. A null CustomerID reads as 1,
                // the ticket customer, and line prices are declared as including VAT. First throws
                // when the order is missing, which the outer catch reports.
                var destinatario = Startup.fsql.Select<ResOrders>()
                       .Where(a => a.OrderID == OrderID)
               .Include(a => a.Customers)
              .Take(1)
                 .ToList(a => new TicketBAI.FacturasAlta.Destinatario()
                 {
                     CustomerID = Convert.ToInt32(a.CustomerID ?? "1"),
                     nombre = a.Customers.CompanyName,
                     nif = a.Customers.TaxNumber,
                     domicilio = a.Customers.Address,
                     codigo_postal = a.Customers.PostalCode,
                     localidad = a.Customers.City,
                     provincia = a.Customers.Region,
                     re = 0,
                     detalles_con_iva = 1,
                     TaxType = 2,

                 }).First();
                var isTaxFree = false;




                // Tax here is a percentage: a null rate takes defaultTax, so 0.21 becomes 21 and a
                // stored 0.1 becomes 10.
                var detalles_ = Startup.fsql.Select<ResOrderDetails>()
                     .Where(a => a.OrderID == OrderID)
              .ToList(a => new
              {
                  Quantity = a.Quantity ?? 0,
                  ProductName = a.ProductName,
                  UnitPrice = a.UnitPrice,
                  PriceBase = a.PriceBase,
                  Discount = Convert.ToDecimal(a.Discount),
                  DiscountedPrice = (a.UnitPrice * (Convert.ToDecimal(a.Discount)) / 100),
                  Tax = ((a.Tax ?? defaultTax) * 100f),
              });


                var detalles = new List<TicketBAI.FacturasAlta.Detalle>() { };
                // One detail per order line. A blank product name becomes "Varios". A zero rate is
                // replaced by defaultTax, so it is sent as 21 with the default, and the rate is
                // truncated to an int.
                detalles_.ForEach(a =>
                {
                    detalles.Add(new TicketBAI.FacturasAlta.Detalle()
                    {
                        nombre = (string.IsNullOrWhiteSpace(a.ProductName) ? "Varios" : a.ProductName),
                        cantidad = a.Quantity,
                        precio_unidad = a.UnitPrice,
                        descuento_porcentual = a.Discount,

                        iva = isTaxFree ? 0 : (int)(a.Tax == 0f ? defaultTax * 100f : a.Tax),
                        exenta = isTaxFree ? 1 : (int?)null,
                        Causa_exenta = isTaxFree ? TicketBAI.FacturasAlta.Causa_exenta.No_Sujeto : (TicketBAI.FacturasAlta.Causa_exenta?)null,

                    });
                });




            // The titular follows the same fallback rule as in the other TicketBAI calls; factura
            // starts empty and gets its type below.
            TicketBAI.FacturasAlta facturas = new TicketBAI.FacturasAlta()
            {

                titular = new TicketBAI.FacturasAlta.Titular()
                {
                    nif = string.IsNullOrWhiteSpace(taxNumber) ? "X0000000T" : taxNumber == "demo" ? "X0000000T" : taxNumber,
                    codigo = string.IsNullOrWhiteSpace(appSetting.TicketBAICode) ? "YOUR_TICKETBAI_CODE" : appSetting.TicketBAICode,
                },

                factura = new TicketBAI.FacturasAlta.Factura(),
                detalles = detalles,


            };




                // One E_Invoice row per attempt records the request, the response and any error
                // for this order.
                E_Invoice e_Invoice = new E_Invoice()
                { OrderID = OrderID };

                // A full invoice F1 with a recipient is issued only when the customer has a NIF
                // and is not customer 1; otherwise it is a simplified F2 with no recipient,
                // flagged IsTicket so the printout says Factura Simplificada.
                if (!(string.IsNullOrEmpty(destinatario.nif) || destinatario.CustomerID == 1))
                {
                    /* 如果需要TBAI  */
                    facturas.factura.FacturaTipo = TicketBAI.FacturasAlta.FacturaTipo.F1;
                    facturas.destinatario = destinatario;
                }
                else
                {
                    facturas.factura.FacturaTipo = TicketBAI.FacturasAlta.FacturaTipo.F2;
                    e_Invoice.IsTicket = true;
                }
                facturas.factura.detalles_con_iva = destinatario.detalles_con_iva;

                e_Invoice.CustomerName = destinatario.nombre;





                // The request is kept on the row before sending, so a failed call still leaves
                // what was sent.
                e_Invoice.RequestTbai = facturas;

                // Marks the order with EInvoiceUUID "0" before sending. The report UUID lists skip
                // "0", so a pending or failed attempt adds no tax summary.
                Startup.fsql.Update<ResOrders>()
                    .Set(a => a.EInvoiceUUID, "0")
                    .Where(a => a.OrderID == OrderID).ExecuteAffrows();
                try
                {
                // The insert happens before the remote call so the catch below can attach an error
                // to this row by its ID.
                var id = Startup.fsql.Insert<E_Invoice>().AppendData(e_Invoice).ExecuteIdentity();
                e_Invoice.ID = (int)id;
                string data_str = JsonConvert.SerializeObject(facturas, setting);

                TicketBAI.FacturasRespone res = JsonConvert.DeserializeObject<TicketBAI.FacturasRespone>(await FacturaAlta(data_str));
                // An empty or unparsable reply gives null here; the row keeps only its request and
                // the order keeps "0".
                if (res == null)
                {
                    return new TicketBAI.FacturasRespone
                    {
                        ErrorCode =1,
                        Error="API return null"
                    };
                }
                e_Invoice.ResponseTbai = res;
                // If the reply carries no factura, these reads throw and the inner catch records
                // the message on the row and the order.
                e_Invoice.serie = res.factura.serie ?? "";
                e_Invoice.numero = res.factura.numero.ToString();
                e_Invoice.UUID = res.factura.tbai;
                e_Invoice.Url = res.factura.qr;
                e_Invoice.Error = res.Error;
                // Writes the whole row, including UUID, series, number, QR URL and error, by
                // primary key.
                Startup.fsql.Update<E_Invoice>()
                      .SetSource(e_Invoice).ExecuteAffrows();

                // Then sets ResponseTbai again by ID; the stored reply is what 处理票号, 处理IvaDetalles
                // and annulment read later.
                Startup.fsql.Update<E_Invoice>()
                 .Set(a => a.ResponseTbai, res)
                 .Where(a => a.ID == id)
                 .ExecuteAffrows();





                // Copies the result to the order. The stored number is "serie/numero", so series A
                // and number 15 give "A/15", and the service error text goes to EInvoiceNote.
                Startup.fsql.Update<ResOrders>()
                    .Set(a => a.EInvoiceUUID, e_Invoice.UUID)
                         .Set(a => a.EInvoiceNumber, e_Invoice.serie + "/" + e_Invoice.numero)
                         .Set(a => a.EInvoiceNote, res.Error)
                    .Where(a => a.OrderID == OrderID).ExecuteAffrows();

                // Console summary of the issued invoice; the Sum calls throw if detalles or ivas
                // is null, which the inner catch then records.
                using (ColoredTextRegion.Create(a => a.Orange().Bright()))
                {
                    Console.WriteLine("发票:");
                    Console.WriteLine($"     ID: {res.factura.numero} ");
                    Console.WriteLine($"     QR: {res.factura.qr} ");
                    Console.WriteLine($"     TBAI: {res.factura.tbai} ");
                    Console.WriteLine($"     数量: {res.detalles.Sum(a => a.cantidad)} ");
                    Console.WriteLine($"     税: {res.ivas.Sum(a => a.cuota_iva)} ");
                    Console.WriteLine($"     _base: {res.ivas.Sum(a => a._base)} ");
                    Console.WriteLine($"     tipo_iva: {res.ivas.Sum(a => a.tipo_iva)} ");
                }

                return res;
            }
            catch (Exception ex)
            {

                // If the insert itself failed, e_Invoice.ID is still 0 and this update matches no
                // invoice row, so only the order note records the error.
                Startup.fsql.Update<E_Invoice>()
                    .Set(a => a.Error, ex.Message)
                    .Where(a => a.ID == e_Invoice.ID).ExecuteAffrows();
                Startup.fsql.Update<ResOrders>()
                         .Set(a => a.EInvoiceNote, ex.Message)
                    .Where(a => a.OrderID == OrderID).ExecuteAffrows();

                return new TicketBAI.FacturasRespone
                {
                    ErrorCode = 1,
                    Error = ex.Message
                };
            }
            }
            catch (Exception e)
            {

                return new TicketBAI.FacturasRespone
                {
                    ErrorCode = 1,
                    Error = e.Message
                };
            }
        }

             
        /// <summary>
        /// 删除发票
        /// </summary>
        /// <param name="OrderID"></param>
        /// <param name="taxNumber"></param>
        /// <returns></returns>
        public async Task<TicketBAI.FormatoRetornoRespone> 删除发票TicketBAI(int OrderID, string taxNumber)
        {
            // Annuls the newest non-annulment invoice of the order and records the result as a
            // separate "Retorno" row. Returns ErrorCodigo 1 with "null" when there is no
            // successful invoice to annul.
            try
            {
        
                E_Invoice issuedInvoice = 查询TicketBAI_不含退单(OrderID);
                // Requires a stored reply with ErrorCode 0, so failed or pending attempts cannot
                // be annulled.
                if (!(issuedInvoice?.ResponseTbai != null && issuedInvoice?.ResponseTbai?.ErrorCode == 0))
                {
                    return new TicketBAI.FormatoRetornoRespone
                    {
                        ErrorCodigo = 1,
                        ErrorDescripcion = "null",
                    };

                }
                // The annulment names the invoice by the stored series and number, with the date
                // taken from the stored reply. Convert.ToInt32 throws on a number that is not
                // numeric, which the catch reports.
                TicketBAI.FormatoRetorno factura = new TicketBAI.FormatoRetorno()
                {

                    titular = new TicketBAI.FormatoRetorno.Titular()
                    {
                        nif = string.IsNullOrWhiteSpace(taxNumber) ? "X0000000T" : taxNumber == "demo" ? "X0000000T" : taxNumber,
                        codigo = string.IsNullOrWhiteSpace(appSetting.TicketBAICode) ? "YOUR_TICKETBAI_CODE" : appSetting.TicketBAICode,
                    },
                    factura = new TicketBAI.FacturasAlta.FacturaInfo()
                    {
                        serie = issuedInvoice.serie,
                        numero = Convert.ToInt32(issuedInvoice.numero),
                        fecha = issuedInvoice.ResponseTbai.factura.fecha,
                    }

                };





                    string data_str = JsonConvert.SerializeObject(factura, setting);

                    string json = JsonConvert.SerializeObject(factura, setting2);

                    Console.WriteLine(json.Replace(factura.titular.codigo, "***").Green());
                    TicketBAI.FormatoRetornoRespone res = JsonConvert.DeserializeObject<TicketBAI.FormatoRetornoRespone>(await FacturaAnulacion(data_str));

                    if (res == null)
                    {
                        return new TicketBAI.FormatoRetornoRespone
                        {
                            ErrorCodigo = 1,
                            ErrorDescripcion = "La operación falló, verifique la información. 操作失败,请检查."
                        };
                    }
                    json = JsonConvert.SerializeObject(res, Formatting.Indented);


                    // The annulment is stored as its own row with CustomerName "Retorno" and the
                    // returned estado in Error. The queries that exclude "Retorno" rows skip it,
                    // and the order itself is not changed here.
                    E_Invoice e_Invoice = new E_Invoice()
                    {
                        OrderID = OrderID,
                        CustomerName = "Retorno",
                        serie = res.factura.serie ?? "",
                        numero = res.factura.numero.ToString(),
                        Error = res.factura.estado,
                    };
                    Startup.fsql.Insert<E_Invoice>()
                  .AppendData(e_Invoice).ExecuteIdentity();

                    Console.WriteLine(json.Orange());
                    return res;
                
             

            }
            catch (Exception e)
            {

                return new TicketBAI.FormatoRetornoRespone
                {
                    ErrorCodigo = 1,
                    ErrorDescripcion = e.Message
                };
            }
        }








        /// <summary>
        /// 检查发票是否存在
        /// </summary>
        /// <param name="OrderID"></param>
        /// <param name="taxNumber"></param>
        /// <returns></returns>
        public async Task<TicketBAI.FacturaExistRespone> VerificarTicketBAIFactura(int OrderID, string taxNumber)
        {
            // Asks the service whether the newest successful invoice of the order exists. It
            // builds the request the same way 删除发票TicketBAI does and returns the reply, or
            // ErrorCodigo 1 on any problem.
            try
            {
                E_Invoice issuedInvoice = 查询TicketBAI_不含退单(OrderID);
                // Same precondition as annulment: a stored reply with ErrorCode 0, otherwise
                // ErrorCodigo 1 with "null" and no remote call.
                if (issuedInvoice?.ResponseTbai != null && issuedInvoice?.ResponseTbai?.ErrorCode == 0) { }
                else
                {
                    return new TicketBAI.FacturaExistRespone
                    {
                        ErrorCodigo = 1,
                        ErrorDescripcion = "null"
                    };

                }
                TicketBAI.FacturaExist datas = new TicketBAI.FacturaExist()
                {

                    titular = new TicketBAI.FormatoRetorno.Titular()
                    {
                        nif = string.IsNullOrWhiteSpace(taxNumber) ? "X0000000T" : taxNumber == "demo" ? "X0000000T" : taxNumber,
                        codigo = string.IsNullOrWhiteSpace(appSetting.TicketBAICode) ? "YOUR_TICKETBAI_CODE" : appSetting.TicketBAICode,
                    },
                    factura = new TicketBAI.FacturasAlta.FacturaInfo()
                    {
                        serie = issuedInvoice.serie,
                        numero = Convert.ToInt32(issuedInvoice.numero),
                        fecha = issuedInvoice.ResponseTbai.factura.fecha,
                    }

                };



                string data_str = JsonConvert.SerializeObject(datas, setting);

                string json = JsonConvert.SerializeObject(datas, setting2);

                Console.WriteLine(json.Replace(datas.titular.codigo, "***").Green());
                string result = await VerificarFactura(data_str);

                TicketBAI.FacturaExistRespone res = JsonConvert.DeserializeObject<TicketBAI.FacturaExistRespone>(result);

                if (res == null)
                {
                    return new TicketBAI.FacturaExistRespone
                    {
                        ErrorCodigo = 1,
                        ErrorDescripcion = "La operación falló, verifique la información. 操作失败,请检查."
                    };
                }
                json = JsonConvert.SerializeObject(res, Formatting.Indented);
                Console.WriteLine(json.Orange());
                return res;

            }
            catch (Exception e)
            {

                return new TicketBAI.FacturaExistRespone
                {
                    ErrorCodigo = 1,
                    ErrorDescripcion = e.Message
                };
            }
        }





        /// <summary>
        /// 验证资料TicketBAI
        /// </summary>
        /// <param name="taxNumber"></param>
        /// <returns></returns>
        public async Task<TicketBAI.VerificationRespone> 验证资料TicketBAI(string taxNumber)
        {
            // Checks the issuer's NIF and code against the service without touching the database;
            // failures come back as ErrorCodigo 1.
            try
            {
                
                TicketBAI.Verifications datas = new TicketBAI.Verifications()
                {


                    titular = new TicketBAI.FacturasAlta.Titular()
                    {
                        nif = string.IsNullOrWhiteSpace(taxNumber) ? "X0000000T" : taxNumber == "demo" ? "X0000000T" : taxNumber,
                        codigo = string.IsNullOrWhiteSpace(appSetting.TicketBAICode) ? "YOUR_TICKETBAI_CODE" : appSetting.TicketBAICode,
                    },

                };

                string data_str = JsonConvert.SerializeObject(datas, setting);

                string result = await Verification(data_str);

                TicketBAI.VerificationRespone result_ = JsonConvert.DeserializeObject<TicketBAI.VerificationRespone>(result);
                // A null here means the body was empty or the literal null, which is reported as
                // an authentication failure.
                if (result_ == null)
                {
                    return new TicketBAI.VerificationRespone
                    {
                        ErrorCodigo = 1,
                        ErrorDescripcion = "La autenticación falló, verifique la configuración. 验证失败,请检查设置."
                    };
                }
                string json = JsonConvert.SerializeObject(result_, Formatting.Indented);
                Console.WriteLine(json.Orange());
                return result_;
            }
            catch (Exception ex)
            {

                return new TicketBAI.VerificationRespone
                {
                    ErrorCodigo = 1,
                    ErrorDescripcion = ex.Message
                };
            }
        }

        /// <summary>
        /// 处理票号
        /// </summary>
        /// <param name="OrderID"></param>
        public void 处理票号(ref string strOutputData, int OrderID, ref string guidsn2, ref string UUID, string EInvoiceCertificationMark = null)
        {
            E_Invoice issuedInvoice = 查询TicketBAI_不含退单(OrderID);

            if (issuedInvoice?.ResponseTbai != null && issuedInvoice?.ResponseTbai?.ErrorCode == 0)
            {
                UUID = issuedInvoice.UUID;
                guidsn2 = issuedInvoice.Url;

                #region 发票
                // The heading depends on IsTicket, which 导出TicketBAI sets for F2 invoices.
                ObjectUtils.AddNewLine(ref strOutputData, issuedInvoice.IsTicket ? " - Factura Simplificada - " : " - Factura - ", true);
                ObjectUtils.AddNewLine(ref strOutputData, "Numero de factura : " + issuedInvoice.serie + "/" + issuedInvoice.numero, true);
                // Date and time are read from the stored service reply, not from the order.
                ObjectUtils.AddNewLine(ref strOutputData, "Fecha de factura : " + issuedInvoice.ResponseTbai.factura.fecha + " " + issuedInvoice.ResponseTbai.factura.hora, true);
                ObjectUtils.AddNewBlankLine(ref strOutputData);

                // With no equivalence surcharge (cuota_re) on any rate, a four-column table is
                // printed; otherwise the REQ and C.REQ columns are added. Header padding matches
                // the widths passed to Format2Num for each column.
                if (issuedInvoice.ResponseTbai.ivas.Sum(a => a.cuota_re) == 0)
                {
                    ObjectUtils.AddNewLine(ref strOutputData, "Tipo" + "   Base ".PadLeft(8) + "   IVA  ".PadLeft(8) + "   Total".PadLeft(10), true);
                    // One line per VAT rate in ascending order, as returned by the service.
                    foreach (var a in issuedInvoice.ResponseTbai.ivas.OrderBy(a => a.tipo_iva))
                    {
                        ObjectUtils.AddNewLine(ref strOutputData, a.tipo_iva.Format2Num(3, 0) + ("%".PadLeft(1))
                         + a._base.Format2Num(8, 2) + a.cuota_iva.Format2Num(8, 2) + a.total.Format2Num(10, 2), true);
                    }
                }
                else
                {
                    ObjectUtils.AddNewLine(ref strOutputData, "Tipo" + "  Base ".PadLeft(8) + " IVA ".PadLeft(7) + " REQ ".PadLeft(7) + " C.REQ".PadLeft(7) + " Total ".PadLeft(9), true);
                    foreach (var a in issuedInvoice.ResponseTbai.ivas.OrderBy(a => a.tipo_iva))
                    {
                        ObjectUtils.AddNewLine(ref strOutputData, a.tipo_iva.Format2Num(3, 0) + ("%".PadLeft(1))
                          + a._base.Format2Num(8, 2) + a.cuota_iva.Format2Num(7, 2) + (a.tipo_re.Format2Num(7, 2)) + (a.cuota_re.Format2Num(7, 2)) + a.total.Format2Num(9, 2), true);
                    }
                }
                ObjectUtils.AddNewBlankLine(ref strOutputData);
                // The certification mark is printed between blank lines; when it is null, what
                // gets appended depends on ObjectUtils.AddNewLine.
                ObjectUtils.AddNewLine(ref strOutputData, EInvoiceCertificationMark, true);
                ObjectUtils.AddNewBlankLine(ref strOutputData);
                #endregion
            }
        }

        /// <summary>
        /// 获取报表税率
        /// </summary>
        /// <returns></returns>
        public string 处理IvaDetalles(List<string> ListEInvoiceUUID)
        {
            if (!ListEInvoiceUUID.Any()) return "";
            string str = string.Empty; 
            // Annulment rows are excluded; each match gives its stored reply.
            var ivas = Startup.fsql.Select<E_Invoice>()
                .Where(a => ListEInvoiceUUID.Contains(a.UUID) && a.CustomerName != "Retorno")
                .ToList(a => a.ResponseTbai);
            if(!ivas.Any()) return "";
   
            List<TicketBAI.FacturasRespone.Iva> listIvas = new List<TicketBAI.FacturasRespone.Iva>();

            // Only replies with ErrorCode 0 contribute, and their ivas lists are flattened into
            // one list.
            ivas.Where(a => a.ErrorCode ==0).Select(a => a.ivas).ToList().ForEach(a => a.ForEach(b => listIvas.Add(b)));

            // Groups by VAT rate and sums the amounts: two invoices with a 10 % row of base 5.00
            // and 7.00 give one 10 % row with base 12.00.
            var listIvasGroup = listIvas.GroupBy(a => a.tipo_iva).Select(a => new TicketBAI.FacturasRespone.Iva()
            {
                tipo_iva = a.Key,
                _base = a.Sum(b => b._base),
                cuota_iva = a.Sum(b => b.cuota_iva),
                tipo_re = a.Sum(b => b.tipo_re),
                cuota_re = a.Sum(b => b.cuota_re),
                total = a.Sum(b => b.total),
            });

            // The layout follows the same rule as 处理票号: four columns when no group has a surcharge
            // amount, six otherwise.
            if (listIvasGroup.Sum(a => a.cuota_re) == 0)
                ObjectUtils.AddNewLine(ref str, "Tipo" + "   Base ".PadLeft(8) + "   IVA  ".PadLeft(8) + "   Total".PadLeft(10), false);
            else ObjectUtils.AddNewLine(ref str, "Tipo" + "  Base ".PadLeft(8) + " IVA ".PadLeft(7) + " REQ ".PadLeft(7) + " C.REQ".PadLeft(7) + " Total ".PadLeft(9), false);

            foreach (var a in listIvasGroup.OrderBy(b => b.tipo_iva))
            {
                if (listIvasGroup.Sum(b => b.cuota_re) == 0) ObjectUtils.AddNewLine(ref str, a.tipo_iva.Format2Num(3, 0) + ("%".PadLeft(1))
                + a._base.Format2Num(8, 2) + a.cuota_iva.Format2Num(8, 2) + a.total.Format2Num(10, 2), true);

                else ObjectUtils.AddNewLine(ref str, a.tipo_iva.Format2Num(3, 0) + ("%".PadLeft(1))
                    + a._base.Format2Num(8, 2) + a.cuota_iva.Format2Num(7, 2) + (a.tipo_re.Format2Num(7, 2)) + (a.cuota_re.Format2Num(7, 2)) + a.total.Format2Num(9, 2), true);

            }


            return str;

        }



        /// <summary>
        /// 删除指定员工
        /// </summary>
        /// <param name="ID">员工ID</param>
        /// <returns></returns>
        public long DeleteUser(int ID)
        {
            // Deletes by EmployeeID and returns the number of rows removed.
            return Startup.fsql.Delete<ConfigLite>().Where(a => a.EmployeeID == ID).ExecuteAffrows();
        }

        /// <summary>
        /// 新建员工
        /// </summary>
        /// <param name="item">员工参数</param>
        /// <returns></returns>
        public long AddUser(ConfigLite item)
        {
            return Startup.fsql.Insert<ConfigLite>().AppendData(item).ExecuteAffrows();
        }

        /// <summary>
        /// 编辑员工
        /// </summary>
        /// <param name="item">员工参数</param>
        /// <returns></returns>
        public long EditUser(ConfigLite item)
        {
            return Startup.fsql.Update<ConfigLite>().SetSource(item).ExecuteAffrows();
        }

        public long UpdateUser(ConfigLite item)
        {
            return Startup.fsql.Update<ConfigLite>().SetSource(item).ExecuteAffrows();
        }

        public long UpdateUser(int ID, string UserPW)
        {
            // Changes only the password column of the given employee.
            return Startup.fsql.Update<ConfigLite>().Set(a => a.UserPW, UserPW).Where(a => a.EmployeeID == ID).ExecuteAffrows();
        }

        public ConfigLite GetTop1User()
        {
            // Lowest EmployeeID among users not hidden; FreeSql's First gives null when every user
            // is hidden or none exist.
            return Startup.fsql.Select<ConfigLite>().Where(a => a.User_hide == false).OrderBy(a => a.EmployeeID).First();
        }

        public List<ConfigLite> GetUser()
        {
            return Startup.fsql.Select<ConfigLite>().Where(a => a.User_hide == false).OrderBy(a => a.EmployeeID).ToList();
        }
        public List<ConfigNameOnly> GetUserNameOnly()
        {
            return Startup.fsql.Select<ConfigNameOnly>().Where(a => a.User_hide == false).OrderBy(a => a.EmployeeID).ToList();
        }
        public List<ConfigNameRes> GetUserRes()
        {
            // Same visible-users filter and order, read through the ConfigNameRes projection.
            return Startup.fsql.Select<ConfigNameRes>().Where(a => a.User_hide == false).OrderBy(a => a.EmployeeID).ToList();
        }

        public long UpdateUserRes(ConfigNameRes item)
        {
            return Startup.fsql.Update<ConfigNameRes>().SetSource(item).ExecuteAffrows();
        }
        public long UpdateUserResIgnorePassword(ConfigNameRes item)
        {
            // Full update by primary key except UserPW, so editing a user does not overwrite the
            // stored password.
            return Startup.fsql.Update<ConfigNameRes>().SetSource(item).IgnoreColumns(a => a.UserPW ).ExecuteAffrows();
        }

        /// <summary>
        /// 清除全部待办
        /// </summary>
        /// <returns></returns>
        public long DeleteAllTaskList()
        {
            // The always-true condition deletes every task row.
            return Startup.fsql.Delete<TaskList>().Where(a => true).ExecuteAffrows();
        }

            /// <summary>
            /// 删除待办
            /// </summary>
            /// <returns></returns>
            public long DeleteTaskList(int ID)
        {
            return Startup.fsql.Delete<TaskList>().Where(a => a.ID == ID).ExecuteAffrows();
        }

        /// <summary>
        /// 新增待办
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public long AddTaskList(TaskList item)
        {
            return Startup.fsql.Insert<TaskList>().AppendData(item).ExecuteAffrows();
        }

        public long EditTaskList(TaskList item)
        {
            return Startup.fsql.Update<TaskList>().SetSource(item).ExecuteAffrows();
        }

        public long UpdateTaskList(TaskList item)
        {
            // Updates only the Code column of the row matched by the item's primary key.
            return Startup.fsql.Update<TaskList>().SetSource(item).UpdateColumns(a => a.Code).ExecuteAffrows();
        }

        public long UpdateTaskList(int ID, string Code)
        {
            return Startup.fsql.Update<TaskList>().Set(a => a.Code, Code).Where(a => a.ID == ID).ExecuteAffrows();
        }

        public TaskList GetTop1TaskList()
        {
            // A task is pending while Code is null; this gives the oldest pending one, or null
            // when none is left.
            return Startup.fsql.Select<TaskList>().Where(a => a.Code == null).OrderBy(a => a.ID).First();
        }

        public List<TaskList> GetTaskList()
        {
            // All pending tasks, oldest ID first.
            return Startup.fsql.Select<TaskList>().Where(a => a.Code == null).OrderBy(a => a.ID).ToList();
        }
        // ========= 秘 钥 ==========
        public static string PP2012
        {
            get { return DecryptByAES(""); }
        }

        public static string PP2011
        {
            get { return DecryptByAES(""); }
        }
        public static string PP2000
        {
            get { return DecryptByAES(""); }
        }




        /// <summary>
        /// Decrypts base64 AES-CBC text with PKCS7 padding and returns it as a string. Null or
        /// whitespace input comes back unchanged. Bad base64 throws FormatException, and a wrong
        /// key or padding throws CryptographicException.
        /// </summary>
        public static string DecryptByAES(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return input;
            }

            byte[] inputBytes = Convert.FromBase64String(input);

            using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
            {
                rijndaelManaged.Mode = CipherMode.CBC;
                rijndaelManaged.Padding = PaddingMode.PKCS7;
                // A 128-bit feedback size matches the AES block size.
                rijndaelManaged.FeedbackSize = 128;

                rijndaelManaged.Key = System.Text.Encoding.UTF8.GetBytes(Decrypt_Key);
                rijndaelManaged.IV = Encoding.UTF8.GetBytes(Decrypt_AES_IV);

                ICryptoTransform transform = rijndaelManaged.CreateDecryptor(rijndaelManaged.Key, rijndaelManaged.IV);

                using (MemoryStream memoryStream = new MemoryStream(inputBytes))
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Read))
                    {
                        // StreamReader decodes the plaintext as UTF-8 unless a byte order mark
                        // says otherwise.
                        using (StreamReader streamReader = new StreamReader(cryptoStream))
                        {
                            return streamReader.ReadToEnd();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 根据配置名模糊搜索是否匹配,如果无匹配则显示全部配置
        /// </summary>
        /// <param name="search">配置名  模糊搜索是否匹配</param>
        /// <returns></returns>
        public List<configWeb> LoadConfigs(string search = null)
        {
            // Settings with an empty description and the keys km800 and ExpiredDate are never
            // listed. A search matches the description, value or key name, and results are sorted
            // by description when searching, by ID otherwise.
            return Startup.fsql.Select<configWeb>().Where(a => a.Descr != "" && a.keyname != "km800" && a.keyname != "ExpiredDate")
                .WhereIf(!string.IsNullOrWhiteSpace(search) && search.Length > 0, a => a.Descr.Contains(search) || a.kevalue.Contains(search) || a.keyname.Contains(search))
                .OrderByIf(!string.IsNullOrWhiteSpace(search), a => a.Descr)
                .OrderByIf(string.IsNullOrWhiteSpace(search), a => a.ID).ToList();
        }

        public List<configWebLite> LoadConfigsLite()
        {
            return Startup.fsql.Select<configWebLite>().ToList();
        }

        /// <summary>
        /// Flattens all settings into one JSON object of keyname to value; JObject.Add throws
        /// ArgumentException if two rows share a keyname.
        /// </summary>
        public JObject LoadCfgs2Json()
        {
            List<configWebLite> confs = LoadConfigsLite();
            JObject Cfgs = new JObject();
            foreach (var a in confs)
            {
                Cfgs.Add(new JProperty(a.keyname, a.kevalue));
            }
            return Cfgs;
        }

        /// <summary>
        /// 删除指定的配置项数据
        /// </summary>
        /// <param name="ID">配置项ID</param>
        /// <returns></returns>
        public long DeleteConfig(int ID)
        {
            return Startup.fsql.Delete<configWeb>().Where(a => a.ID == ID).ExecuteAffrows();
        }

        /// <summary>
        /// 新建配置项
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public long AddConfig(configWeb item)
        {
            return Startup.fsql.Insert<configWeb>().AppendData(item).ExecuteAffrows();
        }

        /// <summary>
        /// 编辑配置
        /// </summary>
        /// <param name="item">所有字段</param>
        /// <returns></returns>
        public long EditConfig(configWeb item)
        {
            return Startup.fsql.Update<configWeb>().SetSource(item).ExecuteAffrows();
        }

        /// <summary>
        /// 通过keyname更新这个键的相应值,,仅用于输入界面更新相应的值
        /// </summary>
        /// <param name="item">Key 是keyname kevalue</param>
        /// <returns></returns>
        public long UpdateConfig(configWeb item)
        {
            // Writes only kevalue, matched by the item's primary key; the other fields in item are
            // ignored.
            return Startup.fsql.Update<configWeb>().SetSource(item).UpdateColumns(a => a.kevalue).ExecuteAffrows();
        }

        public long UpdateConfig(string keyname, string kevalue)
        {
            // Updates every row with that keyname; returns 0 when the key does not exist, and no
            // row is inserted.
            return Startup.fsql.Update<configWeb>().Set(a => a.kevalue, kevalue).Where(a => a.keyname == keyname).ExecuteAffrows();
        }

        public string GetConfig(string keyname)
        {

            // Takes at most one row, so a missing key gives null and duplicates give whichever row
            // the database returns first.
            var values = Startup.fsql.Select<configWebLite>().Where(a => a.keyname == keyname).Take(1).ToList(a => a.kevalue);
            if (values.Any())
                return values.First();
            return null;
        }


        /// <summary>
        /// 没有时创建并设置表的默认约束
        /// </summary>
        /// <returns></returns>
        public string 添加默认值(string tablename, string columnsName, string defaultValue)
        {
            return TableColumnSetDefaultValue(tablename, columnsName, defaultValue);
        }
        /// <summary>
        /// Returns SQL Server text for the caller to run and executes nothing. It adds a default
        /// constraint only when the column has none. Square brackets are stripped for the name
        /// lookup but kept in ALTER TABLE. Single quotes in the value are doubled, so it's becomes
        /// 'it''s'.
        /// </summary>
        public string TableColumnSetDefaultValue(string tablename, string columnsName, string defaultValue)
        {

            return $@"IF NOT EXISTS (SELECT name FROM sysobjects WHERE id = ( SELECT syscolumns.cdefault FROM sysobjects 
                    INNER JOIN syscolumns ON sysobjects.Id = syscolumns.Id
                        WHERE sysobjects.name = N'{tablename.TrimStart('[').TrimEnd(']')}' AND syscolumns.name = N'{columnsName}' ) )
                     ALTER TABLE {tablename}  ADD  DEFAULT (('{defaultValue?.Replace("'", "''")}')) FOR[{columnsName}];";
        }

        /// <summary>
        /// 没有时添加 一列
        /// </summary>
        /// <returns></returns>
        public string TableAddColumn(string tablename, string columnsName, string datatype, string defaultValue = "")
        {

            return $@"IF NOT EXISTS (SELECT syscolumns.name FROM sysobjects 
                    INNER JOIN syscolumns ON sysobjects.Id = syscolumns.Id
                        WHERE sysobjects.name = N'{tablename.TrimStart('[').TrimEnd(']')}' AND syscolumns.name = N'{columnsName}' )
                     ALTER TABLE {tablename}  ADD {columnsName} {datatype} { (string.IsNullOrEmpty(defaultValue) ? "" : "DEFAULT " + defaultValue)};";
        }

        public long GetCustomersCount(int? forceCount = null)
        {
            // A given forceCount is returned as is, with no query.
            return forceCount ?? Startup.fsql.Select<ResCustomersLite>().Count();
        }

        /// <summary>
        /// Filters for the table (desk) screens: Search and CusGroupID narrow the customer list,
        /// and PageLimit caps the rows returned. OrderbyBusyDesk sorts by order status, WhereSQL is
        /// added as a raw condition, and IsSelectCusGroup2 keeps only desks whose order has a
        /// ShipCustomerID.
        /// </summary>
        public class MesasOptions
        {
            public string Currency { get; set; } = "€";
            /// <summary>
            /// 搜索有关键字的客户ID，名称等信息
            /// </summary>
            public string Search { get; set; }
            public int? CusGroupID { get; set; }
            public int? PageLimit { get; set; } // 结果行数
            public bool OrderbyBusyDesk { get; set; }
            public string WhereSQL { get; set; }
            public bool IsSelectCusGroup2 { get; set; }
        }

        /// <summary>
        /// DeskConut is the count before PageLimit is applied, so the client can show how many
        /// desks exist beyond the returned page.
        /// </summary>
        public class DeskRes
        {
            public List<ResCustomersDto> DeskList { get; set; }
            public long DeskConut { get; set; }
        }

        public List<ResCustomersLite> DeskLoad(MesasOptions _reportOptions)
        {
            // Ordering by ID length and then ID gives numeric-like order for numeric IDs: "2"
            // before "10".
            var p = Startup.fsql.Select<ResCustomersLite>().Include(a => a.CusGroupNames)
               .WhereIf(_reportOptions.CusGroupID.HasValue, a => a.CusGroup == _reportOptions.CusGroupID)
               .WhereIf(!string.IsNullOrWhiteSpace(_reportOptions.Search), a => a.CustomerID.Contains(_reportOptions.Search) || a.Address.StartsWith(_reportOptions.Search) || a.CompanyName.Contains(_reportOptions.Search) || a.Phone.Contains(_reportOptions.Search))
               .OrderBy(a => a.CustomerID.Length)
               .OrderBy(a => a.CustomerID);

            if (_reportOptions.PageLimit.HasValue) p = p.Limit(_reportOptions.PageLimit.Value);
            return p.ToList();
        }

        /// <summary>
        /// Lists desks (customers) with the state of their open order laid over them, then filters,
        /// sorts and pages the result in memory.
        /// </summary>
        public DeskRes DeskInit(MesasOptions _reportOptions)
        {
            // Without IsSelectCusGroup2, only orders whose status is neither "注销" nor "已结账" count
            // as open. With it, && binds tighter than ||, so orders that have a ShipCustomerID are
            // included whatever their status.
            var orders = Startup.fsql.Select<ResOrders>()
                .WhereIf(!_reportOptions.IsSelectCusGroup2, a => a.Status != "注销" && a.Status != "已结账")
                .WhereIf(_reportOptions.IsSelectCusGroup2, a => a.ShipCustomerID != null || a.Status != "注销" && a.Status != "已结账");
            var ordersDto = orders.ToList(a => new { a.CustomerID, a.Status, a.OrderID, a.RequiredDate, a.ShipType, a.SubTotal, a.ShipCustomerID });

            // WhereSQL is applied as a raw SQL condition when it has text.
            var dbTable = Startup.fsql.Select<ResCustomersDto>()
                .WhereIf(!string.IsNullOrWhiteSpace(_reportOptions.WhereSQL), _reportOptions.WhereSQL)
                .WhereIf(!string.IsNullOrWhiteSpace(_reportOptions.Search), a => a.CompanyName.Contains(_reportOptions.Search) || a.Phone.Contains(_reportOptions.Search))
                .WhereIf(_reportOptions.CusGroupID.HasValue, a => a.CusGroup == _reportOptions.CusGroupID)

                .OrderBy(a => a.CusGroup)
                .OrderBy(a => a.CustomerID.Length)
                .OrderBy(a => a.CustomerID);

            var desks = dbTable.ToList();

            // Each open order overwrites the matching desk's fields, so when a customer has
            // several open orders, the last one in query order wins.
            foreach (var openOrder in ordersDto.Where(a => a.CustomerID != null))
            {
                var a = desks.FirstOrDefault(b => b.CustomerID.Equals(openOrder.CustomerID));
                if (a != null)
                {
                    a.Status = openOrder.Status;
                    a.OrderID = openOrder.OrderID;
                    a.RequiredDate = openOrder.RequiredDate;
                    a.ShipType = openOrder.ShipType;
                    // A null SubTotal becomes 0 so a desk with an empty order still shows an
                    // amount.
                    a.SubTotal = openOrder.SubTotal ?? 0; // 金额0的情况下也能显示
                    a.ShipCustomerID = openOrder.ShipCustomerID;
                }
            }
            // ShipCustomerID is turned into a display label: blank becomes an empty string, and
            // anything else becomes "* " plus the desk's CompanyName.
            desks.ForEach(a => a.ShipCustomerID = string.IsNullOrWhiteSpace(a.ShipCustomerID) ? "" : "* " + a.CompanyName);
            // This filter relies on the label just built, where an empty string means no ship
            // customer.
            if (_reportOptions.IsSelectCusGroup2) desks = desks.Where(a => a.ShipCustomerID != "").ToList();
            // Busy desks are sorted first when asked, or when paging would cut the list: 35 desks
            // with PageLimit 20 get sorted, and 15 with PageLimit 20 keep their database order.
            // The default string comparer puts a null Status after any text.
            if (_reportOptions.OrderbyBusyDesk || (_reportOptions.PageLimit.HasValue && desks.Count > _reportOptions.PageLimit.Value)) desks = desks.OrderByDescending(a => a.Status).ToList();

            var deskCount = desks.Count; // 需要满足 pagelimit 前的总数
            if (_reportOptions.PageLimit.HasValue) desks = desks.Take(_reportOptions.PageLimit.Value).ToList();
            return new DeskRes()
            {
                DeskList = desks,
                DeskConut = deskCount
            };
        }

        /// <summary>
        /// Bulk-inserts 1000 test customers in group 2 and returns the rows inserted. With 50
        /// existing customers, the IDs run from 51 to 1050 and the phones from 888800051 to
        /// 888801050.
        /// </summary>
        public int TestAddCustomers()
        {
            var id = Startup.fsql.Select<ResCustomersLite>().Count() + 1;
            var customers = new List<ResCustomersLite>() { };

            for (int i = 0; i < 1000; i++)
            {
                string id2 = (id + i).ToString();
                string tel = (888800000 + id + i).ToString();
                var a1 = new ResCustomersLite
                {
                    username = id2,
                    password = id2,
                    CustomerID = id2,
                    CompanyName = tel,
                    Address = "",
                    City = "",
                    PostalCode = "",
                    Phone = tel,
                    CusGroup = 2,
                    TaxNumber = "",
                    Color = "White",
                };
                customers.Add(a1);
            }

            return Startup.fsql.Insert<ResCustomersLite>().AppendData(customers).ExecuteAffrows();
        }

        /// <summary>
        /// 删除指定的客户
        /// </summary>
        /// <param name="CustomerID">客户代码</param>
        /// <returns></returns>
        public long DeleteCustomer(string CustomerID)
        {
            return Startup.fsql.Delete<ResCustomersLite>().Where(a => a.CustomerID == CustomerID).ExecuteAffrows();
        }

        /// <summary>
        /// 新增客户
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public long AddCustomer(ResCustomersLite item)
        {
            return Startup.fsql.Insert<ResCustomersLite>().AppendData(item).ExecuteAffrows();
        }

        /// <summary>
        /// 编辑客户
        /// </summary>
        /// <param name="item">不比编辑用户名和密码</param>
        /// <returns></returns>
        public long EditCustomer(ResCustomersLite item)
        {
            // Updates every column but username and password, so editing a customer keeps its
            // login.
            return Startup.fsql.Update<ResCustomersLite>().SetSource(item).IgnoreColumns(a => new { username = a.username, password = a.password }).ExecuteAffrows();
        }

        /// <summary>
        /// 统计菜品类别数量
        /// </summary>
        /// <returns></returns>
        public long CategorieCount
        {
            get { return Startup.fsql.Select<ResCategories>().Count(); }
        }

        /// <summary>
        /// 加载菜品类别
        /// </summary>
        /// <returns></returns>
        public List<ResCategories> LoadCategories()
        {
            // Sorted by print group, then by category ID within each group.
            return Startup.fsql.Select<ResCategories>().OrderBy(a => a.PrintGroup).OrderBy(a => a.CategoryID).ToList();
        }

        /// <summary>
        /// 删除指定菜品类别
        /// </summary>
        /// <param name="CategoryID">类别ID号</param>
        /// <returns></returns>
        public long DeleteCategories(int CategoryID)
        {
            return Startup.fsql.Delete<ResCategories>().Where(a => a.CategoryID == CategoryID).ExecuteAffrows();
        }

        /// <summary>
        /// 增加类别
        /// </summary>
        /// <param name="item">菜品类别参数</param>
        /// <returns></returns>
        public long AddCategories(ResCategories item)
        {
            return Startup.fsql.Insert<ResCategories>().AppendData(item).ExecuteAffrows();
        }

        public long EditCategories(ResCategories item)
        {
            return Startup.fsql.Update<ResCategories>().SetSource(item).ExecuteAffrows();
        }

        public long NextProductCode
        {
            // One more than the highest ProductID, computed by a query on every read.
            get { return Startup.fsql.Select<ResProducts>().Max(a => a.ProductID) + 1; }
        }

        /// <param name="enablePhoto"></param>
        /// <param name="EditCategoryID"></param>
        /// <param name="search"></param>
        /// <param name="searchWithPrix">指定是否有空 会完全匹配搜索关键字</param>
        /// <returns></returns>
        public List<ResProducts> GetProducts(bool enablePhoto, int? EditCategoryID, string search, bool searchWithPrix)
        {
            var products = Startup.fsql.Select<ResProducts>()
                .Include(a => a.resCategories)
                .WhereIf(EditCategoryID != -1 && EditCategoryID.HasValue, a => a.CategoryID == EditCategoryID)
                .WhereIf(!string.IsNullOrWhiteSpace(search) && !searchWithPrix, a => a.UserCode.Contains(search) || a.ProductName.Contains(search) || a.ProductName2.Contains(search))
                .WhereIf(!string.IsNullOrWhiteSpace(search) && searchWithPrix, a => a.UserCode.StartsWith(search) || a.ProductName.StartsWith(search) || a.ProductName2.StartsWith(search))
                .OrderBy(a => a.resCategories.PrintGroup).OrderBy(a => a.resCategories.CategoryID).OrderBy(a => a.UserCode.Length).OrderBy(a => a.UserCode)
                .ToList();
            // Without photos, Picture is blanked in memory to keep the payload small; the database
            // row is not changed.
            if (!enablePhoto) products.ForEach(a => a.Picture = "");
            return products;
        }

        /// <summary>
        /// 统计产品数量
        /// </summary>
        /// <returns></returns>
        public long ProductCount()
        {
            return Startup.fsql.Select<ResProducts>().Count();
        }

        /// <summary>
        /// 删除指定ID的产品
        /// </summary>
        /// <param name="ProductID"></param>
        /// <returns></returns>
        public long DeleteProduct(int ProductID)
        {
            return Startup.fsql.Delete<ResProducts>().Where(a => a.ProductID == ProductID).ExecuteAffrows();
        }

        /// <summary>
        /// 新增产品
        /// </summary>
        /// <param name="item">产品参数</param>
        /// <returns></returns>
        public long AddProduct(ResProducts item)
        {
            return Startup.fsql.Insert<ResProducts>().AppendData(item).ExecuteAffrows();
        }

        public long EditProduct(ResProducts item)
        {
            return Startup.fsql.Update<ResProducts>().SetSource(item).ExecuteAffrows();
        }

        public List<ResProducts> ProductUnitsOnOrder()
        {
            // A null UnitsOnOrder counts as 0, so only products with a positive count are listed,
            // largest first.
            return Startup.fsql.Select<ResProducts>().Where(a => (a.UnitsOnOrder ?? 0) > 0).OrderByDescending(a => a.UnitsOnOrder).ToList();
        }

        /// <summary>
        /// ProductsOptions, OrdersOptions and ReportOptions have the same members; Status defaults
        /// to "已结账", and a null OrderDate1 makes the report queries use today's date.
        /// </summary>
        public class ProductsOptions
        {
            public string Status { get; set; } = "已结账";
            public string OrderDate2 { get; set; } = "";

            public bool IsOrderListOnlyApp { get; set; } // 默认-报表查询是 app过滤 还是非App过滤
            public bool IsReportHistory { get; set; } // 默认-查询今日还是历史报表
            public bool IsReportMounth { get; set; } // 默认-查询月份报表
            public bool IsReportHistoryByDay { get; set; } // 默认-查询今天的还是历史报表

            private DateTime? _OrderDate1;
            public DateTime? OrderDate1
            {
                get
                {
                    return _OrderDate1;
                }

                set
                {
                    _OrderDate1 = value;
                }
            }
        }

        public class OrdersOptions
        {
            public string Status { get; set; } = "已结账";
            public string OrderDate2 { get; set; } = "";

            public bool IsOrderListOnlyApp { get; set; } // 默认-报表查询是 app过滤 还是非App过滤
            public bool IsReportHistory { get; set; } // 默认-查询今日还是历史报表
            public bool IsReportMounth { get; set; } // 默认-查询月份报表
            public bool IsReportHistoryByDay { get; set; } // 默认-查询今天的还是历史报表

            private DateTime? _OrderDate1;
            public DateTime? OrderDate1
            {
                get
                {
                    return _OrderDate1;
                }

                set
                {
                    _OrderDate1 = value;
                }
            }
        }

        /// <summary>
        /// Drives LoadReport, LoadReportDay and LoadReportHistory. IsReportMounth widens the date
        /// filter to OrderDate1's month, IsReportHistory reads the archive, and
        /// IsReportHistoryByDay groups archive rows per day.
        /// </summary>
        public class ReportOptions
        {
            public string Status { get; set; } = "已结账";
            public string OrderDate2 { get; set; } = "";

            public bool IsOrderListOnlyApp { get; set; } // 默认-报表查询是 app过滤 还是非App过滤
            public bool IsReportHistory { get; set; } // 默认-查询今日还是历史报表
            public bool IsReportMounth { get; set; } // 默认-查询月份报表
            public bool IsReportHistoryByDay { get; set; } // 默认-查询今天的还是历史报表

            private DateTime? _OrderDate1;
            public DateTime? OrderDate1
            {
                get
                {
                    return _OrderDate1;
                }

                set
                {
                    _OrderDate1 = value;
                }
            }
        }


        public ResReportFull LoadOrder(OrdersOptions _reportOptions = default)
        {
            return null;
        }


        public ResOrders GetTicket(int prnOrderID)
        {
            // FreeSql's First returns null for an unknown order.
            return Startup.fsql.Select<ResOrders>()
            .Where(a => a.OrderID == prnOrderID)
                .First();
        }

        public List<ResOrderDetails> GetTicketDetails(int prnOrderID)
        {
            // Lines are sorted by UserCode length, then by UserCode, for numeric-like order.
            var OrderDetails_response = Startup.fsql.Select<ResOrderDetails>()
                  .Where(a => a.OrderID == prnOrderID)
               .OrderBy(a => a.UserCode.Length)
               .OrderBy(a => a.UserCode).ToList();
            // In memory only: a remark is appended to the product name after "#", and a null
            // quantity becomes 0, ready for printing.
            OrderDetails_response.ForEach(a =>
            {
                if (!string.IsNullOrWhiteSpace(a.Remark))
                {
                    a.ProductName += "#" + a.Remark;
                }
                a.Quantity = a.Quantity ?? 0;
            });

            return OrderDetails_response;
        }

        /// <summary>
        /// Archived orders are looked up by FacturaID, because 存入历史报表 stores the invoice number as
        /// the archive key.
        /// </summary>
        public Orders_hitory GetTicketHitory(int prnOrderID)
        {
            return Startup.fsql.Select<Orders_hitory>()
            .Where(a => a.FacturaID == prnOrderID)
                .First();
        }

        /// <summary>
        /// Archived lines carry the FacturaID in their OrderID column, so prnOrderID here is an
        /// invoice number.
        /// </summary>
        public List<Orders_hitory_Details> GetTicketDetailsHitory(int prnOrderID)
        {
            return Startup.fsql.Select<Orders_hitory_Details>()
                .Where(a => a.OrderID == prnOrderID).OrderBy(a => a.UserCode.Length).OrderBy(a => a.UserCode).ToList();
        }

        public async Task 结账操作菜品数量(int productID, int quantity)
        {
            // Adds quantity in a single SQL update, so a null count starts from 0 and a negative
            // quantity lowers it.
            await Startup.fsql.Update<DORVOLIO.Models.Restaurant.Products>()
                .Set(a => a.UnitsOnOrder == (a.UnitsOnOrder ?? 0) + quantity)
                .Where(a => a.ProductID == productID).ExecuteAffrowsAsync();
        }

        public async Task 打印后取消对应标记(int orderID, Enums.PrintType prntype)
        {
            // Resets the print marks only on lines whose Action equals the enum member's name, so
            // other pending print types stay marked.
            await Startup.fsql.Update<ResOrderDetails>()
              .Set(a => a.Action == "")
              .Set(a => a.PrnQty == 0)
              .Where(a => a.OrderID == orderID && a.Action == prntype.ToString()).ExecuteAffrowsAsync();
        }


        /// <summary>
        /// One line per tax rate with base, tax and total. A null rate is grouped on its own and
        /// printed as 10%; a rate of 0.21 prints as 21%.
        /// </summary>
        public string 单据税率(List<ResOrderDetails> items)
        {
            var rateLines = items.GroupBy(a => a.Tax).Select(g => ((g.Key ?? 0.1) * 100d).ToString("N0") + "%    " + g.Sum(a => a.BaseTotal).ToString("N2") + "    " + g.Sum(a => a.TaxTotal).ToString("N2") + "    " + g.Sum(a => a.Total).ToString("N2"))
      .ToList();
            string text = "Tipo    Base    IVA    Total" + Environment.NewLine;
            rateLines.ForEach(a =>
            {
                text = $"{text}{a}{Environment.NewLine}";
            });
            return text;
        }

        /// <summary>
        /// Same summary for archived lines.
        /// </summary>
        public string 单据税率(List<Orders_hitory_Details> items)
        {
            var rateLines = items.GroupBy(a => a.Tax).Select(g => ((g.Key ?? 0.1) * 100d).ToString("N0") + "%    " + g.Sum(a => a.BaseTotal).ToString("N2") + "    " + g.Sum(a => a.TaxTotal).ToString("N2") + "    " + g.Sum(a => a.Total).ToString("N2"))
      .ToList();
            string text = "Tipo    Base    IVA    Total" + Environment.NewLine;
            rateLines.ForEach(a =>
            {
                text = $"{text}{a}{Environment.NewLine}";
            });
            return text;
        }

        public long OrderUnFinishCount()
        {
            // Counts orders still being served or being paid.
            return Startup.fsql.Select<ResOrders>().Where(a => a.Status == "服务中" || a.Status == "结账中").Count();
        }

        /// <summary>
        /// Archives closed orders: it first deletes every order not in status "已结账", then copies
        /// lines and headers into the history tables. Both copies select the highest OrderID for
        /// each FacturaID, so each invoice is archived once per run, keyed by its invoice number.
        /// </summary>
        public void 存入历史报表()
        {
            Startup.fsql.Delete<ResOrders>().Where(a => a.Status != "已结账").ExecuteAffrows();

            // 插入历史订单
            var sql = $@"INSERT INTO Orders_hitory_Details
            (OrderID, UserCode, UnitPrice, Quantity, ProductName, Discount)
SELECT TOP(100) PERCENT Orders.FacturaID, [Order Details].UserCode, [Order Details].UnitPrice, SUM([Order Details].Quantity) 
                AS Quantity, [Order Details].ProductName, [Order Details].Discount
FROM[Order Details] INNER JOIN
                Orders ON[Order Details].OrderID = Orders.OrderID
WHERE(Orders.FacturaID <> 0) AND(Orders.CustomerID IS NOT NULL) and Orders.OrderID in (select max(OrderID) as OrderID from Orders WHERE   (CustomerID IS NOT NULL) AND(FacturaID > 0) group by FacturaID )
GROUP BY[Order Details].OrderID, [Order Details].ProductID, [Order Details].UnitPrice, [Order Details].UserCode, 
                [Order Details].ProductName, [Order Details].Discount, Orders.FacturaID
ORDER BY[Order Details].OrderID, [Order Details].ProductID";

            // Lines are grouped by product, price, user code, name and discount, with quantities
            // summed, so repeated entries of one product become one archived line.
            Startup.fsql.Ado.ExecuteNonQuery(sql);
            // 插入历史
            var cols = "OrderID, CustomerID, OrderDate, OrderTime, FacturaID, RequiredDate, ShippedDate, Remark, SubTotal, PayMode,Cash, VISA, PayOthers, Body, Vouchers, txtInvoice,EInvoiceUUID,EInvoiceNote,EInvoiceNumber";

            sql = $@"INSERT INTO Orders_hitory({cols})
SELECT {cols}
FROM Orders
WHERE OrderID in (select max(OrderID) as OrderID from Orders WHERE   (CustomerID IS NOT NULL) AND(FacturaID > 0) group by FacturaID ); ";
            // The header copy runs after the line copy, with the same per-invoice selection, so
            // headers and lines match.
            Startup.fsql.Ado.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// 指定的订单里 明细数量
        /// </summary>
        /// <param name="orderID"></param>
        /// <returns></returns>
        public long OrderDetailsCount(int orderID)
        {
            return Startup.fsql.Select<ResOrderDetails>().Where(a => a.OrderID == orderID).Count();
        }
        /// <summary>
        /// 统一报表中心模块,兼容所有类型的报表前后端显示
        /// </summary>
        /// <param name="_reportOptions"></param>
        /// <returns></returns>
        public ResReportFull LoadReport(ReportOptions _reportOptions = null)
        {
            _reportOptions = _reportOptions ?? Startup.Options;


            if (_reportOptions.IsReportHistory)
            {
                var res = LoadReportHistory(out var ListEInvoiceUUID, _reportOptions);
                return new ResReportFull
                {
                    报表类型 = _reportOptions.IsReportHistoryByDay ? 报表类型.月报表 : 报表类型.总报表,
                    ResReport = res,
                    ResReportTotal = new List<ResReportTotal> { ReportTotal(res) },
                    IvaDetalles = 处理IvaDetalles(ListEInvoiceUUID),
                };
            }
            else
            {
                var res = LoadReportDay(out var ListEInvoiceUUID, _reportOptions);
                return new ResReportFull
                {
                    报表类型 = 报表类型.日报表,
                    ResReport = res,
                    ResReportTotal = new List<ResReportTotal> { ReportTotal(res) },
                    IvaDetalles = 处理IvaDetalles(ListEInvoiceUUID),
                };
            }
        }

        /// <summary>
        /// txtInvoice holds "name:NIF": "Acme:B123" gives the title "-&gt;Acme (NIF B123)" and a
        /// txtInvoice broken over two lines. Text after a second colon is left out of the title.
        /// </summary>
        private void GetFacturaInfo(ResReport a)
        {

            if (!string.IsNullOrWhiteSpace(a.txtInvoice) && a.txtInvoice.Contains(':'))
            {
                a.InvoiceTitle = "->" + a.txtInvoice?.Split(':')[0] + " (NIF " + a.txtInvoice?.Split(':')[1] + ")";
                a.txtInvoice = a.txtInvoice?.Replace(":", Environment.NewLine);
            }

            // Each row gets its own VAT table from its UUID; a pending "0" matches no invoice row,
            // so its table comes out empty.
            a.IvaDetalles = string.IsNullOrWhiteSpace(a.EInvoiceUUID) ? "" : 处理IvaDetalles(new List<string>() { a.EInvoiceUUID });

        }
        /// <summary>
        /// 获取SQLserver压缩报表😫
        /// <param name="_reportOptions">报表参数支持💪，报表，月报，历史，往昔</param>
        /// </summary>
        /// <returns></returns>
        public List<ResReport> LoadReportDay(out List<string> ListEInvoiceUUID, ReportOptions _reportOptions = null)
        {
            _reportOptions = _reportOptions ?? Startup.Options;


            // The date filter is either the day of OrderDate1, its month and year when
            // IsReportMounth is set, or today when OrderDate1 is null. The app-only filter keeps
            // customers whose ID is longer than 3 characters, and only orders in the requested
            // Status are kept.
            var orders = Startup.fsql.Select<ResOrders>()
              .WhereIf(_reportOptions.OrderDate1 != null && !_reportOptions.IsReportMounth, a => a.OrderDate.Value.Date == _reportOptions.OrderDate1.Value.Date)
       .WhereIf(_reportOptions.OrderDate1 != null && _reportOptions.IsReportMounth, a => a.OrderDate.Value.Month == _reportOptions.OrderDate1.Value.Month &&  a.OrderDate.Value.Year == _reportOptions.OrderDate1.Value.Year)
           .WhereIf(_reportOptions.OrderDate1 == null, a => a.OrderDate.Value.Date == DateTime.Now.Date)
              .WhereIf(_reportOptions.IsOrderListOnlyApp, a => a.CustomerID.Length > 3)//把前台下单过滤
              .Where(a => a.Status == _reportOptions.Status);



            // Null amounts become 0 so the totals in ReportTotal add up without nulls.
            var res = orders.ToList(a => new ResReport
            {
                CustomerID = a.CustomerID,
                ShipCity = a.ShipCity,
                OrderID = a.OrderID,
                InvoiceLabel = a.InvoiceLabel,
                FacturaID = a.FacturaID,
                OrderDate = a.OrderDate,
                Status = a.Status,
                Cash = a.Cash ?? new decimal(0),
                VISA = a.VISA ?? new decimal(0),
                PayOthers = a.PayOthers ?? new decimal(0),
                Vouchers = a.Vouchers ?? new decimal(0),
                SubTotal = a.SubTotal ?? new decimal(0),
                HisTotal = a.HisTotal ?? new decimal(0),
                EInvoiceUUID = a.EInvoiceUUID,
                EInvoiceNote = a.EInvoiceNote,
                EInvoiceNumber = a.EInvoiceNumber,
                txtInvoice = a.txtInvoice,
            });

            res.ForEach(a => GetFacturaInfo(a));
            // Empty UUIDs and the "0" placeholder from 导出TicketBAI are left out, so only issued
            // invoices feed the summary VAT table.
            ListEInvoiceUUID = res.Where(a => !string.IsNullOrEmpty(a.EInvoiceUUID) && a.EInvoiceUUID != "0").Select(a => a.EInvoiceUUID).ToList();
            return res;
        }
        /// <summary>
        /// 历史报表: the archived orders of the period, one row a day (月报表, IsReportHistoryByDay) or one row an order (总报表)
        /// </summary>
        public List<ResReport> LoadReportHistory(out List<string> ListEInvoiceUUID, ReportOptions _reportOptions = null)
        {
            _reportOptions = _reportOptions ?? Startup.Options;

            // Same date and app filters as LoadReportDay, with no status filter; each archived
            // order counts as one ticket.
            var res = Startup.fsql.Select<Orders_hitory>()
              .WhereIf(_reportOptions.OrderDate1 != null && !_reportOptions.IsReportMounth, a => a.OrderDate.Value.Date == _reportOptions.OrderDate1.Value.Date)
              .WhereIf(_reportOptions.OrderDate1 != null && _reportOptions.IsReportMounth, a => a.OrderDate.Value.Month == _reportOptions.OrderDate1.Value.Month && a.OrderDate.Value.Year == _reportOptions.OrderDate1.Value.Year)
              .WhereIf(_reportOptions.OrderDate1 == null, a => a.OrderDate.Value.Date == DateTime.Now.Date)
              .WhereIf(_reportOptions.IsOrderListOnlyApp, a => a.CustomerID.Length > 3)
              .ToList(a => new ResReport { TicketCount = 1 });

            ListEInvoiceUUID = res.Where(a => !string.IsNullOrEmpty(a.EInvoiceUUID) && a.EInvoiceUUID != "0").Select(a => a.EInvoiceUUID).ToList();
            // Without per-day grouping, the archived orders come back one row each.
            if (!_reportOptions.IsReportHistoryByDay) return res;
            // Per-day grouping sums the amounts and counts the orders: two orders on one day with
            // Cash 10 and 5 become one row with TicketCount 2 and Cash 15.
            return res.GroupBy(a => a.OrderDate?.Date).OrderBy(g => g.Key).Select(g => new ResReport
            {
                OrderDate = g.Key,
                TicketCount = g.Count(),
                Cash = g.Sum(a => a.Cash),
                VISA = g.Sum(a => a.VISA),
                PayOthers = g.Sum(a => a.PayOthers),
                Vouchers = g.Sum(a => a.Vouchers),
                SubTotal = g.Sum(a => a.SubTotal),
            }).ToList();
        }
        /// <summary>
        /// 总报表统计分析
        /// </summary>
        /// <param name="report"></param>
        /// <returns></returns>
        public ResReportTotal ReportTotal(List<ResReport> report)
        {
            // Sums TicketCount and the amounts over the rows, whether they are single orders or
            // daily groups.
            return new ResReportTotal
            {
                TicketCount = report.Sum(a => a.TicketCount),
                Cash = report.Sum(a => a.Cash),
                VISA = report.Sum(a => a.VISA),
                PayOthers = report.Sum(a => a.PayOthers),
                Vouchers = report.Sum(a => a.Vouchers),
                SubTotal = report.Sum(a => a.SubTotal),
            };
        }

        public List<Orders_hitory_Details> ReportDayDetalis(int orderID, bool isReportHistory)
        {
            // Archived lines are read directly; live lines are projected into the archive line
            // type so both report paths share one shape.
            return isReportHistory 
                ? Startup.fsql.Select<Orders_hitory_Details>().Where(a => a.OrderID == orderID).ToList()
                : Startup.fsql.Select<ResOrderDetails>().Where(a => a.OrderID == orderID).ToList(a => new Orders_hitory_Details());
        }
        #region EntityFramework<泛型实体>转,转换: DataTable -> List<T> -> DataTable 转换

        /// <summary>
        /// 泛型List<T> 转换为 DataTable
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <returns></returns>
        public DataTable GenericToDataTable<T>(IList<T> list)
        {
            // The conversion goes through Json.NET, so only serializable properties become
            // columns, with types inferred by its DataTable converter.
            var json = JsonConvert.SerializeObject(list);
            return (DataTable)JsonConvert.DeserializeObject(json, typeof(DataTable));
        }

        /// <summary>
        /// DataTable 转换为 泛型List<T>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dt"></param>
        /// <returns></returns>
        public IList<T> DataTableToGeneric<T>(DataTable dt)
        {
            string jsonStr = JsonConvert.SerializeObject(dt);
            // Columns are matched to properties by name on the way back through JSON.
            return JsonConvert.DeserializeObject<IList<T>>(jsonStr);
        }
        #endregion

        /// <summary>
        /// Settings read by the invoice methods: EInvoiceCode and TicketBAICode gate issuing and
        /// fill the titular code, and TicketBAI_API overrides the endpoint.
        /// </summary>
        public DORVOLIO.Models.Restaurant.GlobalSettings appSetting = DORVOLIO.Models.Restaurant.GlobalSettings.Create(null, "appSetting");
    }
}
