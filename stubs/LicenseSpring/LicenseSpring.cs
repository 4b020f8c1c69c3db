// Stand-in for the LicenseSpring licensing SDK, which no registry serves. It stands for a
// licence server and always refuses: there is no current licence, and no key activates.
using System;

namespace LicenseSpring
{
    public class LicenseSpringConfiguration
    {
        public LicenseSpringConfiguration(string apiKey, string sharedKey, string productCode, string appName, string appVersion)
        {
            ApiKey = apiKey;
            SharedKey = sharedKey;
            ProductCode = productCode;
            AppName = appName;
            AppVersion = appVersion;
        }

        public string ApiKey { get; }
        public string SharedKey { get; }
        public string ProductCode { get; }
        public string AppName { get; }
        public string AppVersion { get; }
    }

    public interface ILicense
    {
        bool IsActive();
        bool IsValid();
        bool IsEnabled();
        string Key();
        void Deactivate(bool removeLocalData);
    }

    public interface ILicenseManager
    {
        void Initialize(LicenseSpringConfiguration config);
        bool IsInitialized();
        ILicense CurrentLicense();
        ILicense ActivateLicense(string key);
    }

    public class LicenseManager : ILicenseManager
    {
        private static readonly LicenseManager instance = new LicenseManager();
        private LicenseSpringConfiguration configuration;

        private LicenseManager() { }

        public static ILicenseManager GetInstance() => instance;

        public void Initialize(LicenseSpringConfiguration config) => configuration = config;

        public bool IsInitialized() => configuration != null;

        /// <summary>No licence is ever stored here.</summary>
        public ILicense CurrentLicense() => null;

        /// <summary>
        /// Every key fails in this stub: a null or empty key throws UnknownLicenseSpringException
        /// and any other key throws LicenseNotFoundException. The LicenseSpring SDK instead sends
        /// the key to its server and returns the activated licence when the key is valid.
        /// </summary>
        public ILicense ActivateLicense(string key)
        {
            if (string.IsNullOrEmpty(key))
                throw new UnknownLicenseSpringException("No license key was given.");
            throw new LicenseNotFoundException("License " + key + " was not found.");
        }
    }

    public class LicenseSpringException : Exception
    {
        public LicenseSpringException(string message) : base(message) { }
    }

    public class LicenseFileException : LicenseSpringException
    {
        public LicenseFileException(string message) : base(message) { }
    }

    public class LicenseActivationException : LicenseSpringException
    {
        public LicenseActivationException(string message) : base(message) { }
    }

    public class LicenseNotFoundException : LicenseSpringException
    {
        public LicenseNotFoundException(string message) : base(message) { }
    }

    public class UnknownLicenseSpringException : LicenseSpringException
    {
        public UnknownLicenseSpringException(string message) : base(message) { }
    }
}
