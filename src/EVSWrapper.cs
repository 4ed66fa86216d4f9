/*
 * Reads an XML list of coded items, echoes each item back as string variables, and adds two
 * boolean flags to each item that has both a code and a code system. GenerateResponse drives the
 * work. GenerateVariablesList turns the input into one dictionary per object element.
 * IsCodeInValueSet then asks the terminology browser about each complete entry.
 */
using System;
using System.Text;
using System.ServiceModel;

using MinoTia.HL7.ITS;
using MinoTia.EVS.CTSMAPI;
using MinoTia.EVS.CTSService;

using System.Xml;
using System.IO;
using System.Collections.Generic;
using System.Security;

namespace MinoTia.EVS.EVSWrapper
{
    public class EVSWrapper : IEVSWrapperService
    {
        /// <summary>
        /// The whole result comes from GenerateResponse; a failed browser lookup reaches the caller
        /// as a FaultException carrying UnexpectedError.
        /// </summary>
        public string RequieredCNASCJAS(string codesXML)
        {
            return GenerateResponse(codesXML);
        }

        /// <summary>
        /// This method and IsCodeInCJASValueSet differ only in the fixed value set id and name they
        /// pass.
        /// </summary>
        private Boolean IsCodeInCNASValueSet(String code, String codeSystem)
        {
            return IsCodeInValueSet(code, codeSystem, "2.16.840.1.113883.3.127.1.8", "ATCApprovalCNAS");
        }

        private Boolean IsCodeInCJASValueSet(String code, String codeSystem)
        {
            return IsCodeInValueSet(code, codeSystem, "2.16.840.1.113883.3.127.1.8.1", "ATCApprovalCJAS");
        }

        /// <summary>
        /// Builds the request objects the browser expects and returns its boolean answer; each call
        /// makes a new MessageBrowserImpl, so every complete item costs two browser instances.
        /// </summary>
        private Boolean IsCodeInValueSet(String code, String codeSystem, String valueSetId, String valueSetName)
        {
            MessageBrowserImpl mBrowserImpl = new MessageBrowserImpl();

            /* ValueSet ID */
            UID vocabularyId = new UID();
            vocabularyId.V = valueSetId;

            /* ValueSet Name */
            ST valuesetName = new ST(valueSetName);

            /* versionDate */
            BL versionDate = new BL();
            // The versionDate argument is passed as a BL set to false, not as a date.
            versionDate.value = false;

            /* codeSystemId */
            UID codeSystemId = new UID();
            codeSystemId.V = codeSystem;

            /* concept */
            ConceptId concept = new ConceptId();
            concept.Concept_code = new ST(code);
            concept.CodeSystem_id = codeSystemId;


            BL retorno = new BL();

            try
            {
                retorno = mBrowserImpl.isCodeInValueSet(vocabularyId, valuesetName, versionDate, concept);
            }
            catch (Exception e)
            {
                // Keeps only the message text of any browser exception, wrapped in the typed fault
                // that the service contract declares.
                throw new FaultException<UnexpectedError>(new UnexpectedError(new ST(e.Message)));

            }

            return retorno.value;
        }

        /// <summary>
        /// Starts a new dictionary at each element whose type attribute is object, ignoring case;
        /// later name attributes and text nodes fill the newest dictionary. Example: &lt;v
        /// type="object"&gt;&lt;v name="code"&gt;A01&lt;/v&gt;&lt;/v&gt; gives one dictionary
        /// {code: A01}.
        /// </summary>
        private List<Dictionary<String,String>> GenerateVariablesList(String xmlRepresentation)
        {
            XmlReader xmlReader = XmlReader.Create(new StringReader(xmlRepresentation));
            List<Dictionary<String, String>> variablesList = new List<Dictionary<String, String>>();
            Dictionary<String,String> codeDictionary = null;
            String attrName = null;
            String attrValue = null;

            try
            {
                while (xmlReader.Read())
                    switch (xmlReader.NodeType)
                    {
                        case XmlNodeType.Element: // The node is an element.
                            if (xmlReader.HasAttributes)
                            {
                                for (int i = 0; i < xmlReader.AttributeCount; i++)
                                {
                                    xmlReader.MoveToAttribute(i);
                                    if ("type".Equals(xmlReader.Name, StringComparison.OrdinalIgnoreCase) &&
                                        "object".Equals(xmlReader.Value, StringComparison.OrdinalIgnoreCase))
                                    {
                                        codeDictionary = new Dictionary<String, String>();
                                        variablesList.Add(codeDictionary);
                                    }

                                    if ("name".Equals(xmlReader.Name, StringComparison.OrdinalIgnoreCase))
                                    {
                                        // attrName is never cleared, so it stays in force for
                                        // later text nodes until another name attribute replaces
                                        // it.
                                        attrName = xmlReader.Value;
                                    }
                                }
                            }
                            break;
                        case XmlNodeType.Text:
                            attrValue = xmlReader.Value;
                            if (attrName != null && attrValue != null)
                            {
                                codeDictionary.Add(attrName, attrValue);
                            }
                            break;
                    }
            }
            catch (XmlException)
            {
            }
            // Malformed XML ends the read loop inside the try, so the dictionaries gathered before
            // the error are still returned.
            xmlReader.Close();
            
            return variablesList;
        }

        /// <summary>
        /// Wraps all items in one list variable named PrescribedMedication; each dictionary becomes
        /// a code object whose entries are written back as string variables.
        /// </summary>
        private String GenerateResponse(String xmlRepresentation)
        {
            StringBuilder response = new StringBuilder();
            response.Append("<variable name=\"PrescribedMedication\" type=\"list\">");
            String code = null;
            String codeSystem = null;

            List<Dictionary<String, String>> retorno = GenerateVariablesList(xmlRepresentation);

            foreach (Dictionary<String, String> codeDictionary in retorno)
            {
                response.Append("<variable name=\"code\" type=\"object\">");

                foreach (String attrName in codeDictionary.Keys)
                {
                    response.Append("<variable name=\"");
                    // SecurityElement.Escape turns characters such as < and & into entities, so
                    // input names and values keep the response well-formed.
                    response.Append(SecurityElement.Escape(attrName));
                    response.Append("\" type=\"string\">");
                    response.Append(SecurityElement.Escape(codeDictionary[attrName]));
                    response.Append("</variable>");
                }

                /* Por forma a recorrer apenas a codeSystems válidos */
                if (codeDictionary.ContainsKey("code") &&
                    codeDictionary.ContainsKey("codeSystem"))
                {
                    code = codeDictionary["code"];
                    codeSystem = codeDictionary["codeSystem"];

                    response.Append("<variable name=\"requiresCNAS\" type=\"boolean\">");
                    // A Boolean is appended in its ToString form, e.g. <variable
                    // name="requiresCNAS" type="boolean">True</variable>.
                    response.Append(IsCodeInCNASValueSet(code, codeSystem));
                    response.Append("</variable>");
                    response.Append("<variable name=\"requiresCJAS\" type=\"boolean\">");
                    response.Append(IsCodeInCJASValueSet(code, codeSystem));
                    response.Append("</variable>");
                }
                // Items without both keys reach this point with only their echoed strings and no
                // flags.
                response.Append("</variable>");
            }
            response.Append("</variable>");


            return response.ToString();
        }
    }
}
