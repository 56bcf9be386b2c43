/*
 * Checks how connection option strings turn into serial or Ethernet parameters. It covers the
 * packed Conn=type:fields form and the same fields given as separate keys. It also covers the
 * HResults for options that clash or name no connection, and ArgumentException for values that
 * cannot be read. ToString is checked to give back the normalized Conn form.
 */
using System;
using System.IO.Ports;
using System.Net;
using ConnOptParser;
using ORiN2.CAO.Provider.Utility;
using Xunit;

namespace CaoProvLORDWirelessMSCL.Tests
{
    public class ConnOptParserTests
    {
        /// <summary>
        /// Goes through OptionStringParser, while the com test uses the overload that takes the raw
        /// string.
        /// </summary>
        private static ParamConn Parse(string option)
        {
            return ConnOptParser.ConnOptParser.GetConnectOption(new OptionStringParser(option));
        }

        [Fact]
        public void ComForm_GivesEveryField()
        {
            // Fields in order are port, baud, parity letter, data bits, stop bits and a flow
            // number, here 2 read as RequestToSend; the type is written back in upper case.
            ParamConnCom com = (ParamConnCom)ConnOptParser.ConnOptParser.GetConnectOption("Conn=com:3:115200:E:7:1.5:2");

            Assert.Equal(3, com.PortNo);
            Assert.Equal(115200, com.BaudRate);
            Assert.Equal(Parity.Even, com.Parity);
            Assert.Equal(7, com.DataBits);
            Assert.Equal(StopBits.OnePointFive, com.StopBits);
            Assert.Equal(Handshake.RequestToSend, com.Flow);
            Assert.Equal("Conn=COM:3:115200:E:7:1.5:2", com.ToString());
        }

        [Fact]
        public void TcpForm_GivesEveryField()
        {
            // Destination address and port come first, then the source pair.
            ParamConnEth eth = (ParamConnEth)Parse("Conn=tcp:127.0.0.1:5000:127.0.0.2:6000");

            Assert.Equal(ConnType.TCP, eth.Type);
            Assert.Equal(IPAddress.Parse("127.0.0.1"), eth.DestIP);
            Assert.Equal(5000, eth.DestPort);
            Assert.Equal(IPAddress.Parse("127.0.0.2"), eth.SrcIP);
            Assert.Equal(6000, eth.SrcPort);
            Assert.Equal("Conn=TCP:127.0.0.1:5000:127.0.0.2:6000", eth.ToString());
        }

        [Fact]
        public void SeparateKeys_GiveTheSameFields()
        {
            // UDP=true picks UDP; ToString leaves out the source pair, although SrcIP and SrcPort
            // still hold it.
            ParamConnEth eth = (ParamConnEth)Parse("Server=127.0.0.1, Port=5000, MyIP=127.0.0.2, MyPort=6000, UDP=true");
            ParamConnCom com = (ParamConnCom)Parse("COM=4:9600");

            Assert.Equal("Conn=UDP:127.0.0.1:5000", eth.ToString());
            Assert.Equal(IPAddress.Parse("127.0.0.2"), eth.SrcIP);
            Assert.Equal(6000, eth.SrcPort);
            Assert.Equal(4, com.PortNo);
            Assert.Equal(9600, com.BaudRate);
            // A lone Port key with no Server is taken as a COM port number.
            Assert.Equal(5, ((ParamConnCom)Parse("Port=5")).PortNo);
        }

        /// <summary>
        /// A Conn form combined with a key that sets the same field, or with a key of the other
        /// connection kind, gives one HResult; an option that names no connection at all gives
        /// another.
        /// </summary>
        [Theory]
        [InlineData("Conn=tcp:127.0.0.1, Server=127.0.0.2", 0x80000906)]
        [InlineData("Conn=tcp:127.0.0.1:5000, Port=6000", 0x80000906)]
        [InlineData("Conn=tcp:127.0.0.1, UDP=true", 0x80000906)]
        [InlineData("Timeout=5", 0x80000907)]
        [InlineData("Conn=com:1, MyIP=127.0.0.2", 0x80000906)]
        [InlineData("Conn=com:1, MyPort=6000", 0x80000906)]
        public void OverloadedOrMissingOptions_AreRefused(string option, uint hresult)
        {
            Assert.Equal((int)hresult, Engine.HResult(() => Parse(option)));
        }

        /// <summary>
        /// The cases are an unknown type, stop bits of 3, a port that isn't a number, a host name
        /// where an IP is wanted, and UDP=1 in place of true or false.
        /// </summary>
        [Theory]
        [InlineData("Conn=serial:1")]
        [InlineData("Conn=com:1:9600:N:8:3")]
        [InlineData("Server=127.0.0.1, Port=any")]
        [InlineData("Server=127.0.0.1, MyIP=localhost")]
        [InlineData("Server=127.0.0.1, UDP=1")]
        public void UnreadableValues_AreArgumentErrors(string option)
        {
            Assert.Throws<ArgumentException>(() => Parse(option));
        }
    }
}
