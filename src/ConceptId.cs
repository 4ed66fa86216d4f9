using MinoTia.HL7.ITS;

namespace MinoTia.EVS.CTSMAPI
{
    /// <summary>
    /// A concept named by its code within a code system.
    /// </summary>
    public class ConceptId
    {
        public ST Concept_code { get; set; }

        public UID CodeSystem_id { get; set; }
    }
}
