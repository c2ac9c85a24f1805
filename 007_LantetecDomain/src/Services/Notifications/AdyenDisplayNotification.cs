/*
 * Object graph for a terminal display notification: the root holds a SaleToPOIRequest, which
 * carries a message header and a display request listing one or more outputs. Each output names a
 * device and a qualifier, says whether a response is needed, and gives its content as a format
 * plus a predefined reference id. The classes hold data only.
 */
namespace Lantetec.Domain.EftDevices.AdyenEftDevice.Notifications
{
    public class AdyenDisplayNotification
    {
        public Saletopoirequest SaleToPOIRequest { get; set; }
    }

    public class Saletopoirequest
    {
        public Displayrequest DisplayRequest { get; set; }
        public Messageheader MessageHeader { get; set; }
    }

    public class Displayrequest
    {
        public Displayoutput[] DisplayOutput { get; set; }
    }

    public class Displayoutput
    {
        public string Device { get; set; }
        public string InfoQualify { get; set; }
        public Outputcontent OutputContent { get; set; }
        public bool ResponseRequiredFlag { get; set; }
    }

    public class Outputcontent
    {
        public string OutputFormat { get; set; }
        public Predefinedcontent PredefinedContent { get; set; }
    }

    public class Predefinedcontent
    {
        public string ReferenceID { get; set; }
    }

    /// <summary>
    /// Routing fields that identify the sale, POI, device and service, and the message class,
    /// category and type.
    /// </summary>
    public class Messageheader
    {
        public string SaleID { get; set; }
        public string ProtocolVersion { get; set; }
        public string MessageType { get; set; }
        public string POIID { get; set; }
        public string ServiceID { get; set; }
        public string MessageClass { get; set; }
        public string MessageCategory { get; set; }
        public string DeviceID { get; set; }
    }
}
