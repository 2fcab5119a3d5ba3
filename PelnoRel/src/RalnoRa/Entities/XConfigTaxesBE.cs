/*
 * A tax with a numeric Id, a description and a decimal value.
 */
namespace RalnoRa.Entities
{
    public class XConfigTaxesBE
    {
        public int Id { get; set; }

        public string Description { get; set; }

        public decimal Value { get; set; }
    }
}
