/*
 * Plain name and code pair for one province, with no behaviour of its own.
 */
namespace EvreTix.Common
{
    /// <summary>City读出的省</summary>
    public class province
    {
        public string name { get; set; }
        public string code { get; set; }
    }
}
