/*
 * Takes a group-buy deposit for a product and starts its online payment. On the first load with
 * tis=tis, Num and shopid pick the product. If now falls inside the product's pipe-separated
 * ColonelTime window and GetUpdateSold accepts the quantity, a group-buy record with Deposit =
 * ColoneDeposit × Num is inserted and shown in Divpay; otherwise Diverror shows the reason.
 * Without tis, a positive GID reloads the current user's existing record instead. BtnSubmit_Click
 * reads that record back through hfGID, adds the pay platform's Rate percentage, creates a payment
 * and redirects to PayOnline with its id.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvreTix.BLL;
using EvreTix.Model;
using EvreTix.Common;
using EvreTix.Components;

public partial class ColonePay : System.Web.UI.Page
{
    B_PayPlat bll = new B_PayPlat();
    B_User buser = new B_User();
    B_Payment pay = new B_Payment();
    B_GroupBuyList bgl = new B_GroupBuyList(); B_Product bproduct = new B_Product();
    protected void Page_Load(object sender, EventArgs e)
    {
        buser.CheckIsLogin(); 
        if (!IsPostBack)
        {
            BindPay();
            // The form value wins when it is not empty; otherwise the query string is used.
            string tis = string.IsNullOrEmpty(Request.Form["tis"]) ? Request.QueryString["tis"] : Request.Form["tis"];
            if (!string.IsNullOrEmpty(tis) && tis == "tis")
            {
                // For Num and shopid the order is reversed: the query value is used when positive,
                // otherwise the form value.
                int num = DataConverter.CLng(Request.QueryString["Num"]) <= 0 ? DataConverter.CLng(Request.Form["Num"]) : DataConverter.CLng(Request.QueryString["Num"]);
                int shopid = DataConverter.CLng(Request.QueryString["shopid"]) <= 0 ? DataConverter.CLng(Request.Form["shopid"]) : DataConverter.CLng(Request.QueryString["shopid"]);
                M_Product proinfo = bproduct.GetproductByid(shopid);
                if (proinfo != null && proinfo.ID > 0)
                {
                    if (!string.IsNullOrEmpty(proinfo.ColonelTime))
                    {
                        // ColonelTime holds the start and end separated by '|'; fewer than two
                        // parts counts as no time set.
                        string[] times = proinfo.ColonelTime.Split(new char[] { '|' });
                        if (times != null && times.Length > 1)
                        {
                            // The window includes its start and excludes its end, compared with
                            // the server clock.
                            if (DataConverter.CDate(times[0]) <= System.DateTime.Now && DataConverter.CDate(times[1]) > System.DateTime.Now)
                            {
                                //更新已购买数
                                bool flag = num > 0 && bproduct.GetUpdateSold(proinfo.ID, num);
                                if (flag)
                                {
                                    Diverror.Visible = false;
                                    Divpay.Visible = true;
                                    M_GroupBuyList groupbuy = new M_GroupBuyList();
                                    groupbuy.Btime = System.DateTime.Now;
                                    // The deposit scales with quantity, e.g. ColoneDeposit 50 and
                                    // num 3 give 150.
                                    groupbuy.Deposit = proinfo.ColoneDeposit * num;
                                    groupbuy.DepositTime = System.DateTime.Now;
                                    groupbuy.buytime = System.DateTime.Now;
                                    groupbuy.ProID = proinfo.ID;
                                    groupbuy.UserID = buser.GetLogin().UserID;
                                    groupbuy.Snum = num;
                                    int id = bgl.GetInsert(groupbuy);
                                    // The new record id and deposit go into hidden fields so
                                    // BtnSubmit_Click can find the record on postback.
                                    hfGID.Value = id.ToString();
                                    hfMoney.Value = groupbuy.Deposit.ToString();
                                    txtNum.Text = num.ToString();
                                    txtShopname.Text = proinfo.Proname;
                                    TxtvMoney.Text = groupbuy.Deposit.ToString();
                                }
                                else
                                {
                                    Diverror.Visible = true;
                                    Divpay.Visible = false;
                                    DivHtml.InnerHtml = "报名失败";
                                }
                            }
                            else
                            {
                                Diverror.Visible = true;
                                Divpay.Visible = false;
                                DivHtml.InnerHtml = "团购时间未开始或已结束";
                            }
                        }
                        else
                        {
                            Diverror.Visible = true;
                            Divpay.Visible = false;
                            DivHtml.InnerHtml = "该商品没有设置团购时间";
                        }
                    }
                    else
                    {
                        Diverror.Visible = true;
                        Divpay.Visible = false;
                        DivHtml.InnerHtml = "该商品没有设置团购时间";
                    }
                }
                else
                {
                    Diverror.Visible = true;
                    Divpay.Visible = false;
                    DivHtml.InnerHtml = "不存在该商品";
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(Request.QueryString["GID"]) && DataConverter.CLng(Request.QueryString["GID"]) > 0)
                {
                    Diverror.Visible = false;
                    Divpay.Visible = true;
                    M_GroupBuyList info = bgl.GetSelect(DataConverter.CLng(Request.QueryString["GID"]));
                    // The record is shown only when it belongs to the logged-in user; for any
                    // other record Divpay stays visible with empty fields.
                    if (info != null && info.id > 0 && info.UserID == buser.GetLogin().UserID)
                    {
                        hfGID.Value = info.id.ToString();
                        M_Product proinfo = bproduct.GetproductByid(info.ProID);
                        if (proinfo != null && proinfo.ID > 0)
                        {
                            txtNum.Text = info.Snum.ToString();
                            txtShopname.Text = proinfo.Proname;
                            TxtvMoney.Text = info.Deposit.ToString();
                            hfMoney.Value = info.Deposit.ToString();
                        }
                    }
                }
                else
                {
                    // Without tis or a positive GID, the error panel is shown with no message text
                    // set here.
                    Diverror.Visible = true;
                    Divpay.Visible = false;
                }

            }

        }
    }
    /// <summary>
    /// Fills the pay platform list; BtnSubmit_Click later reads the selected PayPlatID from the raw
    /// form field.
    /// </summary>
    private void BindPay()
    {
        DDLPayPlat.DataSource = bll.GetPayPlatAll();
        DDLPayPlat.DataTextField = "PayPlatName";
        DDLPayPlat.DataValueField = "PayPlatID";
        DDLPayPlat.DataBind();
    }


    //充值生成订单号
    protected void BtnSubmit_Click(object sender, EventArgs e)
    {

        int PayWayID = DataConverter.CLng(Request.Form["DDLPayPlat"]);//充值方式
        int UserID = buser.GetLogin().UserID;
        //订金取本人团购报名记录中的金额
        M_GroupBuyList gbm = bgl.GetSelect(DataConverter.CLng(hfGID.Value));
        // The amount comes from the stored record, not the text box; a record belonging to another
        // user gives 0.
        decimal Money = gbm.UserID == UserID ? DataConverter.CDecimal(gbm.Deposit) : 0;
        M_PayPlat payplat = bll.GetPayPlatByid(PayWayID);
        //计算收取的实际金额
        decimal vMoney = Math.Round(Money + ((Money * DataConverter.CDecimal(payplat.Rate)) / 100), 2);
        Money = Math.Round(Money, 2);
        if (Money < 0.01m)
        {
            function.WriteErrMsg("<li>每次划款金额不能低于0.01元</li>");
        }
        B_Payment BPaymnet = new B_Payment();
        // Each submit adds its own payment row through Add, so repeated clicks create separate
        // payments.
        string PayNum = BPaymnet.GetPaymentNum();
        M_Payment model = new M_Payment();
        model.UserID = UserID;
        model.PayPlatID = PayWayID;
        model.PaymentNum = PayNum;
        model.MoneyPay = Money;
        model.MoneyTrue = vMoney;
        model.PayTime = DateTime.Now;
        model.SuccessTime = DateTime.Now;
        model.Status = 1;
        model.PlatformInfo = "";
        model.Remark = "手机短信充值费用 0.1/条";
        int paymentId = BPaymnet.Add(model);

        //更新团购订单的支付订单
        if (gbm != null && gbm.id > 0)
        {
            gbm.DepositPayID = paymentId;
            gbm.DepositTime = System.DateTime.Now;
            gbm.Deposit = DataConverter.CDouble(Money);
            bgl.GetUpdate(gbm);
        }
        Response.Redirect("/Payonline/PayOnline.aspx?PayID=" + paymentId);
    }
}
