using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace YLLibs
{
    /// <summary>
    /// The trial and the licence. A key is "&lt;base64 of UTF-8 name|yyyy-MM-dd&gt;.&lt;base64 RSA SHA-256 signature&gt;",
    /// where the date is the licence's expiry; it is verified with the public key below.
    /// </summary>
    public class Registration
    {
        private const string PublicKey = "<RSAKeyValue><Modulus>nhryzBeOQlv8N54+xSX7faU3CuvFTpQZG5U+uc+QlNdPXHVJWDy2v0w/6e4U4WQQswo4MxaYCJIAHaItm1HPlZ+LMFmpX7l3clwuAfl9KrYMkCGs6l7IonVYfvePYM8Y/Z1xxasgvL+EixMQRORwZtd6PXFg4XnMrxsxnMALWr+7uMOYVluIJhLK/4JhoDa9/cRbmpwAyn/MGGKTAjT4ARJb7fwhyWfXABPpFlc2+jHNVPQXJkUUPbGHS/zzcstfOvCnAvrLi6fAl5/OOm+yMM5uqbBkzcjSyZSVa1bcy+eqo1dwetPdB3fua0+fBHX6PHCMUBf+Glcewyi1PSvrUQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        private const string DateFormat = "yyyy-MM-dd";

        private RegSettings settings;

        public Registration(RegSettings settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// Whole days since the first run, whose date is stored on the first read. A stored date that
        /// can't be read, or lies after today, counts as a trial long over.
        /// </summary>
        public int UsedDays
        {
            get
            {
                string stored = settings["FirstRunDate", ""];
                if (stored.Length == 0)
                {
                    stored = DateTime.Today.ToString(DateFormat, CultureInfo.InvariantCulture);
                    settings["FirstRunDate"] = stored;
                }
                DateTime firstRun;
                if (!DateTime.TryParseExact(stored, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out firstRun)
                    || firstRun > DateTime.Today)
                {
                    firstRun = DateTime.MinValue;
                }
                return (int)(DateTime.Today - firstRun).TotalDays;
            }
        }

        public bool IsRegistered
        {
            get { return ExpiryDate(settings["RegKey", ""]) != null; }
        }

        public bool IsExpired
        {
            get
            {
                DateTime? expiry = ExpiryDate(settings["RegKey", ""]);
                return expiry != null && expiry < DateTime.Today;
            }
        }

        /// <summary>
        /// Stores the key and returns true only when it verifies.
        /// </summary>
        public bool Register(string key)
        {
            if (ExpiryDate(key) == null)
                return false;
            settings["RegKey"] = key;
            return true;
        }

        /// <summary>
        /// The expiry date of a key whose signature verifies, else null.
        /// </summary>
        private static DateTime? ExpiryDate(string key)
        {
            try
            {
                string[] parts = key.Split('.');
                if (parts.Length != 2)
                    return null;
                byte[] data = Convert.FromBase64String(parts[0]);
                byte[] signature = Convert.FromBase64String(parts[1]);
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(PublicKey);
                    if (!rsa.VerifyData(data, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
                        return null;
                }
                string[] fields = Encoding.UTF8.GetString(data).Split('|');
                return DateTime.ParseExact(fields[fields.Length - 1], DateFormat, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
