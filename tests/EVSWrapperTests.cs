/*
 * Each test opens its own host, built from the program's configuration, in the constructor and
 * closes it in Dispose. Call sends a request document to that host through a WCF client and
 * returns the response string. The small string helpers build the request as nested variable
 * elements of list, object, string and boolean type. The expected response is built with the same
 * helpers, so a test passes only on an exact string match.
 */
using System;
using System.IO;
using System.ServiceModel;

using MinoTia.EVS.CTSMAPI;
using Xunit;

namespace MinoTia.EVS.EVSWrapper.Tests
{
    /// <summary>
    /// The service's job and the parsing rules that its response rests on, called through a WCF
    /// client on the service hosted with the program's own configuration.
    /// </summary>
    public class EVSWrapperTests : IDisposable
    {
        private const String Atc = "2.16.840.1.113883.6.73";

        private readonly ServiceHost host = new ServiceHost(typeof(EVSWrapper));

        public EVSWrapperTests()
        {
            host.Open();
        }

        public void Dispose()
        {
            host.Close();
        }

        private String Call(String codesXML)
        {
            // A BasicHttpBinding is paired with the first configured endpoint's address, so that
            // endpoint must use a matching binding.
            ChannelFactory<IEVSWrapperService> factory = new ChannelFactory<IEVSWrapperService>(
                new BasicHttpBinding(), host.Description.Endpoints[0].Address);
            try
            {
                return factory.CreateChannel().RequieredCNASCJAS(codesXML);
            }
            finally
            {
                // Abort discards the factory at once, also after a fault, so the caught fault is
                // the only exception the test sees.
                factory.Abort();
            }
        }

        private static String Entry(String fields)
        {
            return "<variable name=\"code\" type=\"object\">" + fields + "</variable>";
        }

        private static String Field(String name, String value)
        {
            return "<variable name=\"" + name + "\" type=\"string\">" + value + "</variable>";
        }

        private static String Flags(String cnas, String cjas)
        {
            return "<variable name=\"requiresCNAS\" type=\"boolean\">" + cnas + "</variable>" +
                "<variable name=\"requiresCJAS\" type=\"boolean\">" + cjas + "</variable>";
        }

        private static String List(String entries)
        {
            return "<variable name=\"PrescribedMedication\" type=\"list\">" + entries + "</variable>";
        }

        [Fact]
        public void FlagsEachCodeByTheValueSetsThatHoldIt()
        {
            String inCnasOnly = Field("code", "N05BA01") + Field("codeSystem", Atc);
            String inNeither = Field("code", "A02BC01") + Field("codeSystem", Atc);
            String otherCodeSystem = Field("code", "N02AA01") + Field("codeSystem", "1.2.3");
            String noCodeSystem = Field("code", "N02AA01");

            // Only entries whose codeSystem is present get flags: N05BA01 under Atc is expected as
            // True and False, while the entry without codeSystem comes back unchanged.
            String response = Call(List(Entry(inCnasOnly) + Entry(inNeither) + Entry(otherCodeSystem) + Entry(noCodeSystem)));

            Assert.Equal(List(Entry(inCnasOnly + Flags("True", "False")) + Entry(inNeither + Flags("False", "False")) +
                Entry(otherCodeSystem + Flags("False", "False")) + Entry(noCodeSystem)), response);
        }

        [Fact]
        public void KeepsEntriesBeforeMalformedXmlAndEscapesMarkup()
        {
            // The trailing "<broken" cuts the input, yet both whole entries survive, with escaped
            // names and values kept escaped and the list named PrescribedMedication.
            String response = Call("<variable type=\"list\">" + Entry(Field("a&amp;b", "x&lt;y&quot;")) + Entry(Field("n", "1")) + "<broken");

            Assert.Equal(List(Entry(Field("a&amp;b", "x&lt;y&quot;")) + Entry(Field("n", "1"))), response);
        }

        [Fact]
        public void FailedLookupReachesTheClientAsFaultWithTheMessage()
        {
            String valueSets = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ValueSets.xml");
            // Renaming ValueSets.xml makes the lookup fail, and the fault's message is expected to
            // name the file.
            File.Move(valueSets, valueSets + ".away");
            try
            {
                FaultException<UnexpectedError> fault = Assert.Throws<FaultException<UnexpectedError>>(
                    () => Call(List(Entry(Field("code", "N05BA01") + Field("codeSystem", Atc)))));

                Assert.Contains("ValueSets.xml", fault.Detail.Message.V);
            }
            finally
            {
                // Restoring the file in finally keeps later tests working even when the assertion
                // fails.
                File.Move(valueSets + ".away", valueSets);
            }
        }
    }
}
