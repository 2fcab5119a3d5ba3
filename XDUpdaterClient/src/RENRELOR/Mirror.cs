/*
 * An alternative download location for a file, chosen by its country code.
 */
namespace RENRELOR
{
    public class Mirror
    {
        public string CountryCode { get; set; }

        public string Url { get; set; }
    }
}
