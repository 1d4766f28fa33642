/*
 * Plain name and code pair for one city, with no behaviour of its own.
 */
namespace EvreTix.Common
{
    /// <summary>City读出的市(code为"省代码:市代码")</summary>
    public class Pcity
    {
        public string name { get; set; }
        public string code { get; set; }
    }
}
