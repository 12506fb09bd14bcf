/*
 * Checks MessageBuilder's SCID rules, how it fills outgoing messages, and how it prepares them for
 * sending. It feeds in Sample's prescription or hand-made variants of a freshly generated SCID,
 * then reads the resulting XML or error codes.
 */
using System;
using System.Collections.Generic;
using Dorvafen.ScriptExchange.DataContracts;
using dorvaFen.Adapter.Common;
using dorvaFen.Adapter.Common.Helpers;
using dorvaFen.Adapter.Comms;
using dorvaFen.Adapter.Comms.Helpers;
using Xunit;

namespace CertAssistService.Tests
{
    public class MessageBuilderTests
    {
        /// <summary>
        /// Each test gets its own valid SCID from an adapter for ENT01, and the variants below
        /// start from it.
        /// </summary>
        readonly string _scid = Sample.Adapter().GenerateSCID();

        /// <summary>
        /// Wraps the given fragment in an ePrescription, requires validation to fail for entity
        /// ENT01 and health id 1, and returns only the first error's code.
        /// </summary>
        static string FirstError(string scid, string messageType = "DORVAFEN001")
        {
            List<OperationError> errors;
            Assert.False(MessageBuilder.ValidateRequestMessage(Sample.Load("<ePrescription>" + scid + "</ePrescription>"), messageType, Sample.EntityId, Sample.HealthId, out errors));
            return errors[0].Code;
        }

        [Fact]
        public void GenerateSCID_GivesEighteenCharactersThatValidate()
        {
            List<OperationError> errors;
            Assert.Equal(18, _scid.Length);
            Assert.True(MessageBuilder.ValidateSCID(_scid, "DORVAFEN001", Sample.EntityId, Sample.HealthId, out errors));
        }

        [Fact]
        public void ValidateRequestMessage_ReportsEachSCIDError()
        {
            // Each variant breaks one rule. A different first character gives E99011, and
            // replacing the first six characters, which for ENT01 are 1ENT01, gives E99012.
            Assert.Equal(ErrorCodes.E99011, FirstError("<SCID>2" + _scid.Substring(1) + "</SCID>"));
            Assert.Equal(ErrorCodes.E99012, FirstError("<SCID>1OTHER" + _scid.Substring(6) + "</SCID>"));
            // A nineteenth character gives E99013, and a missing SCID element gives E99015.
            Assert.Equal(ErrorCodes.E99013, FirstError("<SCID>" + _scid + "0</SCID>"));
            // The last character is swapped for 1 or 0, whichever differs from it, so the change
            // is certain and gives E99014.
            Assert.Equal(ErrorCodes.E99014, FirstError("<SCID>" + _scid.Substring(0, 17) + (_scid.EndsWith("0") ? "1" : "0") + "</SCID>"));
            Assert.Equal(ErrorCodes.E99015, FirstError(""));
        }

        [Fact]
        public void AssembleMessage_FillsGuidAndCopiesPrescriptionDateForConfiguredTypes()
        {
            // The lowercase type with a trailing space is still handled as DORVAFEN001.
            var doc = MessageBuilder.AssembleMessage(Sample.Prescription(_scid), "dorvafen001 ");
            // Guid.Parse throws unless the empty GUID element was filled with a Guid.
            Guid.Parse(doc.SelectSingleNode("//GUID").InnerText);
            // For DORVAFEN001 the CreatedDate is replaced by the PrescriptionDate, while
            // DORVAFEN002 keeps the sample's own CreatedDate.
            Assert.Equal("2026-12-01", doc.SelectSingleNode("//CreatedDate").InnerText);
            Assert.Equal("2026-01-01", MessageBuilder.AssembleMessage(Sample.Prescription(_scid), "DORVAFEN002").SelectSingleNode("//CreatedDate").InnerText);
        }

        [Fact]
        public void PrepareMessageForSend_RemapsPatientTagsAndEncrypts()
        {
            string scid;
            var certificates = new CertificateProvider();
            var message = MessageBuilder.PrepareMessageForSend(Sample.Load(Sample.Prescription(_scid)), "DORVAFEN001", Guid.Empty, Sample.EntityId, Sample.HealthId, "DEST1", certificates, out scid);
            // The SCID is absent from the payload text, so the prescription went out encrypted.
            Assert.DoesNotContain(_scid, message.Payload);

            // Decrypting with the same provider's certificates recovers what was sent.
            var sent = EncryptionHelper.DecryptMessage(Sample.Load(message.Payload), certificates.GetSupportedEncryptionCertificates());
            Assert.Equal(_scid, scid);
            Assert.Equal(_scid, sent.SelectSingleNode("//SCID").InnerText);
            // Patient fields end up as Key and Value pairs under Tags, with the IHI and the DVA
            // number copied unchanged.
            Assert.Equal("8003608166690503", sent.SelectSingleNode("//Tags/Tag[Key='PatientIHI']/Value").InnerText);
            // Medicare number 2950974202 with sub-numerate 1 becomes the single tag value
            // 29509742021.
            Assert.Equal("29509742021", sent.SelectSingleNode("//Tags/Tag[Key='PatientMedicareNumber']/Value").InnerText);
            Assert.Equal("NX901667", sent.SelectSingleNode("//Tags/Tag[Key='DVANumber']/Value").InnerText);
        }
    }
}
