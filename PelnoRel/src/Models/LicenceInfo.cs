/*
 * Holds a licence number and the licensee's VAT number, names, postal address, email and phone,
 * each as free text.
 */
namespace PelnoRel.Models
{
    public class LicenceInfo
    {
        public string Number { get; set; }

        public string VatNumber { get; set; }

        public string FiscalName { get; set; }

        public string ComercialName { get; set; }

        public string Address { get; set; }

        public string PostalCode { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Country { get; set; }

        public string EmailAddress { get; set; }

        public string PhoneNumber { get; set; }
    }
}
