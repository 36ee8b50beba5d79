using Newtonsoft.Json;
using System.Collections.Generic;

namespace DORVOLIO.TicketBAI
{
    /// <summary>
    /// Alta de factura: the invoice that /factura/alta issues, with its holder, recipient and lines.
    /// </summary>
    public class FacturasAlta
    {
        public Titular titular { get; set; }
        public Factura factura { get; set; }
        /// <summary>
        /// Only on a full invoice (F1).
        /// </summary>
        public Destinatario destinatario { get; set; }
        public List<Detalle> detalles { get; set; }

        /// <summary>
        /// F1 完整发票, F2 简化发票
        /// </summary>
        public enum FacturaTipo { F1, F2 }

        public enum Causa_exenta { No_Sujeto }

        /// <summary>
        /// The holder: its NIF and its TicketBAI code.
        /// </summary>
        public class Titular
        {
            public string nif { get; set; }
            public string codigo { get; set; }
        }

        public class Factura
        {
            public FacturaTipo FacturaTipo { get; set; }
            /// <summary>
            /// 1 when the line prices include IVA.
            /// </summary>
            public int detalles_con_iva { get; set; }
        }

        public class Destinatario
        {
            public int CustomerID { get; set; }
            public string nombre { get; set; }
            public string nif { get; set; }
            public string domicilio { get; set; }
            public string codigo_postal { get; set; }
            public string localidad { get; set; }
            public string provincia { get; set; }
            public int re { get; set; }
            public int detalles_con_iva { get; set; }
            public int TaxType { get; set; }
        }

        public class Detalle
        {
            public string nombre { get; set; }
            public decimal cantidad { get; set; }
            public decimal precio_unidad { get; set; }
            public decimal descuento_porcentual { get; set; }
            /// <summary>
            /// IVA in percent
            /// </summary>
            public int iva { get; set; }
            public int? exenta { get; set; }
            public Causa_exenta? Causa_exenta { get; set; }
        }

        /// <summary>
        /// A NIF to check and its holder's name.
        /// </summary>
        public class Comprobar
        {
            public string nif { get; set; }
            public string nombre { get; set; }
        }

        /// <summary>
        /// An issued invoice: series, number, date and time, TBAI code, QR address and state.
        /// </summary>
        public class FacturaInfo
        {
            public string serie { get; set; }
            public int numero { get; set; }
            public string fecha { get; set; }
            public string hora { get; set; }
            public string tbai { get; set; }
            public string qr { get; set; }
            public string estado { get; set; }
        }
    }

    /// <summary>
    /// The answer of /factura/alta: the invoice with its IVA rows and its lines.
    /// </summary>
    public class FacturasRespone
    {
        public int ErrorCode { get; set; }
        public string Error { get; set; }
        public FacturasAlta.FacturaInfo factura { get; set; }
        public List<Iva> ivas { get; set; }
        public List<FacturasAlta.Detalle> detalles { get; set; }

        /// <summary>
        /// Base, IVA, recargo de equivalencia and total of one IVA rate.
        /// </summary>
        public class Iva
        {
            public decimal tipo_iva { get; set; }
            [JsonProperty("base")]
            public decimal _base { get; set; }
            public decimal cuota_iva { get; set; }
            public decimal tipo_re { get; set; }
            public decimal cuota_re { get; set; }
            public decimal total { get; set; }
        }
    }

    /// <summary>
    /// /verificacion_presencial: checks the holder.
    /// </summary>
    public class Verifications
    {
        public FacturasAlta.Titular titular { get; set; }
    }

    /// <summary>
    /// An answer that is an error code (0: none) and its text.
    /// </summary>
    public class VerificationRespone
    {
        public int ErrorCodigo { get; set; }
        public string ErrorDescripcion { get; set; }
    }

    /// <summary>
    /// /comprobar_nif: checks a customer's NIF.
    /// </summary>
    public class VerificationNIF
    {
        public FacturasAlta.Titular titular { get; set; }
        public FacturasAlta.Comprobar comprobar { get; set; }
    }

    public class VerificationNIFRespone : VerificationRespone
    {
    }

    /// <summary>
    /// /factura/anulacion: cancels an issued invoice.
    /// </summary>
    public class FormatoRetorno
    {
        public Titular titular { get; set; }
        public FacturasAlta.FacturaInfo factura { get; set; }

        public class Titular : FacturasAlta.Titular
        {
        }
    }

    public class FormatoRetornoRespone : VerificationRespone
    {
        public FacturasAlta.FacturaInfo factura { get; set; }
    }

    /// <summary>
    /// /factura/datos: asks whether an invoice exists.
    /// </summary>
    public class FacturaExist
    {
        public FormatoRetorno.Titular titular { get; set; }
        public FacturasAlta.FacturaInfo factura { get; set; }
    }

    public class FacturaExistRespone : VerificationRespone
    {
    }
}
