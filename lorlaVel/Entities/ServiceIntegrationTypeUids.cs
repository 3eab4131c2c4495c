/*
 * Fixed Guid identifiers for integration kinds, grouped by comments into connectors, payment
 * processors, store services, shipping and messaging providers, and one field in a separate
 * region. Each is a static field parsed from a literal when the class is first used.
 */
using System;

namespace lorlaVel.Entities
{
    /// <summary>
    /// A malformed literal would make Guid.Parse throw FormatException during static
    /// initialization, and every later access to the class would then throw
    /// TypeInitializationException.
    /// </summary>
    public static class ServiceIntegrationTypeUids
    {
        // Integration Guids
        public static Guid DataSyncConnector = Guid.Parse("5295E237-A2E7-4919-BEC1-FAC342DAAB60");
        public static Guid lorlaVelImportToolConnector = Guid.Parse("1C6D4F7E-E0C3-4EA3-A33A-0D5265385F8F");
        public static Guid RealtimeDeviceConnector = Guid.Parse("A1DFA240-099A-4D7B-8D83-012494D2ECBD");
        public static Guid CustomBackofficeConnector = Guid.Parse("1C0B4504-D2B0-4BAC-B617-3FAAF85BEF50");


        public static Guid LSRetailConnector = Guid.Parse("BFB3A822-486F-4F91-84CA-E7656720159E");


        // Credit Cards Guids
        public static Guid CreditCardProcessor = Guid.Parse("EA2D6F42-B576-4E0F-9386-29414551B58D");
        /// <summary>
        /// These ids compare by value, since Guid is a struct, so any Guid parsed from the same
        /// text matches.
        /// </summary>
        public static Guid ACHProcessor = Guid.Parse("2FDD8F0C-9916-422D-ACA3-34E81EA55105");
        public static Guid GiftCardProcessor = Guid.Parse("0575EF67-07A0-45E2-9828-5D62F54ED462");

        // Store IDs
        // Note: Some will mignht be in preview and not be here so don't hae duplicates.
        public static Guid ShippingCompliance = Guid.Parse("3718F75C-CDEC-4086-92A6-3A47F33FE31F"); // Safetec - https://www.safetec.com/
        public static Guid TaxCalculator = Guid.Parse("037A5E3B-E801-48EF-B666-95CE4F388107"); // Vertex, Avalara, TaxJar
        public static Guid AddressValidation = Guid.Parse("0E569A66-5709-4490-B8EF-FEF6C6834756");
        public static Guid AgeVerification = Guid.Parse("BFC7EF54-F1FD-4A64-B04E-1D33DD4AA494");
        public static Guid TaxSchedule = Guid.Parse("73FAC56E-6514-43C2-A52A-5ADE06AAD35E");

        // Note: These are generic in nature and will always be tied to one or more Integrations
        public static Guid ShippingRates = Guid.Parse("ED8FB67B-DDDF-4A52-9B89-79DD65CFD35D");
        /// <summary>
        /// The shipping rates and fulfillment ids are independent values; nothing in this class
        /// links either one to a particular integration.
        /// </summary>
        public static Guid ShippingFulfillment = Guid.Parse("6138E7B0-808D-44DB-92DD-EE46B8C3B48C");

        /// <summary>
        /// Each messaging kind has its own id.
        /// </summary>
        public static Guid EmailProvider = Guid.Parse("0C38F0B0-8D68-4178-9C81-3095AC2A1C02");
        public static Guid TextProvider = Guid.Parse("09C07B0A-1F8F-4EE6-BC27-DE58D8616CB8");

        public static Guid LoyaltyConsortium = Guid.Parse("4CFF8A4A-BBC6-4B49-86BC-C7A4C5BE3380");

        #region To merge into a single Upload-file connector
        /// <summary>
        /// The region directive only groups this field for editors; it does not change how the
        /// value is initialized.
        /// </summary>
        public static Guid SupplementalFees = Guid.Parse("1FF809E8-0D29-4E6D-A468-CFBC52E96202");
        #endregion
    }
}
