using System;

namespace MinoTia.HL7.ITS
{
    /// <summary>
    /// HL7 boolean.
    /// </summary>
    public class BL
    {
        public Boolean value { get; set; }
    }
}
