/*
 * Supplies shared fixtures for the test classes: the entity and health ids, an adapter built on
 * the test configuration's InterfaceService endpoint and certificate folder, one prescription
 * template and an XML loader.
 */
using System.Xml;
using dorvaFen.Adapter.Comms;
using Xunit;

// The tests share the stand-in's port: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CertAssistService.Tests
{
    static class Sample
    {
        /// <summary>
        /// SCIDs for this entity start with 1ENT01, and the adapter's Ping entry is named after it.
        /// </summary>
        public const string EntityId = "ENT01";
        public const string HealthId = "1";

        public static DirectAdapter Adapter()
        {
            return new DirectAdapter("InterfaceService", new CertificateProvider(), EntityId, HealthId);
        }

        public static string Prescription(string scid)
        {
            // The GUID is empty and the CreatedDate differs from the PrescriptionDate, so
            // AssembleMessage's changes show.
            return "<ePrescription><GUID /><SCID>" + scid + "</SCID><CreatedDate>2026-01-01</CreatedDate>" +
                "<Patient><PatientIHI>8003608166690503</PatientIHI><PatientMedicareNumber>2950974202</PatientMedicareNumber>" +
                "<PatientMedicareSubNumerate>1</PatientMedicareSubNumerate><DVACardColour>G</DVACardColour><DVANumber>NX901667</DVANumber></Patient>" +
                "<Item><Content><PrescribedItem><PrescriptionDate>2026-12-01</PrescriptionDate></PrescribedItem></Content></Item></ePrescription>";
        }

        public static XmlDocument Load(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }
    }
}
