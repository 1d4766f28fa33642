/*
 * A plain name and code pair for one county or district.
 */
namespace EvreTix.Common
{
    /// <summary>City读出的县(区)</summary>
    public class County
    {
        public string name { get; set; }
        public string code { get; set; }
    }
}
