namespace PelnoRel.Models
{
    /// <summary>
    /// A config that the B2B service shares from one VAT number to another.
    /// </summary>
    public class SharedConfig
    {
        public int Id { get; set; }

        public string SourceVat { get; set; }

        public string DestinationVat { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
