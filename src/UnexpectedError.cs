using System.Runtime.Serialization;

using MinoTia.HL7.ITS;

namespace MinoTia.EVS.CTSMAPI
{
    /// <summary>
    /// Fault detail sent to WCF clients when a lookup fails, carrying the failure's message.
    /// </summary>
    [DataContract]
    public class UnexpectedError
    {
        public UnexpectedError(ST message)
        {
            Message = message;
        }

        [DataMember]
        public ST Message { get; set; }
    }
}
