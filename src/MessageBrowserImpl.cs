using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using MinoTia.HL7.ITS;
using MinoTia.EVS.CTSMAPI;

namespace MinoTia.EVS.CTSService
{
    /// <summary>
    /// Answers value-set membership from ValueSets.xml beside the program, read anew on each call.
    /// </summary>
    public class MessageBrowserImpl
    {
        /// <summary>
        /// The value set is found by its id; a value set that the file lacks, or a file that can't
        /// be read, throws instead of answering false.
        /// </summary>
        public BL isCodeInValueSet(UID valueSetId, ST valueSetName, BL versionDate, ConceptId concept)
        {
            XmlDocument document = new XmlDocument();
            document.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ValueSets.xml"));

            foreach (XmlElement valueSet in document.GetElementsByTagName("valueSet"))
            {
                if (valueSet.GetAttribute("id") == valueSetId.V)
                {
                    BL found = new BL();
                    foreach (XmlElement member in valueSet.GetElementsByTagName("member"))
                    {
                        if (member.GetAttribute("codeSystem") == concept.CodeSystem_id.V &&
                            member.GetAttribute("code") == concept.Concept_code.V)
                        {
                            found.value = true;
                        }
                    }
                    return found;
                }
            }
            throw new KeyNotFoundException("Value set " + valueSetId.V + " is not in ValueSets.xml");
        }
    }
}
