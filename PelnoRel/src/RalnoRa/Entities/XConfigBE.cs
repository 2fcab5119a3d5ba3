/*
 * The one stored configuration; its other settings start as an empty object.
 */
namespace RalnoRa.Entities
{
    public class XConfigBE
    {
        public OtherConfigurations OtherConfigurations { get; set; } = new OtherConfigurations();
    }
}
