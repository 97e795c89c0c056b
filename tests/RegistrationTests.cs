/*
 * Tests how Registration counts trial days and refuses bad keys, using settings held under a
 * registry key unique to each test. xUnit creates a new instance for each test and calls Dispose
 * afterwards. Dispose deletes that key's subtree under HKCU\Software, so no test sees another
 * test's FirstRunDate or RegKey.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using Xunit;
using YLLibs;

namespace DrFolder.Tests
{
    public class RegistrationTests : IDisposable
    {
        private readonly string appKey = "DrFolder.Tests." + Guid.NewGuid().ToString("N");
        private readonly RegSettings settings;
        private readonly Registration registration;

        public RegistrationTests()
        {
            settings = new RegSettings(appKey);
            registration = new Registration(settings);
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree("Software\\" + appKey, false);
        }

        [Fact]
        public void UsedDaysCountsFromTheStoredFirstRunDate()
        {
            // The first read of UsedDays stores today's date as FirstRunDate in yyyy-MM-dd form
            // and counts 0. A date written ten days back then counts 10.
            Assert.Equal(0, registration.UsedDays);
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), settings["FirstRunDate", ""]);

            settings["FirstRunDate"] = DateTime.Today.AddDays(-10).ToString("yyyy-MM-dd");
            Assert.Equal(10, registration.UsedDays);
        }

        [Theory]
        [InlineData("not a date")]
        [InlineData("+1")]
        public void AnUnreadableOrFutureFirstRunDateEndsTheTrial(string stored)
        {
            // "+1" stands for tomorrow's date; any other input is stored unchanged.
            settings["FirstRunDate"] = stored == "+1" ? DateTime.Today.AddDays(1).ToString("yyyy-MM-dd") : stored;
            Assert.True(registration.UsedDays > 30);
        }

        [Theory]
        [InlineData("")]
        [InlineData("not a key")]
        [InlineData("forged")]
        [InlineData("tampered")]
        public void AWrongKeyIsRefusedAndNotStored(string kind)
        {
            string key = kind;
            if (kind == "forged" || kind == "tampered")
            {
                // Signed with a key pair of the test's own, which the program doesn't know.
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(2048))
                {
                    byte[] data = Encoding.UTF8.GetBytes("Tester|2099-12-31");
                    byte[] signature = rsa.SignData(data, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                    // Changing the data after signing means the signature no longer matches it.
                    // The key is base64 data, a dot, then the base64 signature.
                    if (kind == "tampered")
                        data = Encoding.UTF8.GetBytes("Tester|2199-12-31");
                    key = Convert.ToBase64String(data) + "." + Convert.ToBase64String(signature);
                }
            }

            // A refused key must leave RegKey empty and report neither registered nor expired.
            Assert.False(registration.Register(key));
            Assert.Equal("", settings["RegKey", ""]);
            Assert.False(registration.IsRegistered);
            Assert.False(registration.IsExpired);
        }
    }
}
