/*
 * Data holder for one saved delivery address of a member; isDefault is an int flag, not a bool.
 */
namespace EvreTix.Model
{
    /// <summary>会员保存的收货地址(表ZL_UserRecei);Provinces为"省 市"</summary>
    public class M_UserRecei
    {
        public int ID { get; set; }
        public int UserID { get; set; }
        public string ReceivName { get; set; }
        public string Provinces { get; set; }
        public string Street { get; set; }
        public string Email { get; set; }
        public string phone { get; set; }
        public string MobileNum { get; set; }
        public string Zipcode { get; set; }
        public int isDefault { get; set; }
    }
}
