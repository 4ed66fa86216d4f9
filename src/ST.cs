using System;
using System.Runtime.Serialization;

namespace MinoTia.HL7.ITS
{
    /// <summary>
    /// HL7 character string; it travels to WCF clients inside a fault detail.
    /// </summary>
    [DataContract]
    public class ST
    {
        public ST(String v)
        {
            V = v;
        }

        [DataMember]
        public String V { get; set; }
    }
}
