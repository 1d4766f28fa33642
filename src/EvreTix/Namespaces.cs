// 页面引用而未使用其中内容的命名空间
namespace EvreTix.BLL.Shop { }
namespace EvreTix.BLL.Helper { }
namespace EvreTix.BLL.Payment { }
namespace EvreTix.BLL.User { }
namespace EvreTix.Shop.BLL.Pay { }
namespace EvreTix.Master { }

namespace ASP
{
    /// <summary>页面引用的应用程序类(本站无Global.asax)</summary>
    public class global_asax : System.Web.HttpApplication { }
}
