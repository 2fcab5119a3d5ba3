namespace RalnoRa.Utils
{
    /// <summary>
    /// The licence's client details, copied from the Licence settings at start.
    /// </summary>
    public static class XDLicence
    {
        public static string Number;

        public static string ClientVat;

        public static string ClientFiscalName;

        public static string ClientComercialName;

        public static string ClientAddress;

        public static string ClientPostalCode;

        public static string ClientCity;

        public static string ClientState;

        public static string ClientCountry;

        public static string ClientEmail;

        public static string ClientPhoneNumber;
    }
}
