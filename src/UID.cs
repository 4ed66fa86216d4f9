using System;

namespace MinoTia.HL7.ITS
{
    /// <summary>
    /// HL7 unique identifier: an OID such as a value set's or a code system's id.
    /// </summary>
    public class UID
    {
        public String V { get; set; }
    }
}
