namespace EvreTix.Model
{
    /// <summary>支付平台(表ZL_PayPlat)</summary>
    public class M_PayPlat
    {
        /// <summary>手续费百分比</summary>
        public double Rate { get; set; }
    }
}
