// Namespaces the pages import without using anything from them.
namespace EvreTix.BLL.Shop { }
namespace EvreTix.BLL.Helper { }
namespace EvreTix.BLL.Payment { }
namespace EvreTix.BLL.User { }
namespace EvreTix.Shop.BLL.Pay { }
namespace EvreTix.Master { }

namespace ASP
{
    /// <summary>The application class the pages name; the site has no Global.asax.</summary>
    public class global_asax : System.Web.HttpApplication { }
}
