using Newtonsoft.Json;
using System;
using System.IO;

namespace DORVOLIO.Models.Restaurant
{
    /// <summary>
    /// The program's settings file.
    /// </summary>
    public class GlobalSettings
    {
        /// <summary>
        /// 电子发票授权码: the e-invoice licence code
        /// </summary>
        public string EInvoiceCode { get; set; }
        /// <summary>
        /// TicketBAI授权码 and the address of the TicketBAI API
        /// </summary>
        public string TicketBAICode { get; set; }
        public string TicketBAI_API { get; set; }

        /// <summary>
        /// Reads name.json from the folder (the program's folder when null) when it is there.
        /// </summary>
        public static GlobalSettings Create(string folder, string name)
        {
            var file = Path.Combine(folder ?? AppContext.BaseDirectory, name + ".json");
            return File.Exists(file) ? JsonConvert.DeserializeObject<GlobalSettings>(File.ReadAllText(file)) : new GlobalSettings();
        }
    }

    /// <summary>
    /// Guatemala's e-invoice and its answer, kept on E_Invoice beside the Spanish one.
    /// </summary>
    public class GuatemalaEInvoice
    {
        public class GuatemalaEInvoiceRespone
        {
        }
    }
}
