/*
 * Data holder for a member's profile details; every field is a string, so any column left NULL
 * stays null after SqlHelper.GetModel.
 */
using System;

namespace EvreTix.Model
{
    /// <summary>会员基本资料(表ZL_UserBase)</summary>
    public class M_Uinfo
    {
        public string TrueName { get; set; }
        public string Province { get; set; }
        public string City { get; set; }
        public string Address { get; set; }
        public string Email { get; set; }
        public string HomePhone { get; set; }
        public string Mobile { get; set; }
        public string ZipCode { get; set; }
    }
}
