/*
 * Checks Utils.IPEndPointParse on address text with an optional ":port" part. The given default
 * port applies when no port is present, host names resolve to IPv4, and malformed text throws.
 */
using System;
using System.Net;
using Xunit;

namespace FleetCommon.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void AddressWithoutPortTakesTheDefault()
        {
            Assert.Equal(new IPEndPoint(IPAddress.Loopback, 9999), Utils.IPEndPointParse("127.0.0.1", 9999));
        }

        [Fact]
        public void AddressWithPortKeepsIt()
        {
            // Surrounding spaces are trimmed, and an explicit port overrides the default 9999.
            Assert.Equal(new IPEndPoint(IPAddress.Parse("10.1.2.3"), 8000), Utils.IPEndPointParse(" 10.1.2.3:8000 ", 9999));
        }

        [Fact]
        public void HostNameIsResolvedToIPv4()
        {
            Assert.Equal(new IPEndPoint(IPAddress.Loopback, 9999), Utils.IPEndPointParse("localhost", 9999));
        }

        [Theory]
        [InlineData("")]
        [InlineData(":9999")]
        [InlineData("127.0.0.1:port")]
        [InlineData("127.0.0.1:70000")]
        [InlineData("127.0.0.1:1:2")]
        public void BadAddressThrows(string address)
        {
            // ThrowsAny accepts any exception type, so which one is thrown is not pinned.
            Assert.ThrowsAny<Exception>(() => Utils.IPEndPointParse(address, 9999));
        }
    }
}
