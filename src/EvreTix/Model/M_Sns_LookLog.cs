/*
 * Data holder for one space visit: the visitor, the visited member, the visitor's IP and the time.
 */
using System;

namespace EvreTix.Model
{
    /// <summary>空间访问记录(表ZL_Sns_LookLog):会员userid访问会员lookid的空间</summary>
    public class M_Sns_LookLog
    {
        public int userid { get; set; }
        public string lookip { get; set; }
        public int lookid { get; set; }
        public DateTime looktime { get; set; }
    }
}
