/*
 * Prepares outgoing XML messages for the gateway and unpacks its replies. AssembleMessage turns
 * the payload into an XmlDocument and fills in GUID and CreatedDate values. PrepareMessageForSend
 * then runs ValidateRequestMessage, whose SCID check relies on ValidateSCID and GetCheckSum, and
 * fetches the default encryption certificate. Next it copies patient identifiers into Tag entries,
 * encrypts the document and wraps it with CreateAdapterMessage. ProcessGatewayResponse either
 * decrypts a successful reply in place or throws a FaultException built from the reply's errors.
 * GenerateRandomSequence separately draws random characters from the same class's alphabet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using Dorvafen.ScriptExchange.DataContracts;

using dorvaFen.Adapter.Common.Configuration;
using dorvaFen.Adapter.Common.Helpers;
using dorvaFen.Adapter.Common;
using dorvaFen.Adapter.Common.Interfaces;

using System.ServiceModel;

namespace dorvaFen.Adapter.Comms.Helpers
{
    public class MessageBuilder
    {

        /// <summary>
        /// Alphabet for GenerateRandomSequence: 18 letters plus 10 digits, 28 characters, so the
        /// rejection limit there works out to 252.
        /// </summary>
        private const string UniqueNumberCharacterList = "BCDFGHJKMNPQRTVWXY1234567890";
        /// <summary>
        /// Number of characters GenerateRandomSequence emits.
        /// </summary>
        private const int UniqueNumberSize = 11;
        /// <summary>
        /// Modulus for GetCheckSum, so remainders run 0 to 10, and 10 is written as
        /// CheckSumValue10.
        /// </summary>
        private const int ChecksumPrimeNumber = 11;
        private const string CheckSumValue10 = "A";
        /// <summary>
        /// Full SCID length, check character included; ValidateSCID checksums the first 17
        /// characters.
        /// </summary>
        private const int SCIDSize = 18;

        /// <summary>
        /// Accepts either an XML string or an XmlDocument; an object of any other type leaves the
        /// new empty document in place.
        /// </summary>
        public static XmlDocument AssembleMessage(Object message, string messagetype)
        {
            try
            {
                XmlDocument doc = new XmlDocument();

                if (message.GetType() == typeof(string))
                    doc.LoadXml((String)message);

                else if (message.GetType() == typeof(XmlDocument))
                    doc = (XmlDocument)message;

                // local-name() matches regardless of namespace prefix; only the first GUID element
                // in document order is considered, and a non-empty one is kept.
                XmlNode guidnode = doc.SelectSingleNode(@".//*[local-name()='GUID']");
                if (guidnode != null && String.IsNullOrEmpty(guidnode.InnerText))
                    guidnode.InnerText = Guid.NewGuid().ToString();

                // Trimmed and upper-cased before the lookup, unlike the SCID exception list in
                // ValidateRequestMessage, which is checked with the type exactly as given.
                if (AdapterConfigLoader.MessageTypesForCreatedDateUpdate.Contains(messagetype.Trim().ToUpper()))
                {
                    XmlNode pdatenode = doc.SelectSingleNode(@".//*[local-name()='Item']/*[local-name()='Content']/*[local-name()='PrescribedItem']/*[local-name()='PrescriptionDate']");
                    XmlNode createdatenode = doc.SelectSingleNode(@".//*[local-name()='CreatedDate']");
                    // Both nodes must exist; a null from either raises an exception here, which
                    // the catch below turns into an E99002 fault.
                    createdatenode.InnerText = pdatenode.InnerText;
                }
                return doc;

            }

            catch (Exception ex)
            {
                // Any failure, including malformed XML from LoadXml, leaves as the exception that
                // HandleException returns.
                throw ServiceFaultHelper.HandleException(ex, ErrorCodes.E99002, ErrorMessages.E99002);
            }
        }

        /// <summary>
        /// Returns true without checking anything when the type is in the SCID exception list;
        /// otherwise the first SCID element decides the result, and a missing one yields E99015.
        /// </summary>
        public static bool ValidateRequestMessage(XmlDocument message, string messageType, string entityId, string healthIdCode, out List<OperationError> validationErrors)
        {
            validationErrors = new List<OperationError>();
            // Validate the scid separately

            bool status = true;
            try
            {
                if (!AdapterConfigLoader.MessageTypesForSCIDValidationException.Contains(messageType))
                {
                    XmlNode scidNode = message.SelectSingleNode(@".//*[local-name()='SCID']");
                    // When found, validationErrors is replaced by the list ValidateSCID creates.
                    if (scidNode != null)
                        status = ValidateSCID(scidNode.InnerText, messageType, entityId, healthIdCode, out validationErrors);
                    else
                    {
                        validationErrors.Add(new OperationError(ErrorCodes.E99015, ErrorMessages.E99015));
                        status = false;
                    }
                }

                return status;
            }

            catch (Exception ex)
            {
                // Exceptions from ValidateSCID, such as Substring on a SCID shorter than six
                // characters under DORVAFEN001, surface as an E99003 fault rather than as
                // validation errors.
                throw ServiceFaultHelper.HandleException(ex, ErrorCodes.E99003, ErrorMessages.E99003);
            }
        }

        /// <summary>
        /// Returns the first SCID element's text, or the placeholder "nullscid?" when the element
        /// is absent or empty.
        /// </summary>
        public static string ExtractSCID(XmlDocument message)
        {
            XmlNode scidNode = message.SelectSingleNode(@".//*[local-name()='SCID']");

            if (scidNode != null && !string.IsNullOrEmpty(scidNode.InnerText))
                return scidNode.InnerText;
            else
                return "nullscid?";
        }

        /// <summary>
        /// Each call gets a fresh message id; the conversation id is kept unless it is Guid.Empty,
        /// in which case a new one starts the conversation.
        /// </summary>
        public static DorvafenAdapterMessage CreateAdapterMessage(String payload, String messagetype, Guid conversationid, String senderid, String destinationid)
        {
            try
            {
                DorvafenAdapterMessage adaptermessage = new DorvafenAdapterMessage();

                if (conversationid == Guid.Empty)
                    conversationid = System.Guid.NewGuid();

                // Header argument order is type, sender, destination, message id, conversation id.
                adaptermessage.Header = new DorvafenAdapterMessageHeader(messagetype, senderid, destinationid, Guid.NewGuid().ToString(), conversationid.ToString());
                adaptermessage.Payload = payload;
                return adaptermessage;
            }

            catch (Exception ex)
            {
                throw ServiceFaultHelper.HandleException(ex, ErrorCodes.E99005, ErrorMessages.E99005);
            }
        }
        
        /// <summary>
        /// Steps run in a fixed order: validate, get certificate, rewrite patient tags, encrypt,
        /// then read the SCID. The tag rewrite must come before encryption so the tags end up
        /// inside the encrypted content.
        /// </summary>
        public static DorvafenAdapterMessage PrepareMessageForSend(XmlDocument assembledMessage, string messageType, Guid conversationId, String entityId, String healthIdCode, String destinationId, ICertificateProvider certProvider, out string scid)
        {
            List<OperationError> validationErrors;
            if (ValidateRequestMessage(assembledMessage, messageType, entityId, healthIdCode, out validationErrors))
            {
                CertificateInfo certInfo = certProvider.GetDefaultEncryptionCertificate();
                if (certInfo == null)
                {
                    // These plain exceptions are not wrapped into service faults here.
                    throw new Exception("certificate provider, GetDefaultEncryptionCertificate returned null");
                }
                else if (certInfo.Certificate == null)
                {
                    throw new Exception("certificate provider did not have certificate for encryption for version " + certInfo.Identifier);
                }

                // A case-insensitive substring match: a type is excluded from the rewrite if it
                // contains any configured entry, not only if it equals one.
                if (!AdapterConfigLoader.MessageTypesForRemapException.Any(i=> messageType.ToUpper().Trim().Contains(i.ToUpper().Trim())))
                {
                    //Reorganize patient IHI or Medicare Number
                    ReOrganisePatientRef(assembledMessage);
                }

                // entityId becomes the sender id in the header.
                DorvafenAdapterMessage adaptermessage = CreateAdapterMessage(EncryptionHelper.EncryptMessage(assembledMessage, certInfo.Certificate, certInfo.Identifier).OuterXml, messageType, conversationId, entityId, destinationId);
                
                // Read from the unencrypted document, so the reported SCID is the plaintext value.
                XmlNode scidNode = assembledMessage.SelectSingleNode(@".//*[local-name()='SCID']");
                if (scidNode != null && !string.IsNullOrEmpty(scidNode.InnerText))
                {
                    scid = scidNode.InnerText;
                }
                else
                {
                    // Placeholder, with its leading space, returned when the SCID is absent or
                    // empty.
                    scid = " NA?";
                }

                return adaptermessage;
            }
            else
            {
                // Only the first validation error becomes the fault; E99003 is the fallback when
                // none was recorded.
                if (validationErrors != null && validationErrors.Count > 0)
                    throw ServiceFaultHelper.HandleException(validationErrors[0].Code, validationErrors[0].Description);
                else
                    throw ServiceFaultHelper.HandleException(ErrorCodes.E99003, ErrorMessages.E99003);
            }
        }


        /// <summary>
        /// result.Payload must be XML whose root element has an OperationResult child. On success
        /// the payload is replaced with the decrypted document; otherwise a fault is thrown and
        /// result is left unchanged.
        /// </summary>
        public static void ProcessGatewayResponse(DorvafenAdapterMessage request, ICertificateProvider certProvider, ref DorvafenAdapterMessage result)
        {
            XmlDocument resultdoc = new XmlDocument();
            resultdoc.LoadXml(result.Payload);

            // Path is relative to the document node, so it picks OperationResult directly under
            // the root element; its first child's text carries the outcome.
            XmlNode resultnode = resultdoc.SelectSingleNode(@"./*/*[local-name()='OperationResult']");
            String operationresult = resultnode.ChildNodes[0].InnerText;

            // Compared with the enum name, so the text must read exactly "Success".
            if (operationresult == OperationResultType.Success.ToString())
            {
                // Decryption is offered every supported certificate, not only the default one used
                // when sending.
                resultdoc = EncryptionHelper.DecryptMessage(resultdoc, certProvider.GetSupportedEncryptionCertificates());
                result.Payload = resultdoc.OuterXml;
            }

            else
            {
                // Each OperationError is read positionally: first child is the code, second the
                // description.
                XmlNodeList errornodelist = resultnode.SelectNodes(@".//*[local-name()='OperationError']");

                String errorcode = ErrorCodes.E99017;
                String description = ErrorMessages.E99017;

                StringBuilder allerrors = new StringBuilder();
                if (errornodelist != null)
                {
                    foreach (XmlNode errornode in errornodelist)
                    {
                        // Entries are joined with no separator, e.g. "E1: a" and "E2: b" give "E1:
                        // aE2: b".
                        allerrors.Append(String.Format("{0}: {1}", errornode.ChildNodes[0].InnerText, errornode.ChildNodes[1].InnerText));
                    }
                    try
                    {
                        // When the list is empty, errornodelist[0] is null, the empty catch
                        // swallows the exception, and the E99017 defaults remain.
                        errorcode = errornodelist[0].ChildNodes[0].InnerText;
                        description = errornodelist[0].ChildNodes[1].InnerText;
                    }
                    catch (Exception) { }
                }

                // The fault carries the first error's code and description, with every error
                // string as its detail.
                ServiceFault erxfault = new ServiceFault(errorcode, description, allerrors.ToString(), ServiceName.Adapter.ToString());
                throw new FaultException<ServiceFault>(erxfault, erxfault.Detail);
            }
        }

        // following are some helper function that are used to validate the SCID generated

        public static bool ValidateSCID(String scid, String messageType, String entityId, String healthIdCode, out List<OperationError> validationErrors)
        {
            // Errors accumulate instead of stopping at the first. For DORVAFEN001 the first
            // character must equal healthIdCode and characters 1 to 5 must equal entityId. Every
            // type then gets the length check, and the checksum check runs only if the length is
            // right.
            bool status = true;
            validationErrors = new List<OperationError>();

            // Exact, case-sensitive comparison; other types skip the prefix checks.
            if (messageType == "DORVAFEN001")
            {
                // The SCID should start with the health id code
                if (scid.Substring(0, 1) != healthIdCode)
                {
                    validationErrors.Add(new OperationError(ErrorCodes.E99011, ErrorMessages.E99011));
                    status = false;
                }

                // THe SCID should contain Entity Code
                else if (scid.Substring(1, 5) != entityId)
                {
                    validationErrors.Add(new OperationError(ErrorCodes.E99012, ErrorMessages.E99012));
                    status = false;
                }
            }

            // check the length 18
            if (scid.Length != SCIDSize)
            {
                // A wrong length skips the checksum comparison, so at most one of E99013 and
                // E99014 is recorded.
                validationErrors.Add(new OperationError(ErrorCodes.E99013, ErrorMessages.E99013));
                status = false;
            }

            else
            {
                // Validate the SCID, the last value in the SCID should be the Calculated value
                string varscid = scid.Substring(0, scid.Length - 1);

                // Call the calculated check sum 
                if (scid.Substring(scid.Length - 1, 1) != GetCheckSum(varscid.ToCharArray()))
                {
                    // The last character must equal GetCheckSum over the first 17, e.g. a body
                    // ending that sums to remainder 10 needs a final "A".
                    validationErrors.Add(new OperationError(ErrorCodes.E99014, ErrorMessages.E99014));
                    status = false;
                }
            }
            return status;

        }

        /// <summary>
        /// Weighted sum with weights 1, 2, 3 and so on: a digit counts as its numeric value and any
        /// other character as its UTF-16 code. The total mod 11 is returned, with 10 as "A". For
        /// "05" that is 0*1 + 5*2 = 10, giving "A"; for "B1" it is 66*1 + 1*2 = 68, and 68 mod 11
        /// is 2. Empty input gives "0".
        /// </summary>
        public static string GetCheckSum(char[] items)
        {
            string returnvalue;
            int sumOfSCID = 0;

            for (int i = 0; i < items.Length; i++)
            {
                int value;

                if (!Int32.TryParse(items[i].ToString(), out value))
                {
                    value = Convert.ToInt32(items[i]);
                }

                sumOfSCID += value * (i + 1);

            }

            sumOfSCID = sumOfSCID % ChecksumPrimeNumber;

            if (sumOfSCID > 9)
                returnvalue = CheckSumValue10;
            else
                returnvalue = sumOfSCID.ToString();

            return returnvalue;

        }

        public static string GenerateRandomSequence()
        {

            StringBuilder builder = new StringBuilder();

            char[] charArray = UniqueNumberCharacterList.ToCharArray();

            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                byte[] randomByte = new byte[1];
                // 256 mod 28 is 4, so limit is 252; bytes 252 to 255 are redrawn so each of the 28
                // characters stays equally likely (9 bytes each).
                int limit = 256 - (256 % charArray.Length);

                for (int i = 0; i < UniqueNumberSize; i++)
                {
                    //Pick random byte index from the string
                    do
                    {
                        rng.GetBytes(randomByte);
                    } while (randomByte[0] >= limit);

                    // Within 0 to 251 the remainder spreads evenly over the 28 indexes.
                    int arrayIndex = randomByte[0] % charArray.Length;

                    builder.Append(charArray[arrayIndex]);

                }
            }

            return builder.ToString();

        }



        #region === private methods ===

        /// <summary>
        /// Copies patient identifiers into ePrescription Tags key/value entries. Empty values add
        /// or change nothing, and any existing tag for that key stays as it was.
        /// </summary>
        private static void ReOrganisePatientRef(XmlDocument document) {

            if (document != null) {
                

                //determine the value for Patient IHI and Medicare Numbers
                String patientIHI = GetNodeValue(document, "PatientIHI");
                // Number and subnumerate are concatenated; if either is missing or ambiguous it
                // contributes an empty string, so the other alone is used.
                String patientMedicareNumber = GetNodeValue(document, "PatientMedicareNumber") + GetNodeValue(document, "PatientMedicareSubNumerate");
                String cardColour = GetNodeValue(document, "DVACardColour");

                //"DVA only prescriptions"
                String patientDVANumber = String.Empty;
                // The DVA number is taken only for card colour "G", in either case.
                if (cardColour.ToUpper() == "G")
                {
                    patientDVANumber = GetNodeValue(document, "DVANumber");
                }
                
                // An IHI of any length other than 16 characters is dropped and gets no tag.
                if (patientIHI.Length != 16) { patientIHI = string.Empty; }

                //check whether the target nodes exist already
                XmlNode patientIHITargetNode = document.SelectSingleNode("//*[local-name()='ePrescription']/*[local-name()='Tags']/*[local-name()='Tag'][*[local-name()='Key']='PatientIHI']");
                XmlNode patientMedicareTargetNode = document.SelectSingleNode("//*[local-name()='ePrescription']/*[local-name()='Tags']/*[local-name()='Tag'][*[local-name()='Key']='PatientMedicareNumber']");
                XmlNode patientDVATargetNode = document.SelectSingleNode("//*[local-name()='ePrescription']/*[local-name()='Tags']/*[local-name()='Tag'][*[local-name()='Key']='DVANumber']");

                if (patientIHI != string.Empty) AssignTag(document, patientIHITargetNode, "PatientIHI", patientIHI);
                if (patientMedicareNumber != string.Empty) AssignTag(document, patientMedicareTargetNode, "PatientMedicareNumber", patientMedicareNumber);
                if (patientDVANumber != string.Empty) AssignTag(document, patientDVATargetNode, "DVANumber", patientDVANumber);
            }
        }

        /// <summary>
        /// With no Tags element or no matching Tag, a new Tag with Key and Value is appended;
        /// otherwise the existing Tag's Value is overwritten, and created if missing. Tags is
        /// re-queried on every call, so one created for the IHI is reused for the next key.
        /// </summary>
        private static void AssignTag(XmlDocument document, XmlNode targetTag, string tagKey, string tagValue)
        {
            //check whether Tags exists
            XmlNode tagsNode = document.SelectSingleNode("//*[local-name()='ePrescription']/*[local-name()='Tags']");

            if (tagsNode == null || targetTag == null)
            {

                if (tagsNode == null)
                {
                    // The new Tags element goes under the document's root element in the root's
                    // namespace; the lookup path finds it again only when the root is the
                    // ePrescription element.
                    tagsNode = document.CreateElement("Tags", document.DocumentElement.NamespaceURI);
                    document.DocumentElement.AppendChild(tagsNode);
                }

                XmlElement newTag = document.CreateElement("Tag", document.DocumentElement.NamespaceURI);
                tagsNode.AppendChild(newTag);

                XmlElement keyNode = document.CreateElement("Key", document.DocumentElement.NamespaceURI);
                newTag.AppendChild(keyNode);

                XmlElement valueNode = document.CreateElement("Value", document.DocumentElement.NamespaceURI);
                newTag.AppendChild(valueNode);

                keyNode.InnerText = tagKey;
                valueNode.InnerText = tagValue;

            }
            else
            {
                XmlNode tagValueNode = targetTag.SelectSingleNode(@"*[local-name()='Value']");
                if (tagValueNode == null)
                {
                    tagValueNode = document.CreateElement("Value", document.DocumentElement.NamespaceURI);
                    targetTag.AppendChild(tagValueNode);
                }
                tagValueNode.InnerText = tagValue;
            }



        }

        /// <summary>
        /// Searches the whole document by local name and returns the trimmed text of the first
        /// match only if every match has the same trimmed text, e.g. " X " and "X" give "X". No
        /// match, or any disagreement, returns an empty string.
        /// </summary>
        private static string GetNodeValue(XmlDocument document, string nodeName) {

            XmlNodeList nodelist = document.SelectNodes(string.Format(@".//*[local-name()='{0}']", nodeName));

            if (nodelist == null || nodelist.Count == 0) {
                return string.Empty;
            }else{
                string val = nodelist[0].InnerText.Trim();
                for (int i = 1; i < nodelist.Count; i++)
                {
                    if (val != nodelist[i].InnerText.Trim()){
                        val = string.Empty;
                        return val;
                    }
                }

                return val;
            }

        }


        #endregion

    }
}
