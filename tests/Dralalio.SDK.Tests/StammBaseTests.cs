/*
 * Checks the base behaviour of SDK objects: construction and the archive client factory refuse the
 * vendor ID, and Open, Close and the closed-database check follow the connection's state.
 */
using System;
using Dralalio.Context;
using Dralalio.SDK.Fibu;
using Dralalio.SDK.UAArchiv;
using Xunit;

namespace Dralalio.SDK.Tests
{
    public class StammBaseTests
    {
        [Fact]
        public void ConstructorRefusesTheVendorId()
        {
            // The constructor throws a plain Exception carrying the vendor ID validation message.
            Exception ex = Assert.Throws<Exception>(() => new SDKArchiv("PARTNER-4711"));
            Assert.Equal("Die Validierung der HerstellerId ist fehlgeschlagen.", ex.Message);
        }

        [Fact]
        public void ArchiveClientFactoryRefusesTheVendorId()
        {
            SDKArchiveClient client;
            // The factory reports InvalidFactoryID and leaves the out client null.
            CUserContext.Result res = SDKArchiveClientFactory.Create("PARTNER-4711", "SU", "geheim", out client);
            Assert.Equal(CUserContext.Result.InvalidFactoryID, res);
            Assert.Null(client);
        }

        [Fact]
        public void OpenReachesTheDatabaseUntilClose()
        {
            SDKMandant mandant = SdkObjects.Open<SDKMandant>();
            // Opening again returns true. Close returns true once and false on a second call,
            // after which the closed-database check throws.
            Assert.True(mandant.Open());
            Assert.False(mandant.Exists(987654).Result);
            Assert.Null(mandant.Exists(987654).Error);
            Assert.True(mandant.Close());
            Assert.False(mandant.Close());
            Assert.Throws<Exception>(() => mandant.ThrowExceptionIfDatabaseClosed());
        }

        [Fact]
        public void OpenReturnsFalseForAMissingDatabase()
        {
            string connStr = Environment.GetEnvironmentVariable("DRALALIO_CONNSTR_UD");
            // A connection string to a missing database makes Open return false rather than throw;
            // the finally restores the variable for later tests.
            Environment.SetEnvironmentVariable("DRALALIO_CONNSTR_UD", "Driver={PostgreSQL Unicode};Server=localhost;Port=5432;Database=ua_missing;Uid=ua;Pwd=ua;");
            try
            {
                Assert.False(SdkObjects.Create<SDKMandant>().Open());
            }
            finally
            {
                Environment.SetEnvironmentVariable("DRALALIO_CONNSTR_UD", connStr);
            }
        }
    }
}
